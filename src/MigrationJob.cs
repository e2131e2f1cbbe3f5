using System.Collections.Generic;

namespace SQLMigrationUtility
{
    /// <summary>
    /// The objects to copy and the path they take.
    /// </summary>
    public class MigrationJob
    {
        public MigrationPath CurrentMigrationPath = new MigrationPath();
        public List<SQLObject> ObjectList = new List<SQLObject>();
    }
}
