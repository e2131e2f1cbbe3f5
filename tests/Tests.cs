/*
 * Drives the migration utility end to end against one in-process TdsServer, which each test seeds
 * with its own databases through Server.Run before working the forms or processors as a user
 * would. Results are read back over real client connections through Query and Definition. Parallel
 * runs are turned off because the tests share the static server, the static settings and
 * connection lists, and the settings folder fixed once in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using SQLMigrationUtility;
using SqlServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Tests
{
    /// <summary>
    /// Port 0 lets the operating system pick a free port, and Connection reads the real one back
    /// through Server.Port.
    /// </summary>
    static readonly TdsServer Server = new TdsServer(0);

    /// <summary>
    /// Each run gets a new temporary folder, so settings and connection lists saved by earlier runs
    /// cannot reach these assertions.
    /// </summary>
    static Tests()
    {
        // The settings folder lies under ApplicationData, which Mono takes from XDG_CONFIG_HOME.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
    }

    static ConnectionInfo Connection(string database, int port = 0)
    {
        return new ConnectionInfo { ServerName = "127.0.0.1," + (port == 0 ? Server.Port : port), DataBaseName = database, UserName = "sa", Password = "pw" };
    }

    static DataTable Query(string database, string sql)
    {
        using (var con = Connection(database).GetConnection())
        {
            con.Open();
            var cmd = con.CreateCommand();
            cmd.CommandText = sql;
            var table = new DataTable();
            table.Load(cmd.ExecuteReader());
            return table;
        }
    }

    static string Definition(string database, string name)
    {
        // A missing object gives DBNull in the cell, and its ToString is the empty string, so
        // tests assert "" to show that an object is absent.
        return Query(database, "SELECT OBJECT_DEFINITION(OBJECT_ID('" + name + "'))").Rows[0][0].ToString();
    }

    static T Find<T>(Form form, string name) where T : Control
    {
        // Searches nested controls by name and casts the first match, so a wrong name throws
        // IndexOutOfRangeException and a wrong type throws InvalidCastException.
        return (T)form.Controls.Find(name, true)[0];
    }

    // A job as the main window builds it: the checked objects of the source's list.
    static MigrationJob Job(string source, string[] objects, params string[] destinations)
    {
        var job = new MigrationJob();
        job.CurrentMigrationPath.Name = "path";
        job.CurrentMigrationPath.SourceConnection = Connection(source);
        foreach (string destination in destinations)
            job.CurrentMigrationPath.DestinationCollection.Add(Connection(destination));
        using (var con = Connection(source).GetConnection())
        {
            con.Open();
            // Only objects whose ToString equals one of the given names, such as "dbo.P", are
            // kept, and names not found in the source are dropped without error.
            job.ObjectList = Utility.GetObjectList(con).Where(o => objects.Contains(o.ToString())).ToList();
        }
        return job;
    }

    // Runs the job through the main window and gives back its Messages tab.
    static List<string> Migrate(string archive, MigrationJob job)
    {
        SQLSettings.AppSettings.ArchiveDatabaseConnection = Connection(archive);
        using (var form = new MainForm())
        {
            form.Show();
            // StartMigration hands back a thread, and Join waits for the whole run. DoEvents then
            // handles the window's pending messages before the message list is read.
            form.StartMigration(job).Join();
            Application.DoEvents();
            return Find<ListBox>(form, "listBoxMessages").Items.Cast<string>().ToList();
        }
    }

    static string NewArchive()
    {
        // A GUID in the name gives each call a fresh archive, so a first run into it can be
        // expected to be number 1 and the next number 2.
        string name = "Archive" + Guid.NewGuid().ToString("N");
        // ArchiveDatabase.sql is read from the working directory and run batch by batch at its GO
        // lines.
        Server.Run(name, File.ReadAllText("ArchiveDatabase.sql"));
        return name;
    }

    [Fact]
    public void ApplicationSettingsSavesAndPreselectsTheArchiveConnection()
    {
        // Two saved connections give the combo box entries at indexes 0 and 1, and the test
        // expects index 1 to be B.
        MigrationCollections.ConnectionList = new List<ConnectionInfo> { Connection("A"), Connection("B") };
        MigrationCollections.SaveLists();
        using (var form = new ApplicationSettingsForm())
        {
            form.Show();
            Find<ComboBox>(form, "comboBoxArchiveDB").SelectedIndex = 1;
            Find<Button>(form, "buttonOK").PerformClick();
        }
        SQLSettings.LoadSettings();
        // Connection("B") is a new object, so this Equal passes only if ConnectionInfo compares by
        // value.
        Assert.Equal(Connection("B"), SQLSettings.AppSettings.ArchiveDatabaseConnection);
        using (var form = new ApplicationSettingsForm())
        {
            form.Show();
            var box = Find<ComboBox>(form, "comboBoxArchiveDB");
            Assert.Equal(Connection("B"), box.SelectedItem);
            // Clearing the selection and pressing OK must keep the saved archive connection,
            // because the next assertion still expects B.
            box.SelectedIndex = -1;
            Find<Button>(form, "buttonOK").PerformClick();
        }
        SQLSettings.LoadSettings();
        Assert.Equal(Connection("B"), SQLSettings.AppSettings.ArchiveDatabaseConnection);
    }

    [Fact]
    public void ConnectionManagerAddsAndRemovesConnections()
    {
        using (var form = new ConnectionManager())
        {
            form.Show();
            Find<TextBox>(form, "textBoxServer").Text = "server";
            Find<TextBox>(form, "textBoxDatabase").Text = "Added";
            Find<Button>(form, "buttonAdd").PerformClick();
            Find<Button>(form, "buttonOK").PerformClick();
        }
        MigrationCollections.LoadLists();
        // Single also requires exactly one saved connection named Added, so one press of Add must
        // save it once.
        var added = MigrationCollections.ConnectionList.Single(c => c.DataBaseName == "Added");
        Assert.Equal("server", added.ServerName);
        using (var form = new ConnectionManager())
        {
            form.Show();
            // The item is selected by the copy read back from disk, which again needs
            // ConnectionInfo to compare by value.
            Find<ListBox>(form, "listBoxConnections").SelectedItem = added;
            Find<Button>(form, "buttonRemove").PerformClick();
            Find<Button>(form, "buttonOK").PerformClick();
        }
        MigrationCollections.LoadLists();
        Assert.DoesNotContain(added, MigrationCollections.ConnectionList);
    }

    [Fact]
    public void MigrateCopiesTheCheckedObjectsToTheDestination()
    {
        // Unchecked is left out of the job, so it must not reach the destination. The checked P
        // replaces the destination's older P, and V is created.
        Server.Run("Source1", "CREATE PROCEDURE dbo.P AS SELECT 2\nGO\nCREATE VIEW dbo.V AS SELECT 1 AS One\nGO\nCREATE PROCEDURE dbo.Unchecked AS SELECT 3");
        Server.Run("Destination1", "CREATE PROCEDURE dbo.P AS SELECT 1");
        Migrate(NewArchive(), Job("Source1", new[] { "dbo.P", "dbo.V" }, "Destination1"));
        Assert.Equal("CREATE PROCEDURE dbo.P AS SELECT 2", Definition("Destination1", "dbo.P"));
        Assert.Equal("CREATE VIEW dbo.V AS SELECT 1 AS One", Definition("Destination1", "dbo.V"));
        Assert.Equal("", Definition("Destination1", "dbo.Unchecked"));
    }

    [Fact]
    public void ArchiveSavesEachDestinationsObjectsUnderOneNumber()
    {
        Server.Run("Source2", "CREATE PROCEDURE dbo.P AS SELECT 2\nGO\nCREATE FUNCTION dbo.F() RETURNS int AS BEGIN RETURN (SELECT 2) END");
        Server.Run("Destination2a", "CREATE PROCEDURE dbo.P AS SELECT 1\nGO\nCREATE FUNCTION dbo.F() RETURNS int AS BEGIN RETURN (SELECT 1) END");
        Server.Run("Destination2b", "CREATE PROCEDURE dbo.P AS SELECT 0");
        string archive = NewArchive();
        var messages = Migrate(archive, Job("Source2", new[] { "dbo.P", "dbo.F" }, "Destination2a", "Destination2b"));

        // Destination2b has no dbo.F, so the run must report this message, and the rows below hold
        // no F row for Destination2b.
        Assert.Contains("ITEM NOT IN DESTINATION FOR ARCHIVE:dbo.F", messages);
        // Each row is flattened to "database object type path:definition". The archived definition
        // is the destination's object before migration, written as a drop script and a create
        // script, each followed by a GO---MigrateEngine line with CRLF line ends.
        var rows = Query(archive, "SELECT * FROM SQLObjectArchive WHERE MIGRATION_ID = 1").Rows.Cast<DataRow>()
            .Select(r => r["DATABASE_NAME"] + " " + r["OBJECT_NAME"] + " " + r["OBJECT_TYPE"] + " " + r["PATH_NAME"] + ":" + r["DEFINITION"]);
        Assert.Equal(new[]
        {
            "Destination2a dbo.P P path:IF OBJECT_ID(N'[dbo].[P]') IS NOT NULL\r\nDROP PROCEDURE [dbo].[P]\r\nGO---MigrateEngine\r\nCREATE PROCEDURE dbo.P AS SELECT 1\r\nGO---MigrateEngine\r\n",
            "Destination2a dbo.F FN path:IF OBJECT_ID(N'[dbo].[F]') IS NOT NULL\r\nDROP FUNCTION [dbo].[F]\r\nGO---MigrateEngine\r\nCREATE FUNCTION dbo.F() RETURNS int AS BEGIN RETURN (SELECT 1) END\r\nGO---MigrateEngine\r\n",
            "Destination2b dbo.P P path:IF OBJECT_ID(N'[dbo].[P]') IS NOT NULL\r\nDROP PROCEDURE [dbo].[P]\r\nGO---MigrateEngine\r\nCREATE PROCEDURE dbo.P AS SELECT 0\r\nGO---MigrateEngine\r\n",
        }, rows);

        // A second run into the same archive must take the next number, 2, and hold only P, whose
        // old definition is now the SELECT 2 copied in by the first run.
        Migrate(archive, Job("Source2", new[] { "dbo.P" }, "Destination2b"));
        var second = Query(archive, "SELECT DEFINITION FROM SQLObjectArchive WHERE MIGRATION_ID = 2").Rows;
        Assert.Contains("CREATE PROCEDURE dbo.P AS SELECT 2", Assert.Single(second.Cast<DataRow>())[0].ToString());
    }

    [Fact]
    public void AnArchiveThatCannotBeOpenedEndsTheRun()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // Binding port 0 and then stopping leaves a port that was just free and now has no
        // listener, so connecting to the archive fails.
        int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        SQLSettings.AppSettings.ArchiveDatabaseConnection = Connection("Archive", closedPort);
        // An empty job is enough, since archiving is expected to stop at opening the archive
        // connection.
        var archiver = new ArchiveProcessor(new MigrationJob());
        var messages = new List<string>();
        archiver.ArchiveEventMessageHandler += messages.Add;
        archiver.Archive();
        Assert.False(archiver.ArchiveSuccessful);
        Assert.Equal("Unable to connect to archive server review Log tab", messages.Last());
        // The log in the settings folder must hold the SqlException, since the message tells the
        // user to review the Log tab.
        Assert.Contains("SqlException", File.ReadAllText(Path.Combine(SQLSettings.GetFolderName(), "Log.txt")));
    }

    [Fact]
    public void AbortEndsAMigrationUnsuccessfully()
    {
        Server.Run("Source3", "CREATE PROCEDURE dbo.P AS SELECT 1");
        var migrator = new MigrationProcessor(Job("Source3", new[] { "dbo.P" }, "Destination3"));
        // Abort is set before Migrate is called, so the run must stop before P is created in
        // Destination3, which was never seeded.
        migrator.Abort = true;
        migrator.Migrate();
        Assert.False(migrator.MigrationSuccessful);
        Assert.Equal("", Definition("Destination3", "dbo.P"));
    }

    [Fact]
    public void RecoveryListsNewestFirstAndRevertsTheCheckedEntry()
    {
        Server.Run("Source4", "CREATE PROCEDURE dbo.P AS SELECT 2");
        Server.Run("Destination4", "CREATE PROCEDURE dbo.P AS SELECT 1");
        // Destination4 is saved as a known connection before the recovery window is opened.
        MigrationCollections.ConnectionList = new List<ConnectionInfo> { Connection("Destination4") };
        MigrationCollections.SaveLists();
        string archive = NewArchive();
        // Two identical runs make archive entries 1 and 2, and entry 1 holds P as SELECT 1 from
        // before the first run.
        Migrate(archive, Job("Source4", new[] { "dbo.P" }, "Destination4"));
        Migrate(archive, Job("Source4", new[] { "dbo.P" }, "Destination4"));
        using (var form = new MigrationRecovery())
        {
            form.Show();
            var list = Find<CheckedListBox>(form, "checkedListBoxArchive");
            string server = Connection("").ServerName;
            Assert.Equal(new[] { "2&dbo.P" + server, "1&dbo.P" + server }, list.Items.Cast<string>());
            // Index 1 is entry 1, so reverting it must bring back the SELECT 1 archived by the
            // first run.
            list.SetItemChecked(1, true);
            Find<Button>(form, "buttonRevertMigration").PerformClick();
        }
        Assert.Equal("CREATE PROCEDURE dbo.P AS SELECT 1", Definition("Destination4", "dbo.P"));
    }
}
