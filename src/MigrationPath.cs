using System.Collections.Generic;

namespace SQLMigrationUtility
{
    /// <summary>
    /// A named way from one source database to any number of destinations.
    /// </summary>
    public class MigrationPath
    {
        public string Name;
        public ConnectionInfo SourceConnection;
        public List<ConnectionInfo> DestinationCollection = new List<ConnectionInfo>();
    }
}
