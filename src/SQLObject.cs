using System;
using System.Data;
using System.Globalization;

namespace SQLMigrationUtility
{
    /// <summary>
    /// A database object as sys.objects describes it, with the SMO URN that scripts it.
    /// </summary>
    public class SQLObject
    {
        public string Name;
        public string Schema;
        public string Type;
        public string CreateDate;
        public string ModifyDate;
        public string ServerName;
        public string DataBaseName;
        public string URN;

        public SQLObject(DataRow row, string urn)
        {
            Name = row["name"].ToString();
            Schema = row["schema_name"].ToString();
            Type = row["type"].ToString().Trim();
            CreateDate = DateText(row["create_date"]);
            ModifyDate = DateText(row["modify_date"]);
            ServerName = row["server_name"].ToString();
            DataBaseName = row["database_name"].ToString();
            URN = urn;
        }

        // mm/dd/yyyy, as the archive insert reads dates with convert style 101.
        private static string DateText(object value)
        {
            return Convert.ToDateTime(value, CultureInfo.InvariantCulture).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return Schema + "." + Name;
        }
    }
}
