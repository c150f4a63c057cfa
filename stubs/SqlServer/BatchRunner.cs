// Stand-in for SQL Server: runs T-SQL batches on SQLite. ScriptDom parses the text; control flow, variables,
// table variables, dynamic SQL and stored modules are run here, and each query goes to SQLite in its dialect.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
    /// <summary>One result set: column names and rows.</summary>
    public class ResultSet
    {
        public List<string> Columns = new List<string>();
        public List<object[]> Rows = new List<object[]>();

        public DataTable ToDataTable()
        {
            var table = new DataTable();
            foreach (string column in Columns)
            {
                string name = column;
                while (table.Columns.Contains(name)) name += "_";
                table.Columns.Add(name, typeof(object));
            }
            // SQLite keeps DECIMAL as REAL; it comes back as decimal, as SQL Server gives DECIMAL, rounded to the 15 digits a double holds.
            foreach (object[] row in Rows) table.Rows.Add(row.Select(value => value is double number ? (decimal)number : value).ToArray());
            return table;
        }
    }

    public class BatchRunner
    {
        private const string ModulesTable = "sql_modules";
        private const string ColumnsView = "(SELECT m.name AS TABLE_NAME, c.name AS COLUMN_NAME FROM sqlite_master AS m JOIN pragma_table_info(m.name) AS c WHERE m.type = 'table')";
        private static int tableCount;

        private readonly SqliteConnection connection;
        private readonly Dictionary<string, (DataTypeReference Type, object Value)> variables = new Dictionary<string, (DataTypeReference, object)>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> tableVariables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<ResultSet> results = new List<ResultSet>();
        private object returnValue = DBNull.Value;
        private bool returned;

        public BatchRunner(SqliteConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>Functions of the dialect, and the scalar functions kept in the database.</summary>
        public static void AddFunctions(SqliteConnection connection)
        {
            connection.CreateFunction("tsql_left", (string s, int n) => s?.Substring(0, Math.Min(n, s.Length)));
            connection.CreateFunction("tsql_right", (string s, int n) => s?.Substring(s.Length - Math.Min(n, s.Length)));
            connection.CreateFunction("tsql_add", (object a, object b) => Add(a, b));
            // Only the one-argument bracket form is registered here. A name over 128 characters is
            // still quoted, where SQL Server's QUOTENAME gives NULL.
            connection.CreateFunction("quotename", (string name) => name == null ? null : "[" + name.Replace("]", "]]") + "]");
            // getdate gives text in this stub, unlike SQL Server, whose GETDATE returns a datetime
            // value.
            connection.CreateFunction("getdate", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            // This format always reads its first argument as a date and uses the invariant
            // culture. SQL Server's FORMAT also takes numbers and follows the session language
            // when no culture is given.
            connection.CreateFunction("format", (string date, string format) => date == null ? null : DateTime.Parse(date, CultureInfo.InvariantCulture).ToString(format, CultureInfo.InvariantCulture));
            var runner = new BatchRunner(connection);
            runner.NonQuery("CREATE TABLE IF NOT EXISTS " + ModulesTable + " (name TEXT PRIMARY KEY, definition TEXT)");
            foreach (object[] module in runner.Query("SELECT definition FROM " + ModulesTable).Rows)
            {
                if (Parse((string)module[0]).Batches[0].Statements[0] is CreateFunctionStatement function) AddFunction(connection, function);
            }
        }

        /// <summary>+ as T-SQL has it: NULL gives NULL, two texts concatenate, otherwise the operands add as numbers.</summary>
        private static object Add(object a, object b)
        {
            if (a == null || a is DBNull || b == null || b is DBNull) return null;
            if (a is string && b is string) return (string)a + (string)b;
            if (a is double || b is double) return System.Convert.ToDouble(a, CultureInfo.InvariantCulture) + System.Convert.ToDouble(b, CultureInfo.InvariantCulture);
            return System.Convert.ToInt64(a, CultureInfo.InvariantCulture) + System.Convert.ToInt64(b, CultureInfo.InvariantCulture);
        }

        private static void AddFunction(SqliteConnection connection, CreateFunctionStatement function)
        {
            connection.CreateFunction(function.Name.BaseIdentifier.Value, (object[] args) =>
            {
                var runner = new BatchRunner(connection);
                runner.DeclareParameters(function.Parameters, args);
                runner.Run(function.StatementList.Statements);
                return runner.returnValue is DBNull ? null : runner.returnValue;
            });
        }

        private static TSqlScript Parse(string text)
        {
            var fragment = new TSql160Parser(true).Parse(new StringReader(text), out IList<ParseError> errors);
            if (errors.Count > 0)
            {
                throw new InvalidOperationException(string.Join(Environment.NewLine, errors.Select(e => $"Line {e.Line}: {e.Message}")));
            }
            return (TSqlScript)fragment;
        }

        /// <summary>Runs the batches of the text, each with the given first variables; returns the result sets in order.</summary>
        public List<ResultSet> Run(string text, IDictionary<string, object> parameters)
        {
            foreach (TSqlBatch batch in Parse(text).Batches)
            {
                variables.Clear();
                foreach (var parameter in parameters) variables[parameter.Key] = (null, parameter.Value);
                Run(batch.Statements);
            }
            return results;
        }

        /// <summary>Runs a batch or a module's body; its table variables are dropped at its end.</summary>
        private void Run(IList<TSqlStatement> statements)
        {
            try
            {
                Execute(statements);
            }
            finally
            {
                foreach (string table in tableVariables.Values) NonQuery("DROP TABLE IF EXISTS " + table);
                tableVariables.Clear();
            }
        }

        private void Execute(IList<TSqlStatement> statements)
        {
            foreach (TSqlStatement statement in statements)
            {
                if (returned) return;
                Execute(statement);
            }
        }

        private void Execute(TSqlStatement statement)
        {
            switch (statement)
            {
                case DeclareVariableStatement declare:
                    foreach (DeclareVariableElement element in declare.Declarations)
                    {
                        variables[element.VariableName.Value] = (element.DataType, Convert(element.DataType, element.Value == null ? DBNull.Value : Evaluate(element.Value)));
                    }
                    break;
                case DeclareTableVariableStatement declare:
                    string table = "tsql_table_" + ++tableCount;
                    // Only each column's name and base type name are kept, so NOT NULL, PRIMARY
                    // KEY, DEFAULT and declared lengths are not enforced here as they are in SQL
                    // Server.
                    NonQuery("CREATE TEMP TABLE " + table + " (" + string.Join(", ", declare.Body.Definition.ColumnDefinitions
                        .Select(c => c.ColumnIdentifier.Value + " " + c.DataType.Name.BaseIdentifier.Value)) + ")");
                    tableVariables[declare.Body.VariableName.Value] = table;
                    break;
                case SetVariableStatement set:
                    Assign(set.Variable.Name, Evaluate(set.Expression));
                    break;
                case SelectStatement select when select.QueryExpression is QuerySpecification query && query.SelectElements.All(e => e is SelectSetVariable):
                    // SELECT @a = e1, @b = e2 ...: the last row wins; no row leaves the variables as they were.
                    var targets = query.SelectElements.Cast<SelectSetVariable>().ToList();
                    var replaced = targets.ToDictionary(e => e.FirstTokenIndex, e => (e.LastTokenIndex, Translate(e.Expression)));
                    var last = Query(Translate(select, replaced)).Rows.LastOrDefault();
                    for (int i = 0; last != null && i < targets.Count; i++) Assign(targets[i].Variable.Name, last[i]);
                    break;
                case SelectStatement select:
                    results.Add(Query(Translate(select)));
                    break;
                case IfStatement ifStatement:
                    if (IsTrue(ifStatement.Predicate)) Execute(ifStatement.ThenStatement);
                    else if (ifStatement.ElseStatement != null) Execute(ifStatement.ElseStatement);
                    break;
                case WhileStatement loop:
                    while (!returned && IsTrue(loop.Predicate)) Execute(loop.Statement);
                    break;
                case BeginEndBlockStatement block:
                    Execute(block.StatementList.Statements);
                    break;
                // PRINT is dropped; SQL Server sends its text to the client as an informational
                // message.
                case PrintStatement:
                    break;
                case BeginTransactionStatement:
                    // SQLite locks the whole file: the transaction takes the write lock at once, so what it reads WITH (UPDLOCK) stays its own.
                    NonQuery("BEGIN IMMEDIATE");
                    break;
                case InsertStatement insert when insert.InsertSpecification.InsertSource is ExecuteInsertSource source:
                    // INSERT ... EXECUTE: the rows of the executed batch, by position.
                    string target = Translate(insert.InsertSpecification.Target);
                    foreach (object[] row in Execute(source.Execute).SelectMany(r => r.Rows))
                    {
                        var values = row.Select((value, i) => new KeyValuePair<string, object>("@v" + i, value)).ToList();
                        NonQuery("INSERT INTO " + target + " VALUES (" + string.Join(", ", values.Select(v => v.Key)) + ")", values);
                    }
                    break;
                case ExecuteStatement execute:
                    results.AddRange(Execute(execute.ExecuteSpecification));
                    break;
                case CreateProcedureStatement procedure:
                    SaveModule(procedure.ProcedureReference.Name, procedure);
                    break;
                case CreateFunctionStatement function:
                    SaveModule(function.Name, function);
                    AddFunction(connection, function);
                    break;
                case ReturnStatement ret:
                    returnValue = ret.Expression == null ? DBNull.Value : Evaluate(ret.Expression);
                    returned = true;
                    break;
                default:
                    NonQuery(Translate(statement));
                    break;
            }
        }

        /// <summary>EXEC (@sql) runs the text as a batch of its own; EXEC name args runs a stored procedure.</summary>
        private List<ResultSet> Execute(ExecuteSpecification specification)
        {
            switch (specification.ExecutableEntity)
            {
                case ExecutableStringList list:
                    string text = string.Concat(list.Strings.Select(s => System.Convert.ToString(Evaluate(s), CultureInfo.InvariantCulture)));
                    return new BatchRunner(connection).Run(text, new Dictionary<string, object>());
                case ExecutableProcedureReference reference:
                    string name = reference.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value;
                    var definition = Query("SELECT definition FROM " + ModulesTable + " WHERE name = @name", new[] { new KeyValuePair<string, object>("@name", name) }).Rows.FirstOrDefault()
                        ?? throw new InvalidOperationException($"Could not find stored procedure '{name}'.");
                    var procedure = (CreateProcedureStatement)Parse((string)definition[0]).Batches[0].Statements[0];
                    var runner = new BatchRunner(connection);
                    // Arguments bind by position only. A named argument @p = v goes to whichever
                    // parameter sits at its place, and OUTPUT parameters are never written back,
                    // both unlike SQL Server.
                    runner.DeclareParameters(procedure.Parameters, reference.Parameters.Select(p => Evaluate(p.ParameterValue)).ToArray());
                    runner.Run(procedure.StatementList.Statements);
                    return runner.results;
                default:
                    throw new NotSupportedException(specification.ExecutableEntity.GetType().Name);
            }
        }

        private void DeclareParameters(IList<ProcedureParameter> parameters, object[] args)
        {
            for (int i = 0; i < parameters.Count; i++)
            {
                // A missing argument becomes NULL even when the parameter declares a default. SQL
                // Server would use the default, or raise an error if there is none.
                variables[parameters[i].VariableName.Value] = (parameters[i].DataType, Convert(parameters[i].DataType, i < args.Length ? args[i] ?? DBNull.Value : DBNull.Value));
            }
        }

        private void SaveModule(SchemaObjectName name, TSqlFragment module)
        {
            string definition = string.Concat(Enumerable.Range(module.FirstTokenIndex, module.LastTokenIndex - module.FirstTokenIndex + 1).Select(i => module.ScriptTokenStream[i].Text));
            NonQuery("INSERT OR REPLACE INTO " + ModulesTable + " (name, definition) VALUES (@name, @definition)",
                new[] { new KeyValuePair<string, object>("@name", name.BaseIdentifier.Value), new KeyValuePair<string, object>("@definition", definition) });
        }

        private void Assign(string name, object value)
        {
            if (!variables.TryGetValue(name, out var variable)) throw new InvalidOperationException($"Must declare the scalar variable \"{name}\".");
            variables[name] = (variable.Type, Convert(variable.Type, value));
        }

        /// <summary>An assignment converts to the declared type: character types hold text, integer types whole numbers.</summary>
        private static object Convert(DataTypeReference type, object value)
        {
            if (value == null || value is DBNull || !(type is SqlDataTypeReference sqlType)) return value ?? DBNull.Value;
            switch (sqlType.SqlDataTypeOption)
            {
                case SqlDataTypeOption.Char:
                case SqlDataTypeOption.VarChar:
                case SqlDataTypeOption.NChar:
                case SqlDataTypeOption.NVarChar:
                case SqlDataTypeOption.Text:
                case SqlDataTypeOption.NText:
                    // The text keeps its full length here, while SQL Server cuts an assigned value
                    // to the declared length, so "abcdef" assigned to VARCHAR(3) stays "abcdef".
                    return System.Convert.ToString(value, CultureInfo.InvariantCulture);
                case SqlDataTypeOption.Int:
                case SqlDataTypeOption.BigInt:
                case SqlDataTypeOption.SmallInt:
                case SqlDataTypeOption.TinyInt:
                    // Convert.ToInt64 rounds to the nearest even number, so 2.7 gives 3 where SQL
                    // Server truncates to 2. No range check is made, so 300 fits a TINYINT here,
                    // though SQL Server raises an overflow.
                    return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
                default:
                    return value;
            }
        }

        private object Evaluate(ScalarExpression expression)
        {
            return Query("SELECT " + Translate(expression)).Rows[0][0];
        }

        private bool IsTrue(BooleanExpression predicate)
        {
            return (long)Query("SELECT CASE WHEN " + Translate(predicate) + " THEN 1 ELSE 0 END").Rows[0][0] == 1;
        }

        private SqliteCommand Command(string sql, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            var command = new SqliteCommand(sql, connection);
            foreach (var parameter in parameters ?? variables.Select(v => new KeyValuePair<string, object>(v.Key, v.Value.Value)))
            {
                command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
            }
            return command;
        }

        private ResultSet Query(string sql, IEnumerable<KeyValuePair<string, object>> parameters = null)
        {
            var result = new ResultSet();
            using (SqliteCommand command = Command(sql, parameters))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++) result.Columns.Add(reader.GetName(i));
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    result.Rows.Add(row);
                }
            }
            return result;
        }

        private void NonQuery(string sql, IEnumerable<KeyValuePair<string, object>> parameters = null)
        {
            using (SqliteCommand command = Command(sql, parameters)) command.ExecuteNonQuery();
        }

        /// <summary>The fragment in SQLite's dialect, token by token; a replaced range of tokens gives its text instead,
        /// and a binary + becomes a call of tsql_add on its operands.</summary>
        private string Translate(TSqlFragment fragment, Dictionary<int, (int Last, string Text)> replaced = null)
        {
            IList<TSqlParserToken> tokens = fragment.ScriptTokenStream;
            var additions = new Additions();
            fragment.Accept(additions);
            var sql = new StringBuilder();
            for (int i = fragment.FirstTokenIndex; i <= fragment.LastTokenIndex; i++)
            {
                TSqlParserToken token = tokens[i];
                int next = Significant(tokens, i, 1);
                if (replaced != null && replaced.TryGetValue(i, out var replacement))
                {
                    sql.Append(replacement.Text);
                    i = replacement.Last;
                }
                else if (additions.Outermost.TryGetValue(i, out BinaryExpression addition))
                {
                    sql.Append("tsql_add(" + Translate(addition.FirstExpression) + ", " + Translate(addition.SecondExpression) + ")");
                    i = addition.LastTokenIndex;
                }
                else if (token.TokenType == TSqlTokenType.With && IsLockHint(tokens, next, out int end))
                {
                    i = end;
                }
                else if (Is(token, "dbo") && Is(tokens, next, TSqlTokenType.Dot))
                {
                    i = next;
                }
                else if (Is(token, "INFORMATION_SCHEMA") && Is(tokens, next, TSqlTokenType.Dot) && Is(tokens[Significant(tokens, next, 1)], "COLUMNS"))
                {
                    sql.Append(ColumnsView);
                    i = Significant(tokens, next, 1);
                }
                else if (token.TokenType == TSqlTokenType.Variable && tableVariables.TryGetValue(token.Text, out string table))
                {
                    sql.Append(table);
                }
                else if ((token.TokenType == TSqlTokenType.Left || token.TokenType == TSqlTokenType.Right) && Is(tokens, next, TSqlTokenType.LeftParenthesis))
                {
                    sql.Append("tsql_" + token.Text.ToLowerInvariant());
                }
                else if (Is(token, "ISNULL"))
                {
                    sql.Append("IFNULL");
                }
                else
                {
                    sql.Append(token.Text);
                }
            }
            return sql.ToString();
        }

        /// <summary>WITH (NOLOCK) or WITH (UPDLOCK): SQLite locks the whole file, so the hint has nothing to add.</summary>
        private static bool IsLockHint(IList<TSqlParserToken> tokens, int open, out int end)
        {
            int hint = Significant(tokens, open, 1);
            end = Significant(tokens, hint, 1);
            return Is(tokens, open, TSqlTokenType.LeftParenthesis) && hint >= 0 && (Is(tokens[hint], "NOLOCK") || Is(tokens[hint], "UPDLOCK")) && Is(tokens, end, TSqlTokenType.RightParenthesis);
        }

        private static int Significant(IList<TSqlParserToken> tokens, int from, int step)
        {
            if (from < 0) return -1;
            for (int i = from + step; i >= 0 && i < tokens.Count; i += step)
            {
                switch (tokens[i].TokenType)
                {
                    case TSqlTokenType.WhiteSpace:
                    case TSqlTokenType.SingleLineComment:
                    case TSqlTokenType.MultilineComment:
                        continue;
                    default:
                        return i;
                }
            }
            return -1;
        }

        private static bool Is(TSqlParserToken token, string text) => string.Equals(token.Text, text, StringComparison.OrdinalIgnoreCase);

        private static bool Is(IList<TSqlParserToken> tokens, int index, TSqlTokenType type) => index >= 0 && tokens[index].TokenType == type;

        /// <summary>The binary + expressions of a fragment, the outermost one by its first token.</summary>
        private class Additions : TSqlFragmentVisitor
        {
            public readonly Dictionary<int, BinaryExpression> Outermost = new Dictionary<int, BinaryExpression>();

            public override void Visit(BinaryExpression node)
            {
                if (node.BinaryExpressionType == BinaryExpressionType.Add && !(Outermost.TryGetValue(node.FirstTokenIndex, out BinaryExpression outer) && outer.LastTokenIndex >= node.LastTokenIndex))
                {
                    Outermost[node.FirstTokenIndex] = node;
                }
            }
        }
    }
}
