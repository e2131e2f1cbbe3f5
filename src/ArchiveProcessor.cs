/*
 * Scripts the current definition of each migration job object found in each destination database
 * and inserts those scripts as rows in an archive database. Archive first reads a migration ID and
 * adds the next ID row. Then, for each destination, it looks up every job object, builds a
 * SQLObject for each one found and passes it to ScriptObjectAndArchive. That method builds a
 * drop-plus-create script and hands it to InsertIntoArchiveServer. Progress and errors go out
 * through two events, failures set ArchiveSuccessful to false, and the public Abort flag is polled
 * between steps to stop early.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Sdk.Sfc;

#endregion

namespace SQLMigrationUtility {
    public class ArchiveProcessor {
        public delegate void ArchiveMessageHandler(string message);

        public delegate void ArchiveLogHandler(string message);

        /// <summary>
        /// Archive resets this to false on entry, so it only has an effect if set while a run is in
        /// progress.
        /// </summary>
        public bool Abort = false;

        private ArchiveMessageHandler localeventsubscription;

        private ArchiveLogHandler localeventlogsubscription;

        private MigrationJob MigJob;

        public event ArchiveMessageHandler ArchiveEventMessageHandler;

        public event ArchiveLogHandler ArchiveEventLogHandler;

        /// <summary>
        /// Only ever set to false here and never reset, so a reused instance keeps an earlier
        /// failure.
        /// </summary>
        public bool ArchiveSuccessful = true;

        public ArchiveProcessor(MigrationJob job) {
            // Subscribing empty delegates gives both events a handler, so they can be raised
            // directly even when no caller subscribed.
            localeventsubscription = delegate { };
            localeventlogsubscription = delegate { };
            ArchiveEventMessageHandler += localeventsubscription;
            ArchiveEventLogHandler += localeventlogsubscription;
            MigJob = job;
        }

        public void Archive() {

            Abort = false;
            ArchiveEventMessageHandler("Starting archive..");
            // ArchiveDatabaseConnection must already be set, because it is used before the try
            // block.
            SqlConnection archiveDB = SQLSettings.AppSettings.ArchiveDatabaseConnection.GetConnection();
            int migrationID = 0;
            try {
                archiveDB.Open();
                SqlCommand cmdIN = archiveDB.CreateCommand();
                cmdIN.CommandText = "select [dbo].[GetMigrationID]()";
                // The run's ID comes from the archive database's GetMigrationID function. The
                // insert that follows adds a row holding the current maximum CurrentMigrationID
                // plus one, together with the current time.
                migrationID = Convert.ToInt32(cmdIN.ExecuteScalar().ToString());
                cmdIN.CommandText =
                    "insert into dbo.SQLMigrationID select max(CurrentMigrationID)+ 1, GETDATE() from dbo.SQLMigrationID";
                cmdIN.ExecuteNonQuery();
                cmdIN.Dispose();
            }
            catch (Exception ex) {
                // A failure here ends the run before any destination is opened.
                LoggingWorker.AppendLog(ex);
                ArchiveSuccessful = false;
                ArchiveEventMessageHandler("Unable to connect to archive server review Log tab");
                ArchiveEventLogHandler(ex.Message);
                archiveDB.Dispose();
                return;
            }

            SqlConnection dbConnection = null;

            // Each destination gets its own connection, while the archive connection and migration
            // ID are shared across all destinations.
            for (int i = 0; i < MigJob.CurrentMigrationPath.DestinationCollection.Count; i++) {
                try {
                    if (Abort) {
                        ArchiveSuccessful = false;
                        archiveDB.Dispose();
                        return;
                    }

                    ArchiveEventMessageHandler("Reading definitions From:" +
                                               MigJob.CurrentMigrationPath.DestinationCollection[i].ToString());

                    // connection for destination
                    dbConnection = MigJob.CurrentMigrationPath.DestinationCollection[i].GetConnection();
                    string dbName = MigJob.CurrentMigrationPath.DestinationCollection[i].DataBaseName;
                    string servername = MigJob.CurrentMigrationPath.DestinationCollection[i].ServerName;

                    dbConnection.Open();
                    // SMO wraps the already open destination connection, so the Scripter works
                    // against that database's server.
                    ServerConnection srvConnection = new ServerConnection(dbConnection);
                    srvConnection.Connect();
                    Server sqlServer = new Server(srvConnection);


                    Scripter scriptMaker = new Scripter(sqlServer);
                    List<SQLObject> scriptList = new List<SQLObject>();

                    for (int j = 0; j < MigJob.ObjectList.Count; j++) {
                        // A null row means the object is absent from this destination; this is
                        // reported and skipped, not treated as an error.
                        DataRow row = Utility.GetObjectInfo(MigJob.ObjectList[j], dbConnection);
                        if (row != null) {
                            SQLObject obj = new SQLObject(row, Utility.GetURNFromTableRow(row));
                            scriptList.Add(obj);
                            ArchiveEventMessageHandler(MigJob.ObjectList[j].ToString() + " -found");
                        }
                        else {
                            //doesnt exist in destination
                            ArchiveEventMessageHandler("ITEM NOT IN DESTINATION FOR ARCHIVE:" +
                                                       MigJob.ObjectList[j].ToString());
                        }

                        if (Abort) {
                            ArchiveEventMessageHandler("Completed");
                            ArchiveSuccessful = false;
                            dbConnection.Dispose();
                            archiveDB.Dispose();
                            return;
                        }
                    }


                    // Scripting starts only after every lookup finishes, so an abort during lookup
                    // archives nothing for this destination.
                    for (int w = 0; w < scriptList.Count; w++)
                        ScriptObjectAndArchive(servername, dbName, scriptMaker, scriptList[w], archiveDB, migrationID);

                    dbConnection.Close();
                    dbConnection.Dispose();
                }
                catch (Exception ex) {
                    // A failure on one destination breaks out of the loop, so later destinations
                    // are skipped, but "Completed" is still sent afterwards.
                    ArchiveEventLogHandler("Error");
                    ArchiveEventLogHandler(ex.Message);
                    LoggingWorker.AppendLog(ex);
                    ArchiveSuccessful = false;
                    archiveDB.Dispose(); // for if something unexpected fails
                    dbConnection?.Dispose(); //again
                    break; //get out
                }
            }

            archiveDB.Dispose();


            ArchiveEventMessageHandler("Completed");
        }

        public void ScriptObjectAndArchive(string servername, string dbname, Scripter scriptMaker, SQLObject scriptme,
                                           SqlConnection archiveDB, int migrationid) {
            Urn[] urn = new Urn[1];
            urn[0] = new Urn(scriptme.URN);

            // These options are reassigned on every call because the second pass below turns off
            // ScriptDrops and IncludeIfNotExists on this shared Scripter.
            scriptMaker.Options.ScriptSchema = true;
            scriptMaker.Options.ScriptDrops = true;
            scriptMaker.Options.IncludeDatabaseContext = false;
            scriptMaker.Options.IncludeHeaders = true;
            scriptMaker.Options.IncludeIfNotExists = true;
            scriptMaker.Options.PrimaryObject = true;
            scriptMaker.Options.SchemaQualify = true;
            scriptMaker.Options.DriAll = true;

            ArchiveEventMessageHandler("Archiving:" + scriptme.ToString());

            //first script to drop and create
            StringCollection col1 = scriptMaker.Script(urn);

            // An abort between the two passes returns before anything is inserted for this object.
            if (Abort) {
                ArchiveSuccessful = false;
                return;
            }

            //then script only create item
            scriptMaker.Options.ScriptDrops = false;
            scriptMaker.Options.IncludeIfNotExists = false;
            StringCollection col2 = scriptMaker.Script(urn);

            //if exists, select is drop + create statement
            //full has everything in it we need
            string full = col1[0] + "\r\nGO---MigrateEngine\r\n";

            for (int i = 0; i < col2.Count; i++) {
                full += col2[i] + "\r\nGO---MigrateEngine\r\n";
            }

            InsertIntoArchiveServer(servername, dbname, scriptme.ToString(), scriptme.CreateDate, scriptme.ModifyDate,
                                    full, scriptme.Type, archiveDB, migrationid);
        }

        private void InsertIntoArchiveServer(string servername, string dbname, string objName, string objCreateDate,
                                             string objModifyDate, string objDefinition, string objType,
                                             SqlConnection archiverConn, int migrationid) {
            SqlCommand cmd = archiverConn.CreateCommand();
            // Values are positional with no column list, so their order must match
            // SQLObjectArchive's columns. Dates are converted with style 101, which is
            // month/day/year. Insert time and login come from GETDATE and SUSER_NAME on the
            // archive server, and the last column is NULL.
            cmd.CommandText =
                "INSERT INTO SQLObjectArchive \r\nVALUES(@OBJECT_NAME, @OBJECT_TYPE, convert(datetime,@CREATE_DATE,101),\r\nconvert(datetime,@MODIFIED_DATE,101), @SERVER_NAME, @DATABASE_NAME, @DEFINITION, \r\nGETDATE(), SUSER_NAME(), @ACTION, @ACTION_REASON, @PATH_NAME, @MIGRATION_ID, NULL )";
            cmd.Parameters.Add(new SqlParameter("@OBJECT_NAME", objName));
            cmd.Parameters.Add(new SqlParameter("@OBJECT_TYPE", objType));
            cmd.Parameters.Add(new SqlParameter("@CREATE_DATE", objCreateDate));
            cmd.Parameters.Add(new SqlParameter("@MODIFIED_DATE", objModifyDate));
            cmd.Parameters.Add(new SqlParameter("@SERVER_NAME", servername));
            cmd.Parameters.Add(new SqlParameter("@DATABASE_NAME", dbname));
            cmd.Parameters.Add(new SqlParameter("@DEFINITION", objDefinition));
            // Action and reason are the same fixed values for every row, and the path name comes
            // from the job's current path.
            cmd.Parameters.Add(new SqlParameter("@ACTION", "MIGRATION"));
            cmd.Parameters.Add(new SqlParameter("@ACTION_REASON", "SLA"));
            cmd.Parameters.Add(new SqlParameter("@PATH_NAME", MigJob.CurrentMigrationPath.Name));
            cmd.Parameters.Add(new SqlParameter("@MIGRATION_ID", migrationid));
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }
    }
}
