// Stand-in for SQL Server Management Objects (SMO), not Microsoft's library. NuGet's SMO takes
// Microsoft.Data.SqlClient connections and scripts from a real server's catalog; this keeps only the
// members SQLMigrationUtility calls and scripts an object from the text OBJECT_DEFINITION gives.
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Sdk.Sfc;

namespace Microsoft.SqlServer.Management.Sdk.Sfc
{
    public class Urn
    {
        internal readonly string Value;

        public Urn(string value)
        {
            Value = value;
        }
    }
}

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        internal readonly SqlConnection Connection;

        public ServerConnection(SqlConnection connection)
        {
            Connection = connection;
        }

        public void Connect()
        {
            if (Connection.State == ConnectionState.Closed)
                Connection.Open();
        }
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    public class Server
    {
        internal readonly ServerConnection ConnectionContext;

        public Server(ServerConnection connection)
        {
            ConnectionContext = connection;
        }
    }

    public class ScriptingOptions
    {
        public bool ScriptSchema, ScriptDrops, IncludeDatabaseContext, IncludeHeaders, IncludeIfNotExists,
                    PrimaryObject, SchemaQualify, DriAll;
    }

    public class Scripter
    {
        // The last step of a URN: Type[@Name='name' and @Schema='schema'].
        private static readonly Regex LastStep = new Regex(@"(\w+)\[@Name='([^']*)' and @Schema='([^']*)'\]$");

        private readonly Server server;

        public ScriptingOptions Options = new ScriptingOptions();

        public Scripter(Server server)
        {
            this.server = server;
        }

        /// <summary>
        /// With ScriptDrops, the DROP statement of each object (guarded when IncludeIfNotExists is
        /// set); without it, the object's CREATE text as the server holds it.
        /// </summary>
        public StringCollection Script(Urn[] urns)
        {
            StringCollection scripts = new StringCollection();
            foreach (Urn urn in urns)
            {
                Match step = LastStep.Match(urn.Value);
                string name = "[" + step.Groups[3].Value + "].[" + step.Groups[2].Value + "]";
                if (Options.ScriptDrops)
                {
                    string kind = step.Groups[1].Value.Replace("StoredProcedure", "Procedure").Replace("UserDefinedFunction", "Function");
                    scripts.Add((Options.IncludeIfNotExists ? "IF OBJECT_ID(N'" + name + "') IS NOT NULL\r\n" : "") +
                                "DROP " + kind.ToUpperInvariant() + " " + name);
                    continue;
                }
                SqlCommand cmd = server.ConnectionContext.Connection.CreateCommand();
                cmd.CommandText = "SELECT OBJECT_DEFINITION(OBJECT_ID(@name))";
                cmd.Parameters.Add(new SqlParameter("@name", name));
                string text = cmd.ExecuteScalar() as string;
                cmd.Dispose();
                if (text != null)
                    scripts.Add(text);
            }
            return scripts;
        }
    }
}
