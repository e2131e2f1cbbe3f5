/*
 * Shows the saved connections in a drop-down and opens the connection manager to edit them.
 * RefreshComboBox reloads the list from MigrationCollections when the form loads, and again only
 * when the manager dialog returns OK.
 */
using System;
using System.Windows.Forms;
using Microsoft.SqlServer.Server;
using System.Data.SqlClient;

namespace SQLMigrationUtility
{
    public partial class PDFUpdaterForm : Form
    {
        public PDFUpdaterForm()
        {
            InitializeComponent();
        }

        private void PDFUpdaterForm_Load(object sender, EventArgs e)
        {
            RefreshComboBox();
        }

        private void RefreshComboBox()
        {
            MigrationCollections.LoadLists();
            this.comboBoxConnections.Items.Clear();
            for (int i = 0; i < MigrationCollections.ConnectionList.Count; i++)
                this.comboBoxConnections.Items.Add(MigrationCollections.ConnectionList[i]);
        }

        

        private void buttonConnection_Click(object sender, EventArgs e)
        {
            ConnectionManager cm = new ConnectionManager();
            if (cm.ShowDialog() == DialogResult.OK)
            {
                RefreshComboBox();
            }
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // whatever the result.
            cm.Dispose();
        }
    }
}
