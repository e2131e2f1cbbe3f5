/*
 * Lets the user choose which saved connection is the archive database and stores that choice in
 * the shared application settings. On load, the combo box is filled from the reloaded connection
 * list, and the stored archive connection is preselected. OK writes any selection, then saves and
 * reloads the settings.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Diagnostics;

namespace SQLMigrationUtility
{
    public partial class ApplicationSettingsForm : Form
    {
        public ApplicationSettingsForm()
        {
            InitializeComponent();
        }

        private void ApplicationSettingsForm_Load(object sender, EventArgs e)
        {
            RefreshListBox();

            // Matching uses Equals, so the list's own instance is selected; if nothing matches,
            // the box stays empty.
            if (SQLSettings.AppSettings.ArchiveDatabaseConnection != null)
            {
                foreach (ConnectionInfo con in comboBoxArchiveDB.Items)
                {
                    if (con.Equals(SQLSettings.AppSettings.ArchiveDatabaseConnection))
                    {
                        comboBoxArchiveDB.SelectedItem = con;
                        break;
                    }
                }
               
            }

        }

        private void RefreshListBox()
        {
            // Clearing first keeps a reload after the connection manager closes from duplicating
            // entries.
            comboBoxArchiveDB.Items.Clear();

            MigrationCollections.LoadLists();

            for(int i= 0; i< MigrationCollections.ConnectionList.Count; i++)
            {
                comboBoxArchiveDB.Items.Add(MigrationCollections.ConnectionList[i]);
            }
            
        }

        private void buttonManageConnections_Click(object sender, EventArgs e)
        {
            ConnectionManager cm = new ConnectionManager();
            if (cm.ShowDialog() == DialogResult.OK)
            {
                RefreshListBox();
            }
            cm.Dispose();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // With no selection, the stored archive connection is kept, but the dialog still
            // closes with OK.
            if (comboBoxArchiveDB.SelectedItem != null)
            {
                SQLSettings.AppSettings.ArchiveDatabaseConnection = (ConnectionInfo)comboBoxArchiveDB.SelectedItem;
                SQLSettings.SaveSettings();
                SQLSettings.LoadSettings();
            }


            DialogResult = DialogResult.OK;
        }

        private void buttonOpenSettingsFolder_Click(object sender, EventArgs e)
        {
            Process.Start(SQLSettings.GetFolderName());
        }

    }
}
