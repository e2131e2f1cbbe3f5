/*
 * Dialog that edits a working copy of the saved connections held in its list box. Load fills the
 * box from the file, and Add and Remove change only the box. OK copies the box back into
 * MigrationCollections and writes it.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace SQLMigrationUtility
{
    /// <summary>
    /// Edits the saved connections; the list is written only when the dialog closes with OK.
    /// </summary>
    public partial class ConnectionManager : Form
    {
        public ConnectionManager()
        {
            InitializeComponent();
        }

        private void ConnectionManager_Load(object sender, EventArgs e)
        {
            MigrationCollections.LoadLists();
            listBoxConnections.Items.AddRange(MigrationCollections.ConnectionList.ToArray());
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            ConnectionInfo con = new ConnectionInfo();
            con.ServerName = textBoxServer.Text;
            con.DataBaseName = textBoxDatabase.Text;
            con.UserName = textBoxUser.Text;
            con.Password = textBoxPassword.Text;
            // Nothing is checked, so empty fields and duplicate entries are kept as typed.
            listBoxConnections.Items.Add(con);
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            listBoxConnections.Items.Remove(listBoxConnections.SelectedItem);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            MigrationCollections.ConnectionList = listBoxConnections.Items.Cast<ConnectionInfo>().ToList();
            MigrationCollections.SaveLists();
            // Setting DialogResult closes the modal dialog and tells the caller to reload its
            // lists.
            DialogResult = DialogResult.OK;
        }
    }
}
