using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using SoldeVex.PriveBex.Data.Access;
using SqlServerStandIn;
using DbParameter = SoldeVex.PriveBex.Data.Access.DbParameter;

/// <summary>Registers the SQL Server stand-in as the program does and makes the test database from db/schema.sql;
/// each test starts again from that empty database.</summary>
public class DatabaseFixture
{
    private static DataConfigSection Config => (DataConfigSection)ConfigurationManager.GetSection("SolreraDataAccess");
    private readonly string database = Config.Database + ".db";

    public DatabaseFixture()
    {
        DbProviderFactories.RegisterFactory("SQLServer", SqlServerFactory.Instance);
        File.Delete(database);
        Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
        SqliteConnection.ClearAllPools();
        File.Copy(database, database + ".empty", true);
    }

    public void Reset()
    {
        SqliteConnection.ClearAllPools();
        File.Copy(database + ".empty", database, true);
    }

    public static List<Dictionary<string, object>> Execute(string sql, params DbParameter[] parameters)
    {
        DbParameter[] retVal = new DbParameter[] { };
        string description = string.Empty;
        return new DbAccess(Config.DatabaseType, Config.Server, Config.Database, Config.User, Config.Password)
            .ExecuteToDictionary(parameters, ref retVal, sql, ref description);
    }

    /// <summary>Inserts rows into the table, one INSERT with parameters a row; the values come row after row.</summary>
    public static void Insert(string table, string columns, params object[] values)
    {
        string[] names = columns.Split(',');
        for (int row = 0; row < values.Length; row += names.Length)
        {
            DbParameter[] parameters = names.Select((name, i) => new DbParameter { Name = "@" + name, Value = values[row + i] }).ToArray();
            Execute($"INSERT INTO {table} ({columns}) VALUES ({string.Join(", ", parameters.Select(p => p.Name))})", parameters);
        }
    }
}
