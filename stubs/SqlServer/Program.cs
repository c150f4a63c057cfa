// Stand-in for SQL Server's sqlcmd: runs T-SQL scripts against <database>.db in the working directory
// and prints the rows of each result set, Column=value pairs in column order.
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using SqlServerStandIn;

if (args.Length < 2)
{
    Console.Error.WriteLine("usage: <database> <script.sql>...");
    return 1;
}
using (DbConnection connection = SqlServerFactory.Instance.CreateConnection())
{
    connection.ConnectionString = "Initial Catalog=" + args[0];
    connection.Open();
    foreach (string script in args.Skip(1))
    {
        using DbCommand command = connection.CreateCommand();
        command.CommandText = File.ReadAllText(script);
        using DbDataReader reader = command.ExecuteReader();
        do
        {
            while (reader.Read())
            {
                Console.WriteLine(string.Join(", ", Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetName(i) + "=" + reader.GetValue(i))));
            }
        }
        while (reader.NextResult());
    }
}
return 0;
