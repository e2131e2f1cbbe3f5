/*
 * Lists archived object scripts from the archive database and replays the checked ones on the
 * server and database they came from. RefreshList loads SQLObjectArchive, newest migration first,
 * into archiveRows and shows one entry per row. The revert handler maps each checked index back to
 * its row, finds the saved connection with matching server and database names, and runs the row's
 * DEFINITION in batches.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace SQLMigrationUtility
{
    public partial class MigrationRecovery : Form
    {
        // The rows RefreshList read, so checked index i is row i.
        private DataTable archiveRows;

        public MigrationRecovery()
        {
            InitializeComponent();
        }

        private void MigrationRecovery_Load(object sender, EventArgs e)
        {
            RefreshList();
        }

        private void buttonListRefresh_Click(object sender, EventArgs e)
        {
            RefreshList();
        }
        private void RefreshList()
        {
            // Clearing first means each search replaces the entries rather than appending to them.
            checkedListBoxArchive.Items.Clear();
            SqlConnection con = SQLSettings.AppSettings.ArchiveDatabaseConnection.GetConnection();
            try
            {
                con.Open();
                DataTable dt = new DataTable();
                var cmd = con.CreateCommand();
                cmd.CommandText = "SELECT * FROM SQLObjectArchive ORDER BY MIGRATION_DATE desc";

                dt.Load(cmd.ExecuteReader());
                archiveRows = dt;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Entry text is the id, an ampersand, then object and server joined directly:
                    // id 7, object dbo.T, server S gives "7&dbo.TS".
                    string item = dt.Rows[i]["MIGRATION_ID"].ToString() + "&" + dt.Rows[i]["OBJECT_NAME"].ToString() + dt.Rows[i]["SERVER_NAME"].ToString();
                    checkedListBoxArchive.Items.Add(item);
                }

            }
            catch(System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (con != null)
                    con.Close();
            }
        }

        /// <summary>
        /// Runs each checked entry's archived script, batch by batch, on the saved connection of the
        /// server and database it was archived from.
        /// </summary>
        private void buttonRevertMigration_Click(object sender, EventArgs e)
        {
            // Reloads the saved connections so the lookup below sees the current list.
            MigrationCollections.LoadLists();
            try
            {
                foreach (int i in checkedListBoxArchive.CheckedIndices)
                {
                    DataRow row = archiveRows.Rows[i];
                    // Find returns the first match or null; with no match, GetConnection on null
                    // throws and the catch below reports it.
                    ConnectionInfo target = MigrationCollections.ConnectionList.Find(c => c.ServerName == row["SERVER_NAME"].ToString() && c.DataBaseName == row["DATABASE_NAME"].ToString());
                    using (SqlConnection con = target.GetConnection())
                    {
                        con.Open();
                        var cmd = con.CreateCommand();
                        // StringSplitOptions.None keeps empty pieces: "A GO---MigrateEngine B
                        // GO---MigrateEngine" gives "A ", " B " and "", and the check below skips
                        // the last.
                        foreach (string batch in row["DEFINITION"].ToString().Split(new[] { "GO---MigrateEngine" }, StringSplitOptions.None))
                        {
                            if (batch.Trim().Length == 0)
                                continue;
                            cmd.CommandText = batch;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An error stops the remaining checked entries, while batches already run stay
                // applied.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
