/*
 * Main window that builds a migration job from the chosen source, the checked objects and the
 * checked destinations, then runs archiving and migration on a worker thread. The connection lists
 * come from MigrationCollections and are reloaded on Load and after the Connection Manager returns
 * OK. Choosing a source opens it to list its user objects. Progress from both processors reaches
 * the Messages and Log tabs through BeginInvoke. Abort sets flags on the processors of the most
 * recent run.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace SQLMigrationUtility
{
    /// <summary>
    /// Chooses a source, its objects and the destinations, then archives and migrates them.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Processors of the most recent run, kept so Abort can reach them. Each start replaces
        /// them.
        /// </summary>
        private ArchiveProcessor archiver;
        private MigrationProcessor migrator;
        private ComboBox comboBoxSource = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private TextBox textBoxPathName = new TextBox();
        private CheckedListBox checkedListBoxObjects = new CheckedListBox { CheckOnClick = true };
        private CheckedListBox checkedListBoxDestinations = new CheckedListBox { CheckOnClick = true };
        private ListBox listBoxMessages = new ListBox { Name = "listBoxMessages", Dock = DockStyle.Fill };
        private ListBox listBoxLog = new ListBox { Name = "listBoxLog", Dock = DockStyle.Fill };

        public MainForm()
        {
            Text = "SQL Migration Utility";
            ClientSize = new Size(720, 520);
            // Add returns the control it placed, so its event can be wired on the same line.
            Add(new Button(), "Connection Manager", 12, 12, 150, 28).Click += buttonConnectionManager_Click;
            Add(new Button(), "Application Settings", 168, 12, 150, 28).Click += buttonSettings_Click;
            Add(new Button(), "Migration Recovery", 324, 12, 150, 28).Click += buttonRecovery_Click;
            Add(new Button(), "PDF Updater", 480, 12, 150, 28).Click += buttonPDFUpdater_Click;
            Add(new Label(), "Source:", 12, 53, 60, 20);
            Add(comboBoxSource, "", 80, 50, 272, 21).SelectedIndexChanged += comboBoxSource_SelectedIndexChanged;
            Add(new Label(), "Path name:", 370, 53, 75, 20);
            Add(textBoxPathName, "", 450, 50, 258, 20);
            Add(checkedListBoxObjects, "", 12, 80, 340, 199);
            Add(checkedListBoxDestinations, "", 370, 80, 338, 199);
            Add(new Button(), "Migrate", 12, 288, 110, 28).Click += buttonMigrate_Click;
            Add(new Button(), "Abort", 128, 288, 110, 28).Click += buttonAbort_Click;
            TabControl tabs = Add(new TabControl(), "", 12, 322, 696, 186);
            tabs.TabPages.Add("Messages");
            tabs.TabPages.Add("Log");
            tabs.TabPages[0].Controls.Add(listBoxMessages);
            tabs.TabPages[1].Controls.Add(listBoxLog);
            Load += MainForm_Load;
        }

        private T Add<T>(T control, string text, int x, int y, int width, int height) where T : Control
        {
            control.Text = text;
            control.Bounds = new Rectangle(x, y, width, height);
            Controls.Add(control);
            return control;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            RefreshLists();
        }

        private void RefreshLists()
        {
            // Reads Connections.xml again, so both lists show the saved state. The source and
            // destination lists hold the same ConnectionInfo objects.
            MigrationCollections.LoadLists();
            comboBoxSource.Items.Clear();
            checkedListBoxDestinations.Items.Clear();
            comboBoxSource.Items.AddRange(MigrationCollections.ConnectionList.ToArray());
            checkedListBoxDestinations.Items.AddRange(MigrationCollections.ConnectionList.ToArray());
        }

        private void comboBoxSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            checkedListBoxObjects.Items.Clear();
            // Refreshing the lists clears the selection.
            if (comboBoxSource.SelectedItem == null)
                return;
            // The connection from GetConnection is unopened. It is opened here and closed in
            // finally whether the listing succeeds or not.
            SqlConnection con = ((ConnectionInfo)comboBoxSource.SelectedItem).GetConnection();
            try
            {
                con.Open();
                // Each SQLObject shows in the list as schema.name.
                checkedListBoxObjects.Items.AddRange(Utility.GetObjectList(con).ToArray());
            }
            catch (Exception ex)
            {
                // On failure the error text is shown and the objects list stays empty.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                con.Close();
            }
        }

        private void buttonMigrate_Click(object sender, EventArgs e)
        {
            // ArchiveProcessor opens the archive connection before its first try.
            if (SQLSettings.AppSettings.ArchiveDatabaseConnection == null)
            {
                MessageBox.Show("Choose an archive connection in Application Settings first.");
                return;
            }
            MigrationJob job = new MigrationJob();
            job.CurrentMigrationPath.Name = textBoxPathName.Text;
            job.CurrentMigrationPath.SourceConnection = (ConnectionInfo)comboBoxSource.SelectedItem;
            // Only checked destinations and objects go into the job, in the order the lists show
            // them.
            foreach (ConnectionInfo con in checkedListBoxDestinations.CheckedItems)
                job.CurrentMigrationPath.DestinationCollection.Add(con);
            foreach (SQLObject obj in checkedListBoxObjects.CheckedItems)
                job.ObjectList.Add(obj);
            StartMigration(job);
        }

        /// <summary>
        /// Off the UI thread, archives every destination and migrates only when the archive
        /// succeeded.
        /// </summary>
        public Thread StartMigration(MigrationJob job)
        {
            // Each run gets fresh processors that share one job. Their events are wired before the
            // thread starts, so the handlers are in place before Archive runs.
            archiver = new ArchiveProcessor(job);
            migrator = new MigrationProcessor(job);
            archiver.ArchiveEventMessageHandler += AddMessage;
            archiver.ArchiveEventLogHandler += AddLog;
            migrator.MigrationEventMessageHandler += AddMessage;
            migrator.MigrationEventLogHandler += AddLog;
            // Migrate runs only when ArchiveSuccessful is set after Archive returns. The thread is
            // returned without being joined, so the UI stays responsive.
            Thread thread = new Thread(delegate()
            {
                archiver.Archive();
                if (archiver.ArchiveSuccessful)
                    migrator.Migrate();
            });
            thread.Start();
            return thread;
        }

        private void AddMessage(string message)
        {
            // Events fire on the worker thread, so the list box is changed through BeginInvoke,
            // which queues the update on the UI thread without waiting.
            BeginInvoke((MethodInvoker)delegate { listBoxMessages.Items.Add(message); });
        }

        private void AddLog(string message)
        {
            BeginInvoke((MethodInvoker)delegate { listBoxLog.Items.Add(message); });
        }

        private void buttonAbort_Click(object sender, EventArgs e)
        {
            // Before the first run there is nothing to abort. Both processors are created
            // together, so checking one covers both.
            if (archiver != null)
            {
                archiver.Abort = true;
                migrator.Abort = true;
            }
        }

        private void buttonConnectionManager_Click(object sender, EventArgs e)
        {
            // Lists are reloaded only on OK, the one case where the dialog saved them.
            using (ConnectionManager cm = new ConnectionManager())
                if (cm.ShowDialog() == DialogResult.OK)
                    RefreshLists();
        }

        private void buttonSettings_Click(object sender, EventArgs e)
        {
            using (ApplicationSettingsForm form = new ApplicationSettingsForm())
                form.ShowDialog();
        }

        private void buttonRecovery_Click(object sender, EventArgs e)
        {
            using (MigrationRecovery form = new MigrationRecovery())
                form.ShowDialog();
        }

        private void buttonPDFUpdater_Click(object sender, EventArgs e)
        {
            using (PDFUpdaterForm form = new PDFUpdaterForm())
                form.ShowDialog();
        }
    }
}
