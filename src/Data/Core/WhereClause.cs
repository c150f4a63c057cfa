using System.Collections.Generic;

namespace SoldeVex.PriveBex.Data.Core
{
    public enum WhereClauseOperator
    {
        Equal,
        LessThanOrEqual,
        GreaterThanOrEqual
    }

    /// <summary>One condition of a where clause: field, operator and the value it is compared with.</summary>
    public class WhereClause
    {
        /// <summary>The SQL symbol of each operator, as params strings write it between brackets.</summary>
        public static readonly Dictionary<string, WhereClauseOperator> Operators = new Dictionary<string, WhereClauseOperator>
        {
            { "=", WhereClauseOperator.Equal },
            { "<=", WhereClauseOperator.LessThanOrEqual },
            { ">=", WhereClauseOperator.GreaterThanOrEqual }
        };

        public string FieldName { get; set; }
        public WhereClauseOperator Operator { get; set; }
        public object TargetValue { get; set; }
    }
}
