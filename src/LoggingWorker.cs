using System;
using System.IO;

namespace SQLMigrationUtility
{
    public static class LoggingWorker
    {
        /// <summary>
        /// Appends the time and the exception to Log.txt in the settings folder.
        /// </summary>
        public static void AppendLog(Exception ex)
        {
            File.AppendAllText(Path.Combine(SQLSettings.GetFolderName(), "Log.txt"), DateTime.Now + " " + ex + Environment.NewLine);
        }
    }
}
