/*
 * Turns a comma-separated params string into WhereClause objects through one shared instance,
 * created the first time Instance is read. Each clause keeps its value as the text written after
 * the brackets, and Database later sends it as a parameter.
 */
using System.Collections.Generic;
using SoldeVex.PriveBex.Data.Core;

namespace SoldeVex.PriveBex.Data.Element
{
    public class DictionaryData
    {
        #region ***** Singleton Pattern *****
        private static DictionaryData instance = null;
        /// <summary >instance single</summary>
        public static DictionaryData Instance
        {
            get
            {
                if (instance == null) instance = new DictionaryData();
                return instance;
            }
        }
        #endregion ***** Singleton Pattern *****

        /// <summary>The clauses of a params string: comma-separated items Field[op]Value, op one of =, &lt;=, &gt;=.
        /// Empty items and items without [op] give no clause.</summary>
        public List<WhereClause> GetWhereClauseByString(string _params)
        {
            var clauses = new List<WhereClause>();
            // Example: "Id[>=]5, Kind[=] x" gives Id >= "5" and Kind = " x". The field name is
            // trimmed, but the value keeps its leading space. A comma inside a value splits it,
            // and a null string throws.
            foreach (string item in _params.Split(','))
            {
                int open = item.IndexOf('[');
                // The closing bracket is searched for only after the opening one, so "a]b[" gives
                // no clause.
                int close = open < 0 ? -1 : item.IndexOf(']', open);
                if (close < 0)
                {
                    continue;
                }
                clauses.Add(new WhereClause
                {
                    FieldName = item.Substring(0, open).Trim(),
                    Operator = WhereClause.Operators[item.Substring(open + 1, close - open - 1)],
                    TargetValue = item.Substring(close + 1)
                });
            }
            return clauses;
        }
    }
}
