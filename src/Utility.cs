/*
 * Lists and looks up database objects by querying sys.objects over an already open connection, and
 * builds the SMO URN that names each object for scripting. Both public lookups go through
 * ReadObjects, which adds the server and database names to each row.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace SQLMigrationUtility
{
    public static class Utility
    {
        /// <summary>
        /// The object's row from sys.objects, or null when the database has no such object.
        /// </summary>
        public static DataRow GetObjectInfo(SQLObject obj, SqlConnection con)
        {
            // OBJECT_ID receives the schema.name text as a parameter. An unknown name gives NULL,
            // which matches no rows.
            DataTable dt = ReadObjects(con, "object_id = OBJECT_ID(@name)", obj.ToString());
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>
        /// The user objects of the connection's database.
        /// </summary>
        public static List<SQLObject> GetObjectList(SqlConnection con)
        {
            List<SQLObject> list = new List<SQLObject>();
            foreach (DataRow row in ReadObjects(con, "is_ms_shipped = 0", null).Rows)
                list.Add(new SQLObject(row, GetURNFromTableRow(row)));
            return list;
        }

        private static DataTable ReadObjects(SqlConnection con, string condition, string name)
        {
            SqlCommand cmd = con.CreateCommand();
            // The condition is fixed text from the two callers, and only the name travels as a
            // parameter.
            cmd.CommandText = "SELECT name, SCHEMA_NAME(schema_id) AS schema_name, type, create_date, modify_date, @@SERVERNAME AS server_name, DB_NAME() AS database_name FROM sys.objects WHERE " + condition;
            if (name != null)
                cmd.Parameters.Add(new SqlParameter("@name", name));
            DataTable dt = new DataTable();
            dt.Load(cmd.ExecuteReader());
            cmd.Dispose();
            return dt;
        }

        public static string GetURNFromTableRow(DataRow row)
        {
            string type;
            // Type codes from sys.objects are trimmed of padding. For example, U gives Table, so
            // dbo.Orders on server S and database D becomes
            // Server[@Name='S']/Database[@Name='D']/Table[@Name='Orders' and @Schema='dbo'].
            switch (row["type"].ToString().Trim())
            {
                case "V": type = "View"; break;
                case "FN": case "IF": case "TF": type = "UserDefinedFunction"; break;
                case "U": type = "Table"; break;
                case "TR": type = "Trigger"; break;
                // Any other code, P included, is treated as a stored procedure.
                default: type = "StoredProcedure"; break;
            }
            return string.Format("Server[@Name='{0}']/Database[@Name='{1}']/{2}[@Name='{3}' and @Schema='{4}']",
                                 row["server_name"], row["database_name"], type, row["name"], row["schema_name"]);
        }
    }
}
