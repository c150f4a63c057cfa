// Stand-in for SQL Server: the ADO.NET provider that the program registers under "SQLServer".
// A connection opens the SQLite file <Initial Catalog>.db in the working directory; a command runs its text as T-SQL.
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public class SqlServerFactory : DbProviderFactory
    {
        public static readonly SqlServerFactory Instance = new SqlServerFactory();

        public override DbConnection CreateConnection() => new SqlServerConnection();
        public override DbCommand CreateCommand() => new SqlServerCommand();
        public override DbParameter CreateParameter() => new SqliteParameter();
    }

    public class SqlServerConnection : SqliteConnection
    {
        public override string ConnectionString
        {
            get => base.ConnectionString;
            set => base.ConnectionString = string.IsNullOrEmpty(value) ? value : "Data Source=" + new DbConnectionStringBuilder { ConnectionString = value }["Initial Catalog"] + ".db";
        }

        public override void Open()
        {
            base.Open();
            BatchRunner.AddFunctions(this);
        }

        /// <summary>As on SQL Server, a transaction that a batch left open ends with the connection, rolled back.</summary>
        public override void Close()
        {
            if (State == ConnectionState.Open && SQLitePCL.raw.sqlite3_get_autocommit(Handle) == 0)
            {
                using (var rollback = new SqliteCommand("ROLLBACK", this)) rollback.ExecuteNonQuery();
            }
            base.Close();
        }

        public override SqliteCommand CreateCommand() => new SqlServerCommand { Connection = this };
    }

    public class SqlServerCommand : SqliteCommand
    {
        /// <summary>Runs the text as one T-SQL batch whose first variables are the parameters; the reader gives the batch's result sets.</summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var variables = Parameters.Cast<SqliteParameter>()
                .ToDictionary(p => p.ParameterName.StartsWith("@") ? p.ParameterName : "@" + p.ParameterName, p => p.Value);
            var results = new BatchRunner(Connection).Run(CommandText, variables);
            return new DataTableReader(results.Select(r => r.ToDataTable()).DefaultIfEmpty(new DataTable()).ToArray());
        }
    }
}
