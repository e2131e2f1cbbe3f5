/*
 * Holds the saved connection list in a static field and moves it to and from Connections.xml
 * through SQLSettings.
 */
using System.Collections.Generic;

namespace SQLMigrationUtility
{
    /// <summary>
    /// The saved connections, kept in the settings folder.
    /// </summary>
    public static class MigrationCollections
    {
        public static List<ConnectionInfo> ConnectionList = new List<ConnectionInfo>();

        public static void LoadLists()
        {
            // When no file exists yet, this gives an empty list rather than null.
            ConnectionList = SQLSettings.Load<List<ConnectionInfo>>("Connections.xml") ?? new List<ConnectionInfo>();
        }

        public static void SaveLists()
        {
            SQLSettings.Save("Connections.xml", ConnectionList);
        }
    }
}
