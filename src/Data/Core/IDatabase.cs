/*
 * The reads a database offers: building a parameterised where clause, reading a table with all
 * fields or chosen ones, and running a raw query that also reports a description.
 */
using System.Collections.Generic;
using SoldeVex.PriveBex.Data.Access;

namespace SoldeVex.PriveBex.Data.Core
{
    public interface IDatabase
    {
        string ConstructSQLQueryWhereClause(List<WhereClause> whereClauses, out DbParameter[] parameters);
        IEnumerable<Dictionary<string, object>> GetData(string table, List<WhereClause> whereClauses);
        IEnumerable<Dictionary<string, object>> GetData(string table, List<string> fields, List<WhereClause> whereClauses);
        IEnumerable<Dictionary<string, object>> GetDataDictionaryByQuery(string query, out string description);
    }
}
