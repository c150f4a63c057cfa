/*
 * Runs one query per call on a new connection made by the provider factory registered under the
 * database type's name. It binds the caller's name/value parameters, then copies every row of the
 * first result set into a dictionary before the connection is disposed. The connection string is
 * built once in the constructor and reused on every call.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>Runs queries on the application's database through the ADO.NET provider registered under the database type's name.</summary>
    public class DbAccess
    {
        private readonly DatabaseType databaseType;
        private readonly string connectionString;

        public DbAccess(DatabaseType databaseType, string server, string database, string user, string password)
        {
            this.databaseType = databaseType;
            // string.Format writes a null user or password as empty text, giving for example "User
            // ID=;".
            connectionString = string.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3}", server, database, user, password);
        }

        /// <summary>The rows of the query's first result set, one dictionary a row, column name to value.</summary>
        public List<Dictionary<string, object>> ExecuteToDictionary(DbParameter[] param, ref DbParameter[] retVal, string query, ref string description)
        {
            var rows = new List<Dictionary<string, object>>();
            // The factory is looked up by the enum member's name. That exact invariant name must
            // be registered before the first call, as Program does for SQLServer, or GetFactory
            // throws.
            DbProviderFactory factory = DbProviderFactories.GetFactory(databaseType.ToString());
            using (DbConnection connection = factory.CreateConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = query;
                    // param may be empty but not null. Each entry belongs to this layer's own
                    // DbParameter class, so it is copied into a parameter created by the provider.
                    foreach (DbParameter item in param)
                    {
                        System.Data.Common.DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = item.Name;
                        parameter.Value = item.Value ?? DBNull.Value;
                        command.Parameters.Add(parameter);
                    }
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        // Only the first result set is read; any further result sets of the query
                        // are left unread.
                        while (reader.Read())
                        {
                            var row = new Dictionary<string, object>();
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                // Columns with the same name overwrite each other and the last one
                                // wins, so "SELECT a.Id, b.Id" gives one Id entry holding b's
                                // value.
                                row[reader.GetName(i)] = reader.GetValue(i);
                            }
                            rows.Add(row);
                        }
                    }
                }
            }
            // Every row has been copied by now, so callers can enumerate the list after the
            // connection is closed.
            return rows;
        }
    }
}
