// Runs one data set by name, as the program that loads the library does: it registers the database
// provider under the configured database type, then prints each row, Column=value pairs in column order.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using SoldeVex.PriveBex.Extensions.Data.Element.Rec;
using SqlServerStandIn;

if (args.Length < 1)
{
    Console.Error.WriteLine("usage: <data set> [params]");
    return 1;
}
DbProviderFactories.RegisterFactory("SQLServer", SqlServerFactory.Instance);
MethodInfo dataSet = typeof(LoadDataSet).GetMethod(args[0], new[] { typeof(string) });
if (dataSet == null)
{
    Console.WriteLine($"LoadDataSet has no data set named {args[0]}.");
    return 1;
}
var rows = (IEnumerable<Dictionary<string, object>>)dataSet.Invoke(LoadDataSet.Instance, new object[] { args.Length > 1 ? args[1] : "" });
foreach (var row in rows)
{
    Console.WriteLine(string.Join(", ", row.Select(column => column.Key + "=" + column.Value)));
}
return 0;
