/*
 * Describes one saved SQL Server connection and turns it into a SqlConnection. The same four
 * fields serve for display, for equality and for XML saving by the settings code.
 */
using System.Data.SqlClient;

namespace SQLMigrationUtility
{
    /// <summary>
    /// A saved connection: server, database and login. An empty user name means integrated
    /// security.
    /// </summary>
    public class ConnectionInfo
    {
        public string ServerName;
        public string DataBaseName;
        public string UserName;
        public string Password;

        public SqlConnection GetConnection()
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = ServerName;
            builder.InitialCatalog = DataBaseName;
            // A null or empty user name selects the Windows login and leaves Password unused. Any
            // other name sends both the user and the password.
            if (string.IsNullOrEmpty(UserName))
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = UserName;
                builder.Password = Password;
            }
            // The connection comes back unopened, and callers open and close it.
            return new SqlConnection(builder.ConnectionString);
        }

        public override string ToString()
        {
            return ServerName + " / " + DataBaseName;
        }

        /// <summary>
        /// Two connections are equal when all their saved fields are.
        /// </summary>
        public override bool Equals(object obj)
        {
            ConnectionInfo other = obj as ConnectionInfo;
            return other != null && other.ServerName == ServerName && other.DataBaseName == DataBaseName &&
                   other.UserName == UserName && other.Password == Password;
        }

        /// <summary>
        /// Hashes only the server and database, which agrees with Equals because equal objects
        /// share both. Entries that differ only in login share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
