/*
 * Builds SELECT text from a table name, a field list and where clauses, and hands it with its
 * parameters to DbAccess, which returns the rows as dictionaries. Clause values travel only as
 * numbered parameters, never as query text. Table names and clause field names are bracket-quoted,
 * while the selected field list is joined as given. Raw queries go to DbAccess unchanged with no
 * parameters.
 */
using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Data.Access;

namespace SoldeVex.PriveBex.Data.Core
{
    /// <summary>Reads tables and queries through DbAccess, with where clauses as parameters and names quoted.</summary>
    public class Database : IDatabase
    {
        private readonly DbAccess dbAccess;

        public Database(DbAccess dbAccess)
        {
            this.dbAccess = dbAccess;
        }

        public string ConstructSQLQueryWhereClause(List<WhereClause> whereClauses, out DbParameter[] parameters)
        {
            var conditions = new List<string>();
            var values = new List<DbParameter>();
            foreach (WhereClause clause in whereClauses)
            {
                // Names count up from @wc0 in clause order, so the nth parameter matches the nth
                // condition, and two clauses on the same field still get different names.
                string name = "@wc" + values.Count;
                // The operator is looked up by value; each of the three operator values has
                // exactly one symbol, so First finds one for any defined operator.
                string symbol = WhereClause.Operators.First(o => o.Value == clause.Operator).Key;
                conditions.Add(Quote(clause.FieldName) + " " + symbol + " " + name);
                values.Add(new DbParameter { Name = name, Value = clause.TargetValue });
            }
            parameters = values.ToArray();
            // Example: clauses Token = x and Level >= 3 give " WHERE [Token] = @wc0 AND [Level] >=
            // @wc1". An empty list gives empty text and an empty parameter array.
            return conditions.Count == 0 ? string.Empty : " WHERE " + string.Join(" AND ", conditions);
        }

        public IEnumerable<Dictionary<string, object>> GetData(string table, List<WhereClause> whereClauses)
        {
            return GetData(table, new List<string> { "*" }, whereClauses);
        }

        public IEnumerable<Dictionary<string, object>> GetData(string table, List<string> fields, List<WhereClause> whereClauses)
        {
            DbParameter[] parameters;
            string where = ConstructSQLQueryWhereClause(whereClauses, out parameters);
            // The fields are joined unquoted, so "*" or an expression passes through; only the
            // table name is quoted.
            return Execute(parameters, "SELECT " + string.Join(", ", fields) + " FROM " + Quote(table) + where);
        }

        public IEnumerable<Dictionary<string, object>> GetDataDictionaryByQuery(string query, out string description)
        {
            description = string.Empty;
            return Execute(new DbParameter[] { }, query);
        }

        /// <summary>The name as SQL Server quotes it, so that a table or field name from a params string stays a name.</summary>
        private static string Quote(string name)
        {
            // Doubling a closing bracket keeps it inside the name: a]b becomes [a]]b].
            return "[" + name.Replace("]", "]]") + "]";
        }

        private List<Dictionary<string, object>> Execute(DbParameter[] parameters, string query)
        {
            DbParameter[] retVal = new DbParameter[] { };
            string description = string.Empty;
            return dbAccess.ExecuteToDictionary(parameters, ref retVal, query, ref description);
        }
    }
}
