/*
 * Copies chosen database objects from one source server to every destination in the job's current
 * path, by having SMO script each object and running those scripts on the destination. Migrate
 * opens the source, wraps it in an SMO Server and Scripter, then opens each destination in turn
 * and calls ScriptObjects for every object in the job's list. ScriptObjects scripts an object
 * twice, first as drop statements and then as create statements, and runs both sets in that order
 * through the destination's command. Progress text goes out through MigrationEventMessageHandler
 * and errors through MigrationEventLogHandler, while Abort is polled between steps and
 * MigrationSuccessful holds the outcome.
 */
using System;
using System.Data.SqlClient;

using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Sdk.Sfc;

namespace SQLMigrationUtility
{
    public class MigrationProcessor
    {
        public delegate void MigrationMessageHandler(string message);
        public event MigrationMessageHandler MigrationEventMessageHandler;
        private MigrationMessageHandler localeventsubscription;

        public delegate void MigrationLogHandler(string message);
        public event MigrationLogHandler MigrationEventLogHandler;
        private MigrationLogHandler localeventlogsubscription;

        private MigrationJob MJob;

        /// <summary>
        /// Starts true and is only ever set to false here, by an abort or a caught exception;
        /// nothing resets it, so a second Migrate call on the same instance keeps a false from the
        /// first.
        /// </summary>
        public bool MigrationSuccessful = true;
        /// <summary>
        /// Only read by this class: the caller sets it, and it is checked after each Script call
        /// and after each object, so the step under way finishes first.
        /// </summary>
        public bool Abort = false;

        public MigrationProcessor(MigrationJob migjob)
        {
            MJob = migjob;
            // Empty handlers keep both events non-null, since Migrate and ScriptObjects invoke
            // them without a null check; without these, a processor with no subscribers would
            // throw NullReferenceException on its first message.
            localeventsubscription = delegate { };
            localeventlogsubscription = delegate { };
            MigrationEventMessageHandler += localeventsubscription;
            MigrationEventLogHandler += localeventlogsubscription;
        }
        public void Migrate()
        {
            MigrationEventMessageHandler("Starting migration...");
            SqlConnection sourceSqlConn = null, destinationSqlConn = null;
            try
            {
                //Make source connection
                sourceSqlConn = MJob.CurrentMigrationPath.SourceConnection.GetConnection();
                sourceSqlConn.Open();
                MigrationEventMessageHandler.Invoke("Connecting to source:" + MJob.CurrentMigrationPath.SourceConnection.ToString());

                //Get scriptables
                ServerConnection ssc = new ServerConnection(sourceSqlConn);
                // The ServerConnection wraps the source SqlConnection opened above, so SMO scripts
                // from that same source.
                ssc.Connect();

                Server server = new Server(ssc);
                // One Scripter serves every object and destination; ScriptObjects rewrites its
                // Options on each call, so options left over from a previous object's second pass
                // never carry into the next.
                Scripter scripter = new Scripter(server);

                //Loop through destination collection
                for (int i = 0; i < MJob.CurrentMigrationPath.DestinationCollection.Count;i++ )
                {
                    MigrationEventMessageHandler.Invoke("Connecting to destination:" + MJob.CurrentMigrationPath.DestinationCollection[i].ToString());
                    // Reassigned per destination so that the catch block disposes whichever
                    // destination was open when a failure happened.
                    destinationSqlConn = MJob.CurrentMigrationPath.DestinationCollection[i].GetConnection();
                    destinationSqlConn.Open();
                    SqlCommand destCommand = destinationSqlConn.CreateCommand();

                    // With 2 destinations and 3 objects this makes 6 ScriptObjects calls,
                    // scripting each object again for each destination.
                    foreach (SQLObject obj in MJob.ObjectList)
                    {
                        //object migrates to all destinations
                        ScriptObjects(obj.ServerName, obj.DataBaseName, scripter, obj, destCommand);
                        if (Abort)
                        {
                            MigrationSuccessful = false;
                            destinationSqlConn.Dispose();
                            sourceSqlConn.Dispose();
                            MigrationEventMessageHandler("Completed");
                            return;
                        
                        }

                    }

                    destinationSqlConn.Close();
                    destinationSqlConn.Dispose();
                }
               

                //Clean up
                sourceSqlConn.Close();
                sourceSqlConn.Dispose();
            }
            catch (System.Exception ex)
            {
                // Any exception ends the whole run, so the destinations after the failing one are
                // not reached; the null-conditional disposes cover failures before either
                // connection exists.
                MigrationEventLogHandler("Error");
                MigrationEventLogHandler(ex.Message);
                LoggingWorker.AppendLog(ex);
                MigrationSuccessful = false;
                destinationSqlConn?.Dispose();
                sourceSqlConn?.Dispose();
            }

            // Raised after success, after an error, and also on the abort path above, so listeners
            // always get it once.
            MigrationEventMessageHandler("Completed");
        }
        public void ScriptObjects(String servername, String dbname, Scripter scriptMaker, SQLObject scriptme, SqlCommand destCmd)
        {
            // Script takes an array of Urns; a one-element array scripts only this object.
            Urn[] urn = new Urn[1];

            urn[0] = new Urn(scriptme.URN);
            //change options of output
            scriptMaker.Options.ScriptSchema = true;
            // First pass produces drop statements; IncludeIfNotExists adds existence checks so
            // they can run where the object is absent.
            scriptMaker.Options.ScriptDrops = true;
            scriptMaker.Options.IncludeDatabaseContext = false;
            scriptMaker.Options.IncludeHeaders = true;
            scriptMaker.Options.IncludeIfNotExists = true;
            scriptMaker.Options.PrimaryObject = true;
            scriptMaker.Options.SchemaQualify = true;
            // DriAll adds keys and constraints to the generated scripts.
            scriptMaker.Options.DriAll = true;

            MigrationEventMessageHandler.Invoke("Scripting:" + scriptme.ToString());
            System.Collections.Specialized.StringCollection sc = scriptMaker.Script(urn);

            if (Abort)
            {
                MigrationSuccessful = false;
                return;
            }


            //Now drop them and rebuild because of FK constraints
            scriptMaker.Options.ScriptDrops = false;
            // Second pass produces the create statements, without existence checks, since the
            // drops have already cleared the object.
            scriptMaker.Options.IncludeIfNotExists = false;

            System.Collections.Specialized.StringCollection sc2 = scriptMaker.Script(urn);


            if (Abort)
            {
                MigrationSuccessful = false;
                return;
            }

            //The first lines are usually for dropping 
            foreach (string s in sc)
            {
                destCmd.CommandText = s;
                destCmd.ExecuteNonQuery();
            }
           
            MigrationEventMessageHandler.Invoke("Migrating:" + scriptme.ToString());
            // Each string in the collection runs as its own command on the same destination
            // connection.
            foreach (string s in sc2)
            {
                destCmd.CommandText = s;
                destCmd.ExecuteNonQuery();
            }
        }
    }
}
