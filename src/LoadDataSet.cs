/*
 * Loads named data sets for callers that pass one params string and get rows back as lists of
 * column-name-to-value dictionaries. Most loaders read the data access configuration section and
 * open a DbAccess or an IDatabase from DatabaseFactory. They then compose a SQL text, often a
 * derived table wrapped as SELECT * FROM (...) AS alias, and append the predicate that
 * ConstructSQLQueryWhereClause builds from where clauses parsed out of the params, passing that
 * method's parameters to the execute call. Some loaders first strip named entries of the form
 * Name[op]Value from the params, some pick values by FieldName from the parsed clauses, some read
 * positional comma-separated values, and DataSetStructureWF and PDSDOCFIELD turn Field op value
 * conditions into named parameters through ConditionWithParameter. Caller values placed straight
 * into SQL literals pass through EscapeSqlLiteral first, and access goes through a lazily created
 * singleton that holds no other state.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SoldeVex.PriveBex.Core.Util;
using SoldeVex.PriveBex.Data.Access;
using SoldeVex.PriveBex.Data.Element;
using SoldeVex.PriveBex.Data.Core;

namespace SoldeVex.PriveBex.Extensions.Data.Element.Rec
{
    /// <summary>
    /// Gathers the loaders behind one shared instance; each public method takes the caller's params
    /// string, creates its own database objects on each call and returns rows as dictionaries keyed
    /// by column name, so calls share nothing but the configuration they read.
    /// </summary>
    public class LoadDataSet
    {
        #region ***** Singleton Pattern *****
        /// <summary>
        /// Holds the one instance handed out by Instance; it stays null until the getter is first
        /// read.
        /// </summary>
        private static LoadDataSet instance = null;
        /// <summary >instance single</summary>
        public static LoadDataSet Instance
        {
            get 
            {
                // Created on first read and reused after that, so every caller gets the same
                // object; the class has no per-instance fields, so the instance carries no data
                // from one call to the next.
                if (instance == null) instance = new LoadDataSet();
                return instance;
            }
        }
        #endregion ***** Singleton Pattern *****

        /// <summary>
        /// Makes a value fit inside a single-quoted SQL literal by doubling each quote, so O'Brien
        /// becomes O''Brien and the server reads it back as O'Brien. Non-string values go through
        /// ToString first. A null input returns null, which string.Format and string concatenation
        /// render as empty text, so the literal becomes ''.
        /// </summary>
        private static string EscapeSqlLiteral(object value)
        {
            if (value == null) return null;
            return value.ToString().Replace("'", "''");
        }

        /// <summary>A condition "Field op value" of a params string, its value a parameter: the field a name, the value a quoted text or a number.</summary>
        private static string ConditionWithParameter(string condition, List<DbParameter> param)
        {
            // The pattern is anchored at both ends, with whitespace allowed around each piece.
            // Group 1 is a word, optionally qualified once with a dot. Group 2 is one of the
            // listed operators, ordered so that <= and >= are tried before < and >. Group 3 is the
            // text inside quotes, with an optional N prefix and doubled quotes allowed. Group 4 is
            // an optional minus sign, digits and an optional decimal part. IgnoreCase lets like
            // match LIKE. For ref.LangId = N'X' the groups are ref.LangId, = and X.
            Match match = Regex.Match(condition, @"^\s*(\w+(?:\.\w+)?)\s*(=|<>|!=|<=|>=|<|>|LIKE)\s*(?:N?'((?:[^']|'')*)'|(-?\d+(?:\.\d+)?))\s*$", RegexOptions.IgnoreCase);
            // Anything outside that shape, such as an IN list, a function call, a column compared
            // with another column or an unquoted word, throws ArgumentException carrying the
            // offending condition, so no unparsed text reaches the query.
            if (!match.Success) throw new ArgumentException("A condition is Field op value: " + condition);
            // The name comes from the list's current size, so conditions parsed into the same list
            // get @cond0, @cond1 and so on in call order; sharing one list across all conditions
            // of a query is what keeps the names unique.
            string name = "@cond" + param.Count;
            // Group 3 succeeds only for a quoted value, whose doubled quotes are folded back to
            // single ones because the parameter carries the raw text, so 'O''Brien' yields
            // O'Brien. Otherwise the digits of group 4 are stored as a string, so -12.5 stays the
            // text -12.5.
            param.Add(new DbParameter { Name = name, Value = match.Groups[3].Success ? match.Groups[3].Value.Replace("''", "'") : match.Groups[4].Value });
            // Rebuilds the condition from the captured field and operator only, separated by
            // single spaces; Sequence >= 3 becomes Sequence >= @cond1 when one parameter is
            // already in the list.
            return match.Groups[1].Value + " " + match.Groups[2].Value + " " + name;
        }

        /// <summary>
        /// Returns field definition rows from a comma-separated list of Field op value conditions.
        /// The first condition goes into the ON clause of the LEFT JOIN on reference texts, so it
        /// narrows which text row joins without dropping any field; every later condition is ANDed
        /// into the outer WHERE on the derived table. At least two conditions are needed, because
        /// with only one the later Substring(5) runs on an empty string and throws
        /// ArgumentOutOfRangeException. A value cannot contain a comma, because the split happens
        /// before parsing.
        /// </summary>
        public List<Dictionary<string, object>> DataSetStructureWF(string _params)
        {
            List<Dictionary<string , object>> _res = new List<Dictionary<string , object>>();
            // GetSection with as yields null when the section is absent or of another type, and
            // the DbAccess constructor call then throws NullReferenceException, so the section is
            // required here and in every loader that reads it.
            DataConfigSection dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            // A new DbAccess is built on each call from the section's database type, server,
            // database, user and password.
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);


            // The database type's name decides the lock hint: only the SQLServer value gets WITH
            // (NOLOCK) after each table, and other engines get the plain table names.
            string schema = dataConfig.DatabaseType.ToString();
            string withNoLock = "";
            if (schema == "SQLServer")
            {
                withNoLock = " WITH (NOLOCK) ";
            }


            string _query = string.Empty;
            string _qDescription = string.Empty;
            string _textCondition = string.Empty;
            string _resultConditions = string.Empty;
            // Splits on every comma with no trimming; the regex in ConditionWithParameter absorbs
            // the spaces around each piece, so A = 1, B = 2 still parses.
            string[] words = _params.Split(',');
            var c = words.Count();
            var _conditions = new List<DbParameter>();
            // Parsed before the loop so it owns @cond0; the parameter array later keeps the same
            // order as the names.
            _textCondition = ConditionWithParameter(words[0], _conditions);

            // Index 0 is skipped because it was parsed above; each later condition gets a prefix
            // of space, AND, space, so the string starts with that five-character prefix whenever
            // it is not empty.
            for (int i = 0; i < c; i++)
            {
                if (i == 0)
                {
                    continue;
                }
                else
                    _resultConditions += " AND " + ConditionWithParameter(words[i], _conditions);
            }

            // Drops the leading five-character prefix. For A = 1,B = 'x',C = 2 the text condition
            // is A = @cond0, and this line turns the AND-prefixed chain into B = @cond1 AND C =
            // @cond2.
            _resultConditions = _resultConditions.Substring(5);


            // Parameters in creation order, matching @cond0, @cond1 and so on in the query text.
            DbParameter[] param = _conditions.ToArray();
            // Empty array for the by-reference return-value argument of ExecuteToDictionary.
            DbParameter[] retVal = new DbParameter[] { };

            // The inner query joins business data, table body and data table field rows. The LEFT
            // JOIN keeps fields without a matching reference text, and ISNULL falls back to
            // FieldName for both titles. The later conditions sit in the outer WHERE on the
            // derived table tbl, so they must name its output columns such as TaskID or TableName;
            // a qualified name like bd.TaskID works only in the first condition, which sits inside
            // the join. Rows are ordered by Sequence, then FieldName.
            _query = " SELECT * FROM ( SELECT  bd.BizProcessID ,  tb.BizFlowID ,  bd.TaskID ,  st.TableName ,  tb.Type ,  st.FieldName ,  ISNULL(ref.HeaderTitle, st.FieldName) AS HeaderTitle ,  ISNULL(ref.ScreenCaption, st.FieldName) AS ScreenCaption ,  st.DataRef ,  st.DataType ,  st.Length ,  st.Prec ,  st.Scale ,  st.Sequence ,  st.ColumnNo ,  st.TableRef ,  st.FixedValue ,  st.SearchType ,  st.FormatRef ,  st.DefaultValue ,  st.SelectFunction,  st.ParamCombo ,  st.TriggerCombo ,  st.LookupFunction,  st.SearchFunction,  bd.IsReadOnly ,  bd.IsRequired ,  bd.IsVisible  FROM    PCMWFDEFBIZDATA bd " + withNoLock + " INNER JOIN PCMWFDEFTABLEBODY tb " + withNoLock + " ON bd.BizProcessID = tb.BizProcessID  AND bd.TableReference = tb.TableName  INNER JOIN SDATATABLEFIELD st " + withNoLock + " ON st.TableName = bd.TableReference  AND st.FieldName = bd.FieldID  LEFT JOIN SDATAFIELDREFTXT ref " + withNoLock + " ON st.DataRef = ref.FieldName  AND " + _textCondition + " ) AS tbl  WHERE " + _resultConditions + " ORDER BY Sequence , FieldName ";
            // Runs the query with the @condN parameters; _qDescription and retVal are passed by
            // reference as the call's signature asks.
            _res = dbAccess.ExecuteToDictionary(param, ref retVal, _query, ref _qDescription);

            return _res;
        }


        /// <summary>
        /// Returns the possible delegates of one employee. The EmployeeID entry, written
        /// EmployeeID[op]Value, is pulled out of the params to seed a T-SQL variable, and the
        /// params that remain are parsed into where clauses applied to the delegate list. The batch
        /// picks candidates from the employee's recap row and inserts a row of nulls in the
        /// branches where no delegate applies.
        /// </summary>
        public List<Dictionary<string, object>> PDSLVDELEGATE(string _params)
        {
            var _res = new List<Dictionary<string, object>>();

            // Used to build the predicate text and its parameters; the batch itself runs through
            // dbAccess.
            IDatabase _dbIris = DatabaseFactory.Create();
            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);
            List<WhereClause> _whereClauses = new List<WhereClause>();
            StringBuilder _qSP = new StringBuilder();

            string _query = string.Empty;


            // Starts as the full params and loses each extracted entry, so only the remaining
            // entries become where clauses.
            _query = _params;

            string _empID = "";
            // RemoveEmptyEntries skips empty pieces, so doubled or trailing commas produce no
            // entries.
            string[] words = _params.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < words.Length; i++)
            {

                // A plain substring test: any entry whose text contains EmployeeID anywhere, in
                // its field part or its value, is treated as the employee entry, and a later match
                // overwrites an earlier one.
                if (words[i].Contains("EmployeeID"))
                {
                    string _value = words[i];
                    // Removes every occurrence of this entry's text from the remaining params but
                    // leaves its comma, so EmployeeID[=]123,Unit[=]A becomes ,Unit[=]A before it
                    // is parsed into where clauses.
                    _query = _query.Replace(_value, "");

                    // The operator is the text between the first [ and the first ]. For
                    // EmployeeID[=]00012345, m is 11 and n is 12, giving =. An entry without
                    // brackets gives m 0 and n -1, and Substring then throws
                    // ArgumentOutOfRangeException, so a matched entry must carry the bracketed
                    // operator.
                    int m = _value.IndexOf("[") + 1;
                    int n = _value.IndexOf("]");
                    string _operator = _value.Substring(m, n - m);
                    // Splitting on the bracketed operator, here [=], yields the field and the
                    // value. RemoveEmptyEntries drops an empty value and leaves one part, so
                    // _empID stays empty when no value follows the operator.
                    string[] _parts = _value.Split(new string[] { "[" + _operator + "]" },
                    StringSplitOptions.RemoveEmptyEntries);
                    if (_parts.Length == 2)
                    {
                        _empID = _parts[1];
                    }
                }
            }




            _whereClauses = new List<WhereClause>();
            // Replaces the empty list just created with the clauses parsed from the remaining
            // params.
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_query);



            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };

            // Builds the predicate text and its parameters from the remaining clauses; sqlParam is
            // what the batch later runs with, so the parameters match the text appended below.
            string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out sqlParam);


            // The employee ID is inlined as an escaped literal into a VARCHAR(8) variable; SQL
            // Server silently truncates a longer value on assignment, so only its first eight
            // characters are matched.
            _qSP.AppendFormat(" DECLARE @emp_id AS VARCHAR(8)= '{0}' ", EscapeSqlLiteral(_empID));

            _qSP.Append(" DECLARE @head AS VARCHAR(1) ");
            _qSP.Append(" DECLARE @unit AS VARCHAR(8) ");
            _qSP.Append(" DECLARE @unit_lvl AS VARCHAR(5) ");
            _qSP.Append(" DECLARE @ds1 AS VARCHAR(8) ");

            // Table variable that collects the candidate delegates before the final select.
            _qSP.Append(" DECLARE @tbl_emp TABLE ");
            _qSP.Append("    ( delegate_id VARCHAR(8) , delegate_name VARCHAR(250) ) ");
            _qSP.Append(" DECLARE @subordinate AS INT ");


            // Counts the recap rows whose EmployeeID is the employee itself; zero means the
            // employee is absent, and the outermost ELSE below then inserts a single row of nulls.
            _qSP.Append(" SELECT  @subordinate = COUNT(rc.EmployeeID) ");
            _qSP.Append(" FROM    PCMEPOMRECAP AS rc ");
            _qSP.Append(" WHERE   rc.EmployeeID = @emp_id ");

            // Loads the head flag, unit, level and first direct supervisor from the recap row.
            // With no match the variables stay NULL, and with several matches SQL Server leaves
            // each variable with a value from one of them.
            _qSP.Append(" SELECT  @head = isHead , @unit = Unit, @unit_lvl = UnitLevel, @ds1 = DirectSupervisor1 ");
            _qSP.Append(" FROM    PCMEPOMRECAP WHERE EmployeeID = @emp_id ");

            // Branches: a present employee with head '1' and a level above '02' gets peers plus
            // the supervisor; a head at level '00' gets a null row; a head at another level up to
            // '02' gets only the supervisor; a non-head gets a null row; an absent employee gets a
            // null row.
            _qSP.Append(" IF ( @subordinate > 0 ) ");
            _qSP.Append(" BEGIN IF ( @head = '1' ) ");
            // Levels compare as text, character by character, so '03' > '02' holds and '01' > '02'
            // does not. If @unit_lvl is NULL, neither this test nor the ELSE IF below is true,
            // nothing is inserted and the final select returns no rows.
            _qSP.Append("     BEGIN IF ( @unit_lvl > '02' ) ");
            _qSP.Append("            BEGIN ");
            _qSP.Append("            INSERT  INTO @tbl_emp ");
            _qSP.Append("                 SELECT  EmployeeID , FullName ");
            // Peers are the other head rows under the same first direct supervisor at the same
            // level, excluding the employee; UNION ALL adds the supervisor's own row.
            _qSP.Append("                 FROM    PCMEPOMRECAP WHERE DirectSupervisor1= @ds1 AND UnitLevel = @unit_lvl AND isHead = '1' AND EmployeeID <> @emp_id ");
            _qSP.Append("                 UNION ALL ");
            _qSP.Append("                 SELECT  EmployeeID , FullName ");
            _qSP.Append("                 FROM    PCMEPOMRECAP WHERE EmployeeID = @ds1 ");
            _qSP.Append("            END ");
            _qSP.Append("     ELSE IF ( @unit_lvl <= '02' ) ");
            _qSP.Append("     BEGIN IF ( @unit_lvl = '00' ) ");
            _qSP.Append("           BEGIN ");
            _qSP.Append("           INSERT  INTO @tbl_emp ");
            // A row of nulls, so the final select yields one row with null DelegateID and
            // DelegateName instead of none.
            _qSP.Append("                 SELECT  NULL AS emp_id , NULL AS fullname ");
            _qSP.Append("           END ");
            _qSP.Append(" ELSE ");
            _qSP.Append(" BEGIN ");
            _qSP.Append("   INSERT  INTO @tbl_emp ");
            _qSP.Append("        SELECT  EmployeeID , FullName ");
            _qSP.Append("        FROM    PCMEPOMRECAP WHERE   EmployeeID = @ds1 ");
            _qSP.Append(" END ");
            _qSP.Append(" END ");
            _qSP.Append(" END ");
            // Else of the head test: an employee whose head flag is not '1' gets the null row.
            _qSP.Append(" ELSE ");
            _qSP.Append(" BEGIN ");
            _qSP.Append(" INSERT  INTO @tbl_emp ");
            _qSP.Append("   SELECT  NULL AS emp_id , NULL AS fullname ");
            _qSP.Append(" END ");
            _qSP.Append(" END ");
            // Else of the count test: an employee with no recap rows gets the null row.
            _qSP.Append(" ELSE  ");
            _qSP.Append(" BEGIN ");
            _qSP.Append("   INSERT  INTO @tbl_emp ");
            _qSP.Append("         SELECT  NULL AS emp_id , NULL AS fullname ");
            _qSP.Append(" END ");

            // DISTINCT drops repeats, for example when the same person comes from both halves of
            // the UNION ALL; the columns are renamed, so where clauses must use DelegateID or
            // DelegateName.
            _qSP.Append("  SELECT * FROM ( SELECT  DISTINCT delegate_id DelegateID , ");
            _qSP.Append("               delegate_name DelegateName ");
            _qSP.Append("        FROM    @tbl_emp  ) as tb ");

            // The predicate is appended only when clauses remain, directly after the derived table
            // alias tb.
            if (_whereClauses.Count > 0)
            {
                _qSP.Append(strPredicate1);
            }

            string _qDescription = string.Empty;

            // The variable-assigning SELECTs return no result set, so the batch's only result set
            // is the final select over the table variable.
            _res = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);
            return _res;

        }

        /// <summary>
        /// Returns every field definition of the table whose name is the whole params string,
        /// escaped into the literal and ordered by SeqNum ascending; no where clauses are parsed
        /// here.
        /// </summary>
        public List<Dictionary<string, object>> PDSDATATABLEFIELD(string _params)
        {
            var _res = new List<Dictionary<string, object>>();

            IDatabase _dbIris = DatabaseFactory.Create();
            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);

            StringBuilder _qSP = new StringBuilder();

            _qSP.Append(" SELECT * FROM SDATATABLEFIELD ");
            _qSP.AppendFormat(" WHERE TableName = '{0}' ", EscapeSqlLiteral(_params));
            _qSP.Append(" ORDER BY SeqNum ASC ");

            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };

            string _qDescription = string.Empty;

            _res = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);
            return _res;

        }

        /// <summary>
        /// Returns wage types for one employee at one date, each with its amount and currency. The
        /// Token, Date and EmployeeID entries are pulled from the params, and the rest become where
        /// clauses on the final result. Without a token it returns an empty list, and it also
        /// returns empty when the employee has no payroll row at that date, because the wage type
        /// query needs the payroll type, area, class and grade found first.
        /// </summary>
        public IEnumerable<Dictionary<string, object>> PDSRC0007(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            var _res = new List<Dictionary<string, object>>();
            string _token = string.Empty;

            string _qDescription = string.Empty;
            StringBuilder _qSP = new StringBuilder();

            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            string schema = dataConfig.DatabaseType.ToString();
            string withNoLock = " WITH (nolock) ";
            string _EmpPeriodDate = "";
            string _EmpID = "";

            if (schema != "SQLServer")
            {
                withNoLock = "";
            }


            string _query = string.Empty;
            // Remaining params after the Token, Date and EmployeeID entries are removed below.
            _query = _params;
            string[] words = _params.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < words.Length; i++)
            {

                // The three key tests are separate ifs on substrings, so an entry whose text holds
                // more than one key, such as a value containing Date, feeds each matching
                // variable.
                if (words[i].Contains("Token"))
                {
                    string _value = words[i];
                    _query = _query.Replace(_value, "");

                    int m = _value.IndexOf("[") + 1;
                    int n = _value.IndexOf("]");
                    string _operator = _value.Substring(m, n - m);
                    string[] _parts = _value.Split(new string[] { "[" + _operator + "]" },
                    StringSplitOptions.RemoveEmptyEntries);
                    if (_parts.Length == 2)
                    {
                        _token = _parts[1];
                    }
                }

                // Any entry containing Date sets the period date; it is compared below against
                // StartDate and EndDate, so it must use the same form as those columns.
                if (words[i].Contains("Date"))
                {
                    string _value = words[i];
                    _query = _query.Replace(_value, "");

                    int m = _value.IndexOf("[") + 1;
                    int n = _value.IndexOf("]");
                    string _operator = _value.Substring(m, n - m);
                    string[] _parts = _value.Split(new string[] { "[" + _operator + "]" },
                    StringSplitOptions.RemoveEmptyEntries);
                    if (_parts.Length == 2)
                    {
                        _EmpPeriodDate = _parts[1];
                    }
                }

                if (words[i].Contains("EmployeeID"))
                {
                    string _value = words[i];
                    _query = _query.Replace(_value, "");

                    int m = _value.IndexOf("[") + 1;
                    int n = _value.IndexOf("]");
                    string _operator = _value.Substring(m, n - m);
                    string[] _parts = _value.Split(new string[] { "[" + _operator + "]" },
                    StringSplitOptions.RemoveEmptyEntries);
                    if (_parts.Length == 2)
                    {
                        _EmpID = _parts[1];
                    }
                }
            }

            // Only presence is checked: a blank token ends the call with an empty list before any
            // query runs.
            if (string.IsNullOrWhiteSpace(_token))
                return _res;

            var _whereClauses = new List<WhereClause>();
            // Clauses parsed from the params that are left after extraction; they filter the final
            // wage type rows.
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_query);

            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);


            DbParameter[] param = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };

            // Finds the payroll attributes valid on the period date, with StartDate <= date <=
            // EndDate inclusive; both values go in as escaped literals.
            string _queryPayroll = string.Format(" SELECT PayrollType, PayrollArea, PayrollClass, PayrollGrade " +
                " FROM PHRRC0003 WITH (NOLOCK) " +
                " WHERE EmployeeID = '{0}' " +
                "   AND StartDate <= '{1}' " +
                "   AND EndDate >= '{1}' ", EscapeSqlLiteral(_EmpID), EscapeSqlLiteral(_EmpPeriodDate));



            // If several rows match, only the first one is used.
            var _resultPayroll = _dbIris.GetDataDictionaryByQuery(_queryPayroll, out _qDescription);
            var _firstPayroll = _resultPayroll.FirstOrDefault();

            string _payrollType = "";
            string _payrollArea = "";
            string _payrollClass = "";
            string _payrollGrade = "";

            // With no payroll row the wage query is skipped, and _res stays the empty list
            // returned at the end.
            if (_firstPayroll != null)
            {
                // Copies each attribute as text; these strings feed the wildcard matching in the
                // wage type query.
                _payrollType = _firstPayroll["PayrollType"].ToString();
                _payrollArea = _firstPayroll["PayrollArea"].ToString();
                _payrollClass = _firstPayroll["PayrollClass"].ToString();
                _payrollGrade = _firstPayroll["PayrollGrade"].ToString();

                // Amount and currency depend on Valuation. 'I1' reads the wage type's PHRPYCU0303
                // row valid at the date. 'I2' reads PHRPYCU0304 where each payroll attribute
                // equals the employee's value or '*'. 'I3' gives amount 0 and no currency, 'D'
                // gives a fixed currency literal, and any other valuation gives NULL. Each
                // subquery must return at most one row, or SQL Server raises an error for the
                // whole query. Only active definitions valid at the date and linked to PHRPA0004
                // are listed.
                string _queryWageType = string.Format(
                                    "SELECT  * " +
                                    "FROM    ( SELECT  cs.TableName , " +
                                                  "  c300.WageTypeDefinition as WageType , " +
                                                  "  c300.WTDefinitionDesc as WageTypeDesc , " +
                                                  "  c300.Valuation, " +
                                                  "  c300.Valuation as Flag, " +
                                                  "  c300.Overwrite, " +
                                                  "  c300.IsActive, " +
                                                  "  c300.WTAuthorizationGroup, " +
                                                  "  CASE WHEN ( c300.Valuation = 'I1' ) " +
                                                        "THEN ( SELECT  Amount FROM PHRPYCU0303 WITH ( NOLOCK ) WHERE WageType = c300.WageTypeDefinition AND StartDate <= '{0}' AND EndDate >= '{0}' ) " +
                                                        "WHEN ( c300.Valuation = 'I2' ) " +
                                                        "THEN ( SELECT  Amount FROM PHRPYCU0304 WITH ( NOLOCK ) WHERE WageType = c300.WageTypeDefinition AND StartDate <= '{0}' AND EndDate >= '{0}' " +
                                                              "AND (PayrollType = '{1}' OR PayrollType = '*') " +
                                                              "AND (PayrollArea = '{2}' OR PayrollArea = '*') " +
                                                              "AND (PayrollClass = '{3}' OR PayrollClass = '*') " +
                                                              "AND (PayrollGrade = '{4}' OR PayrollGrade = '*') ) " +
                                                        "WHEN ( c300.Valuation = 'I3' ) " +
                                                        "THEN 0 " +
                                                  "END AS Amount, " +
                                                  "CASE WHEN ( c300.Valuation = 'I1' ) " +
                                                        "THEN ( SELECT  Currency FROM PHRPYCU0303 WITH ( NOLOCK ) WHERE WageType = c300.WageTypeDefinition AND StartDate <= '{0}' AND EndDate >= '{0}' ) " +
                                                        "WHEN ( c300.Valuation = 'I2' ) " +
                                                        "THEN ( SELECT  Currency FROM PHRPYCU0304 WITH ( NOLOCK ) WHERE WageType = c300.WageTypeDefinition AND StartDate <= '{0}' AND EndDate >= '{0}' " +
                                                              "AND (PayrollType = '{1}' OR PayrollType = '*') " +
                                                              "AND (PayrollArea = '{2}' OR PayrollArea = '*') " +
                                                              "AND (PayrollClass = '{3}' OR PayrollClass = '*') " +
                                                              "AND (PayrollGrade = '{4}' OR PayrollGrade = '*') ) " +
                                                        "WHEN ( c300.Valuation = 'D' ) " +
                                                        "THEN ( SELECT 'IDR' ) " +
                                                   "END AS Currency " +
                                            "FROM    PCMEPMDCONSUB AS cs WITH ( NOLOCK ) " +
                                                    "INNER JOIN PHRPYCU0300 AS c300 WITH ( NOLOCK ) ON cs.MdSub = c300.WageTypeDefinition " +
                                                    "AND cs.TableName = 'PHRPA0004' " +
                                                    "AND c300.StartDate <= '{0}' AND c300.EndDate >= '{0}' " +
                                                    "AND c300.IsActive='1' ) AS tbl ", EscapeSqlLiteral(_EmpPeriodDate), EscapeSqlLiteral(_payrollType), EscapeSqlLiteral(_payrollArea), EscapeSqlLiteral(_payrollClass), EscapeSqlLiteral(_payrollGrade));


                // Built here so that param holds the clause parameters; the predicate follows the
                // derived table alias tbl, so clauses must name its columns such as WageType or
                // Amount.
                string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out param);
                _qSP.Append(_queryWageType);


                if (_whereClauses.Count > 0)
                {
                    _qSP.Append(strPredicate1);
                }

                // Runs the wage query with the clause parameters; _qDescription, last set by the
                // payroll lookup, is passed on by reference.
                _res = dbAccess.ExecuteToDictionary(param, ref retVal, _qSP.ToString(), ref _qDescription);
            }



            return _res;
        }



        /// <summary>
        /// Follows the same flow as PDSRC0007: token, date and employee extraction, a payroll
        /// attribute lookup, then wage types with amounts and currencies. Here the wage types are
        /// those linked to PHRPA0005, and the currency CASE has no 'D' branch.
        /// </summary>
        public IEnumerable<Dictionary<string, object>> PDSRC0014(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            var _res = new List<Dictionary<string, object>>();
            string _token = string.Empty;

            string _qDescription = string.Empty;
            StringBuilder _qSP = new StringBuilder();

            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            string schema = dataConfig.DatabaseType.ToString();
            string withNoLock = " WITH (nolock) ";
            string _EmpPeriodDate = "";
            string _EmpID = "";

            if (schema != "SQLServer")
            {
                withNoLock = "";
            }


            string _query = string.Empty;
            _query = _params;
            string[] words = _params.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < words.Length; i++)
            {

                if (words[i].Contains("Token"))
                {
                    string _value = words[i];
                    _query = _query.Replace(_value, "");

                    int m = _value.IndexOf("[") + 1;
                    int n = _value.IndexOf("]");
                    string _operator = _value.Substring(m, n - m);
                    string[] _parts = _value.Split(new string[] { "[" + _operator + "]" },
                    StringSplitOptions.RemoveEmptyEntries);
                    if (_parts.Length == 2)
                    {
                        _token = _parts[1];
                    }
                }

                if (words[i].Contains("Date"))
                {
                    string _value = words[i];
                    _query = _query.Replace(_value, "");

                    int m = _value.IndexOf("[") + 1;
                    int n = _value.IndexOf("]");
                    string _operator = _value.Substring(m, n - m);
                    string[] _parts = _value.Split(new string[] { "[" + _operator + "]" },
                    StringSplitOptions.RemoveEmptyEntries);
                    if (_parts.Length == 2)
                    {
                        _EmpPeriodDate = _parts[1];
                    }
                }

                if (words[i].Contains("EmployeeID"))
                {
                    string _value = words[i];
                    _query = _query.Replace(_value, "");

                    int m = _value.IndexOf("[") + 1;
                    int n = _value.IndexOf("]");
                    string _operator = _value.Substring(m, n - m);
                    string[] _parts = _value.Split(new string[] { "[" + _operator + "]" },
                    StringSplitOptions.RemoveEmptyEntries);
                    if (_parts.Length == 2)
                    {
                        _EmpID = _parts[1];
                    }
                }
            }

            // Returns the empty list when no non-blank token was found, before any database work.
            if (string.IsNullOrWhiteSpace(_token))
                return _res;

            var _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_query);

            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);


            DbParameter[] param = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };

            // Payroll attributes valid on the period date; the first row decides the wildcard
            // values below.
            string _queryPayroll = string.Format(" SELECT PayrollType, PayrollArea, PayrollClass, PayrollGrade " +
                " FROM PHRRC0003 WITH (NOLOCK) " +
                " WHERE EmployeeID = '{0}' " +
                "   AND StartDate <= '{1}' " +
                "   AND EndDate >= '{1}' ", EscapeSqlLiteral(_EmpID), EscapeSqlLiteral(_EmpPeriodDate));



            var _resultPayroll = _dbIris.GetDataDictionaryByQuery(_queryPayroll, out _qDescription);
            var _firstPayroll = _resultPayroll.FirstOrDefault();

            string _payrollType = "";
            string _payrollArea = "";
            string _payrollClass = "";
            string _payrollGrade = "";

            // Wage types are loaded only when the employee has a payroll row at the date;
            // otherwise the empty list is returned.
            if (_firstPayroll != null)
            {
                _payrollType = _firstPayroll["PayrollType"].ToString();
                _payrollArea = _firstPayroll["PayrollArea"].ToString();
                _payrollClass = _firstPayroll["PayrollClass"].ToString();
                _payrollGrade = _firstPayroll["PayrollGrade"].ToString();

                // Same shape as the PDSRC0007 query with PHRPA0005 as the linked table name; the
                // currency is NULL for every valuation other than 'I1' or 'I2'.
                string _queryWageType = string.Format(
                                    "SELECT  * " +
                                    "FROM    ( SELECT  cs.TableName , " +
                                                  "  c300.WageTypeDefinition as WageType , " +
                                                  "  c300.WTDefinitionDesc as WageTypeDesc , " +
                                                  "  c300.Valuation, " +
                                                  "  c300.Valuation as Flag, " +
                                                  "  c300.Overwrite, " +
                                                  "  c300.IsActive, " +
                                                  "  c300.WTAuthorizationGroup, " +
                                                  "  CASE WHEN ( c300.Valuation = 'I1' ) " +
                                                        "THEN ( SELECT  Amount FROM PHRPYCU0303 WITH ( NOLOCK ) WHERE WageType = c300.WageTypeDefinition AND StartDate <= '{0}' AND EndDate >= '{0}' ) " +
                                                        "WHEN ( c300.Valuation = 'I2' ) " +
                                                        "THEN ( SELECT  Amount FROM PHRPYCU0304 WITH ( NOLOCK ) WHERE WageType = c300.WageTypeDefinition AND StartDate <= '{0}' AND EndDate >= '{0}' " +
                                                              "AND (PayrollType = '{1}' OR PayrollType = '*') " +
                                                              "AND (PayrollArea = '{2}' OR PayrollArea = '*') " +
                                                              "AND (PayrollClass = '{3}' OR PayrollClass = '*') " +
                                                              "AND (PayrollGrade = '{4}' OR PayrollGrade = '*') ) " +
                                                        "WHEN ( c300.Valuation = 'I3' ) " +
                                                        "THEN 0 " +
                                                  "END AS Amount, " +
                                                  "CASE WHEN ( c300.Valuation = 'I1' ) " +
                                                        "THEN ( SELECT  Currency FROM PHRPYCU0303 WITH ( NOLOCK ) WHERE WageType = c300.WageTypeDefinition AND StartDate <= '{0}' AND EndDate >= '{0}' ) " +
                                                        "WHEN ( c300.Valuation = 'I2' ) " +
                                                        "THEN ( SELECT  Currency FROM PHRPYCU0304 WITH ( NOLOCK ) WHERE WageType = c300.WageTypeDefinition AND StartDate <= '{0}' AND EndDate >= '{0}' " +
                                                              "AND (PayrollType = '{1}' OR PayrollType = '*') " +
                                                              "AND (PayrollArea = '{2}' OR PayrollArea = '*') " +
                                                              "AND (PayrollClass = '{3}' OR PayrollClass = '*') " +
                                                              "AND (PayrollGrade = '{4}' OR PayrollGrade = '*') ) " +
                                                   "END AS Currency " +
                                            "FROM    dbo.PCMEPMDCONSUB AS cs WITH ( NOLOCK ) " +
                                                    "INNER JOIN PHRPYCU0300 AS c300 WITH ( NOLOCK ) ON cs.MdSub = c300.WageTypeDefinition " +
                                                    "AND cs.TableName = 'PHRPA0005' " +
                                                    "AND c300.StartDate <= '{0}' AND c300.EndDate >= '{0}' " +
                                                    "AND c300.IsActive='1' ) AS tbl ", EscapeSqlLiteral(_EmpPeriodDate), EscapeSqlLiteral(_payrollType), EscapeSqlLiteral(_payrollArea), EscapeSqlLiteral(_payrollClass), EscapeSqlLiteral(_payrollGrade));


                string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out param);
                _qSP.Append(_queryWageType);


                if (_whereClauses.Count > 0)
                {
                    _qSP.Append(strPredicate1);
                }

                _res = dbAccess.ExecuteToDictionary(param, ref retVal, _qSP.ToString(), ref _qDescription);
            }



            return _res;
        }

        public IEnumerable<Dictionary<string, object>> PDSHRPYTR0303(string _params)
        {
            List<Dictionary<string, object>> _res = new List<Dictionary<string, object>>();
            return _res;
        }






        /// <summary>
        /// Counts the pending inbox items of the user behind a token. An item counts when it is
        /// assigned to the user by user name or employee ID, to the user's current position, or to
        /// any approval group the employee belongs to. A missing token or an unmatched user returns
        /// an empty list; otherwise one row with CountInbox comes back.
        /// </summary>
        public IEnumerable<Dictionary<string, object>> PDSINBOXCOUNT(string _params)
        {
            List<Dictionary<string, object>> _res = new List<Dictionary<string, object>>();

            IDatabase _dbIris = DatabaseFactory.Create();
            string position = string.Empty;
            // Today's date in the form DateConverter produces, compared with the StartDate and
            // EndDate of the position row.
            string _dateTimeNow = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);

            string _token = string.Empty;
            string _query = string.Empty;

            _query = _params;

            string[] words = _params.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < words.Length; i++)
            {

                if (words[i].Contains("Token"))
                {
                    string _value = words[i];
                    _query = _query.Replace(_value, "");

                    int m = _value.IndexOf("[") + 1;
                    int n = _value.IndexOf("]");
                    string _operator = _value.Substring(m, n - m);
                    string[] _parts = _value.Split(new string[] { "[" + _operator + "]" },
                    StringSplitOptions.RemoveEmptyEntries);
                    if (_parts.Length == 2)
                    {
                        _token = _parts[1];
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(_token))
                return _res;

            // Looks the user up by token; a null result ends the call with an empty list, so an
            // unmatched token yields no row at all rather than a count of zero.
            UserData _user = UserData.GetByToken(_token);
            if (_user == null)
                return _res;
            var _whereClausesGroup = new List<WhereClause>();
            // Collects the RoleID of each approval group row for the employee; each one becomes
            // its own OR term below, and an employee with no group rows adds none.
            _whereClausesGroup.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = _user.EmployeeID });
            var resultGroup = _dbIris.GetData("PCMWFCUSTGRUPAPPR", _whereClausesGroup);
            var _group = new List<string>();
            foreach (var _groupRow in resultGroup)
            {
                _group.Add(_groupRow["RoleID"].ToString());
            }

            var _where = new List<WhereClause>();
            _where.Add(new WhereClause() { FieldName = "EmployeeID", Operator = WhereClauseOperator.Equal, TargetValue = _user.EmployeeID });
            // Position valid today, with both date bounds inclusive; only the first matching row
            // is used.
            _where.Add(new WhereClause() { FieldName = "StartDate", Operator = WhereClauseOperator.LessThanOrEqual, TargetValue = _dateTimeNow });
            _where.Add(new WhereClause() { FieldName = "EndDate", Operator = WhereClauseOperator.GreaterThanOrEqual, TargetValue = _dateTimeNow });
            var resultEmpPosition = _dbIris.GetData("PHRPA0002", _where).FirstOrDefault();
            if (resultEmpPosition != null)
                position = !string.IsNullOrWhiteSpace(resultEmpPosition["Position"].ToString()) ? resultEmpPosition["Position"].ToString() : "";


            StringBuilder _qSP = new StringBuilder();
            _qSP.Append(" SELECT DISTINCT COUNT(*) CountInbox FROM dbo.PCMWFRUNPIC runpic ");
            // An item is pending when IsExecute is '0' or NULL.
            _qSP.Append(" WHERE  ( runpic.IsExecute = '0' OR runpic.IsExecute IS NULL ) ");
            // Opens the parenthesised OR group, so every alternative stays under the pending
            // filter; the user name and employee ID are escaped literals. With position P and
            // groups G1 and G2 the group reads user OR employee OR position P OR group G1 OR group
            // G2.
            _qSP.AppendFormat(" AND ( ( runpic.PICUser = '{0}' OR runpic.PICEmpID = '{1}' ) ", EscapeSqlLiteral(_user.UserName), EscapeSqlLiteral(_user.EmployeeID));
            if (!string.IsNullOrWhiteSpace(position))
                _qSP.AppendFormat(" OR (runpic.PICPosition != '' AND runpic.PICPosition = '{0}' ) ", EscapeSqlLiteral(position));
            foreach (var _item in _group)
                _qSP.AppendFormat(" OR (runpic.PICGroup != '' AND runpic.PICGroup = '{0}' ) ", EscapeSqlLiteral(_item));
            // Closes the OR group opened with the user terms.
            _qSP.Append(" ) ");

            DbParameter[] _param = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };
            string _qDescription = string.Empty;


            // Runs the text directly with no parameters, since every value was inlined.
            _res = _dbIris.GetDataDictionaryByQuery(_qSP.ToString(), out _qDescription).ToList();

            return _res;
        }







        /// <summary>
        /// Lists employees valid today with their current assignment and their PHROM0036 rows,
        /// filtered by where clauses parsed from the whole params string and ordered by EmployeeID.
        /// </summary>
        public List<Dictionary<string, object>> PDSEMPATTENDE(string _params)
        {
            List<Dictionary<string, object>> _res = new List<Dictionary<string, object>>();
            IDatabase _dbIris = DatabaseFactory.Create();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            string _qDescription = string.Empty;

            StringBuilder _qSP = new StringBuilder();

            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);
            string _now = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            string schema = dataConfig.DatabaseType.ToString();
            string withNoLock = string.Empty;
            if (schema == "SQLServer")
            {
                withNoLock = " WITH (NOLOCK)";
            }
            // Appended after the predicate so that ORDER BY ends the statement.
            string _orderBy = " order by tblResult.EmployeeID asc";
         

          

            // EmpIDExternalIDFullName joins three columns with +, so a NULL in any of them makes
            // the whole value NULL under SQL Server's default setting. The PHRPA0002 row and the
            // PHRPA0001 row must be valid today and a PHRPA0015 row must exist; PHROM0036 rows are
            // joined without a date test, so an employee appears once per such row.
            string _query = string.Format(" SELECT  *" +
                                       " FROM    ( SELECT    ( MD01.EmployeeID + MD01.ExternalID + MD01.FullName )" +
                                                            " AS EmpIDExternalIDFullName ," +
                                        " OM36.ObjectID ," +

        " OM36.ObjectClass ," +

        " OM36.BookingStatus ," +

        " MD01.EmployeeID ," +
        " MD01.ExternalID ," +
        " MD01.FullName ," +
        " MD02.CompanyID ," +
        " MD02.EmployeeArea ," +
        " MD02.EmployeeOffice ," +
        " MD02.PayrollGroup " +
        " FROM    PHRPA0001 AS MD01" + withNoLock +
        " INNER JOIN PHRPA0002 AS MD02" + withNoLock +
        " ON MD01.EmployeeID = MD02.EmployeeID" +
                                  " AND MD02.StartDate <= '{0}'" +
                                  " AND MD02.EndDate >= '{0}'" +
                            " INNER JOIN PHROM0036 AS OM36" + withNoLock +
                            " ON MD02.EmployeeID = OM36.EmployeeID" +
                            " INNER JOIN PHRPA0015 AS MD15" + withNoLock +
                           " ON MD01.EmployeeID = MD15.EmployeeID" +
                      " AND MD02.EmployeeID = MD15.EmployeeID" +
      " WHERE     MD01.StartDate <= '{0}' "+
        " AND MD01.EndDate >= '{0}' " +
                       " ) AS tblResult  ", _now);

            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };
            // The predicate follows the alias tblResult directly, so clauses must name its output
            // columns.
            string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out sqlParam);

            _qSP.Append(_query);
            if (_whereClauses.Count > 0)
            {
                _qSP.Append(strPredicate1);
            }
            _qSP.Append(_orderBy);
          

            _res = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);

            return _res;

        }
        /// <summary>
        /// Returns the largest HeaderSequence of the table named by the TableName entry, filtered
        /// by the remaining params as where clauses; without a TableName entry the table name
        /// passed on stays empty.
        /// </summary>
        public List<Dictionary<string, object>> MAXHEADERSEQ(string _params)
        {
            List<Dictionary<string, object>> _res = new List<Dictionary<string, object>>();
            IDatabase _dbIris = DatabaseFactory.Create();

            string _query = string.Empty;
            _query = _params;
            string tableName = "";
            string[] words = _params.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < words.Length; i++)
            {

                // Any entry containing TableName is taken, and its value becomes the table passed
                // to GetData.
                if (words[i].Contains("TableName"))
                {
                    string _value = words[i];
                    _query = _query.Replace(_value, "");

                    int m = _value.IndexOf("[") + 1;
                    int n = _value.IndexOf("]");
                    string _operator = _value.Substring(m, n - m);
                    string[] _parts = _value.Split(new string[] { "[" + _operator + "]" },
                    StringSplitOptions.RemoveEmptyEntries);
                    if (_parts.Length == 2)
                    {
                        tableName = _parts[1];
                    }
                }
            }


            List<string> _field = new List<string>();

            // An aggregate expression with its alias, passed as the single field to select.
            _field.Add("MAX(HeaderSequence) AS HeaderSequence");
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_query);

            _res = _dbIris.GetData(tableName, _field, _whereClauses).ToList();
            return _res;

        }

        /// <summary>
        /// Applicant lookup: applicants valid today with their current RC02 action, status and
        /// company, excluding those whose ID appears as an ApplicantID in PHRPA0015. Rows are
        /// filtered by where clauses parsed from the whole params and ordered by EmployeeID.
        /// </summary>
        public IEnumerable<Dictionary<string, object>> GetAppLookUpQuickSearch(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            string _qDescription = string.Empty;

            StringBuilder _qSP = new StringBuilder();

            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);
            string _now = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            string schema = dataConfig.DatabaseType.ToString();
            string withNoLock = " WITH (nolock)";
            string _orderBy = " order by TBL.EmployeeID asc";
            string _query = string.Empty;

            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };

            // Built before the dialect branch, since the predicate is the same for both.
            string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out sqlParam);

            // SQL Server gets + concatenation and NOLOCK hints; other engines get CONCAT and plain
            // joins, with the same columns.
            if (schema == "SQLServer")
            {
                // The RC02 date bounds sit in the WHERE, so applicants without a matching RC02 row
                // drop out despite the LEFT JOIN. ISNULL inside NOT IN turns NULL ApplicantIDs
                // into '', because a single NULL in a NOT IN list makes the test unknown for every
                // row and returns nothing.
                _query = string.Concat(
                    " SELECT * FROM (SELECT  DISTINCT (RC01.EmployeeID + RC01.ExternalID + RC01.FullName) AS AppIDExternalIDFullName,",
                    "   RC01.EmployeeID,",
                    "   RC01.ExternalID,",
                    "   RC01.FullName,",
                    "   RC02.ApplicantAction,",
                    "   RC02.ApplicantStatus,",
                    "   RC02.CompanyID",
                    "   FROM PHRRC0001 AS RC01",
                    withNoLock,
                    "  LEFT JOIN PHRRC0002 AS RC02",
                    withNoLock,
                    " ON RC01.EmployeeID=RC02.EmployeeID",
                    "   WHERE RC01.StartDate <= ",
                    _now,
                    "  AND RC01.EndDate >= ",
                    _now,
                    "  AND RC02.StartDate <= ",
                    _now,
                    "  AND RC02.EndDate >= ",
                    _now,
                    " AND RC01.EmployeeID NOT IN (SELECT ISNULL(ApplicantID,'') FROM dbo.PHRPA0015)) AS TBL ");
            }
            else
            {
                _query = string.Concat(
                   " SELECT * FROM (SELECT  DISTINCT CONCAT(RC01.EmployeeID, RC01.ExternalID, RC01.FullName) AS AppIDExternalIDFullName,",
                   "   RC01.EmployeeID,",
                   "   RC01.ExternalID,",
                   " RC01.FullName,",
                   "   RC02.ApplicantAction,",
                   "   RC02.ApplicantStatus,",
                   "   RC02.CompanyID",
                   "   FROM PHRRC0001 AS RC01",
                   "   LEFT JOIN PHRRC0002 AS RC02 ON RC01.EmployeeID=RC02.EmployeeID",
                   "   WHERE RC01.StartDate <= ",
                   _now,
                   "  AND RC01.EndDate >= ",
                   _now,
                   "  AND RC02.StartDate <= ",
                   _now,
                   "  AND RC02.EndDate >= ",
                   _now,
                   " AND RC01.EmployeeID NOT IN (SELECT ISNULL(ApplicantID,'') FROM dbo.PHRPA0015)) AS TBL ");
            }


            _qSP.Append(_query);
            if (_whereClauses.Count > 0)
            {
                _qSP.Append(strPredicate1);
            }
            // The order clause follows the predicate, so it stays last in the statement.
            _qSP.Append(_orderBy);

            var _res = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);
            return _res;
        }

        /// <summary>
        /// Lists data tables: type '02' tables joined to their data source and having a non-empty
        /// StringQuery, returned as DataSet, plus type '01' tables with an empty DataSet. Where
        /// clauses from the params filter the union through alias t.
        /// </summary>
        public List<Dictionary<string, object>> PDSBI0005(string _params)
        {
            var _res = new List<Dictionary<string, object>>();
            IDatabase _dbIris = DatabaseFactory.Create();
            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);

            StringBuilder _qSP = new StringBuilder();
            string _qDescription = string.Empty;

            string _stringQuery = " SELECT * FROM ( SELECT t.TableName " +
                                                  ",t.TableDescription " +
                                                  ",t.TableType " +
                                                  ",s.StringQuery AS DataSet " +
                                                  "FROM dbo.SDATATABLE t " +
                                                  "INNER JOIN dbo.SDATASOURCE s ON t.StoreTable = s.DataSourceName " +
                                                     "AND t.TableType = '02' " +
                                                     "AND ( StringQuery <> '' AND StringQuery IS NOT NULL) " +
                                                  "UNION ALL " +
                                                  "SELECT  TableName " +
                                                   ",TableDescription " +
                                                   ",TableType " +
                                                   ",'' AS DataSet " +
                                                  "FROM  dbo.SDATATABLE WHERE TableType = '01' ) AS t ";

            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);

            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };

            string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out sqlParam);

            _qSP.Append(_stringQuery);
            if (_whereClauses.Count > 0)
            {
                _qSP.Append(strPredicate1);
            }

            _res = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);
            return _res;
        }

        public List<Dictionary<string, object>> PDSORMOBJCLASS(string _params)
        {
            List<Dictionary<string, object>> _res = new List<Dictionary<string, object>>();
            IDatabase _dbIris = DatabaseFactory.Create();
            string _qDescription = string.Empty;


            // Returns each distinct object class with its description, limited to classes that
            // also appear in PCMEPORMMDLIST.
            string _query = "SELECT DISTINCT o.ObjectClass, o.ObjectClassDescription AS ObjectDescription "+
                            "FROM PCMEPORMOBJ o " +
                            " INNER JOIN PCMEPORMMDLIST m ON o.ObjectClass = m.ObjectClass ";
            _res = _dbIris.GetDataDictionaryByQuery(_query, out _qDescription).ToList();



            return _res;

        }
        /// <summary>
        /// Lists employees valid today whose PHRPA0002 row is valid today and who have a PHRPA0015
        /// row. DISTINCT keeps repeated PHRPA0015 rows from repeating an employee, and where
        /// clauses from the params filter alias tbl.
        /// </summary>
        public List<Dictionary<string, object>> PDSEMP0001(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            string _qDescription = string.Empty;

            StringBuilder _qSP = new StringBuilder();

            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);
            string _now = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            string schema = dataConfig.DatabaseType.ToString();

            string _query = string.Empty;
            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };

            // Both branches build the same query; only the SQL Server one carries NOLOCK hints.
            if (schema == "SQLServer")
            {
                _query = string.Format(" SELECT * FROM ( SELECT DISTINCT "+
                    "  MD01.EmployeeID ," +
                    "  MD01.ExternalID ," +
                    "  MD01.FullName ," +
                    "  MD02.CompanyID ," +
                    "  MD02.EmployeeArea ," +
                    "  MD02.EmployeeOffice ," +
                    "  MD02.PayrollGroup" +
                    " FROM PHRPA0001 AS MD01 WITH ( NOLOCK ) " +
                    " INNER JOIN PHRPA0002 AS MD02 WITH ( NOLOCK ) ON MD01.EmployeeID = MD02.EmployeeID " +
                    " AND MD02.StartDate <= '{0}' " +
                    " AND MD02.EndDate >= '{0}' "+
                    " INNER JOIN PHRPA0015 AS MD15 WITH ( NOLOCK ) ON MD01.EmployeeID = MD15.EmployeeID " +
                    " AND MD02.EmployeeID = MD15.EmployeeID " +
                    " WHERE MD01.StartDate <= '{0}' " +
                    " AND MD01.EndDate >= '{0}' " +
                    " ) AS tbl ", _now);
            }
            else
            {
                _query = string.Format(" SELECT * FROM ( SELECT DISTINCT " +
                    "  MD01.EmployeeID ," +
                    "  MD01.ExternalID ," +
                    "  MD01.FullName ," +
                    "  MD02.CompanyID ," +
                    "  MD02.EmployeeArea ," +
                    "  MD02.EmployeeOffice ," +
                    "  MD02.PayrollGroup" +
                    " FROM PHRPA0001 AS MD01 " +
                    " INNER JOIN PHRPA0002 AS MD02 ON MD01.EmployeeID = MD02.EmployeeID " +
                    " AND MD02.StartDate <= '{0}' " +
                    " AND MD02.EndDate >= '{0}' " +
                    " INNER JOIN PHRPA0015 AS MD15 ON MD01.EmployeeID = MD15.EmployeeID " +
                    " AND MD02.EmployeeID = MD15.EmployeeID " +
                    " WHERE MD01.StartDate <= '{0}' " +
                    " AND MD01.EndDate >= '{0}' " +
                    " ) AS tbl ", _now);
            }

            string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out sqlParam);

            _qSP.Append(_query);
            if (_whereClauses.Count > 0)
            {
                _qSP.Append(strPredicate1);
            }


            List<Dictionary<string, object>> _result = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);
            return _result;

        }
        /// <summary>
        /// Distinct session-day rows of PHROM0037 matching the where clauses parsed from the
        /// params.
        /// </summary>
        public List<Dictionary<string, object>> SESSIONDAYSCH(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            List<string> _field = new List<string>();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);

            // DISTINCT is carried inside the first field entry rather than as a separate option,
            // so reordering the list would move it away from the start of the field list.
            _field.Add("DISTINCT StartDate");
            _field.Add("EndDate");
            _field.Add("ObjectID");
            _field.Add("ObjectClass");
            _field.Add("SessionDay");
            _field.Add("Date");

            List<Dictionary<string, object>> _res = _dbIris.GetData("PHROM0037", _field, _whereClauses).ToList();
            return _res;

        }
        /// <summary>
        /// Reads the same table as SESSIONDAYSCH, but with SessionSequence and start and end times
        /// and without DISTINCT, so each matching record gives one row.
        /// </summary>
        public List<Dictionary<string, object>> SESSIONSEQSCH(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            List<string> _field = new List<string>();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);

            _field.Add("StartDate");
            _field.Add("EndDate");
            _field.Add("ObjectID");
            _field.Add("ObjectClass");
            _field.Add("SessionDay");
            _field.Add("SessionSequence");
            _field.Add("Date");
            _field.Add("StartTime");
            _field.Add("EndTime");

            List<Dictionary<string, object>> _res = _dbIris.GetData("PHROM0037", _field, _whereClauses).ToList();
            return _res;

        }
        public List<Dictionary<string, object>> PDSDOCFIELD(string _params)
        {
            List<Dictionary<string, object>> _result = new List<Dictionary<string, object>>();
            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);

            string schema = dataConfig.DatabaseType.ToString();
            string withNoLock = "";
            if (schema == "SQLServer")
            {
                withNoLock = " WITH (NOLOCK) ";
            }
            


            string _query = string.Empty;
            string _qDescription = string.Empty;
            string _textCondition = string.Empty;
            string _resultConditions = string.Empty;
            string[] words = _params.Split(',');
            var c = words.Count();
            var _conditions = new List<DbParameter>();
            _textCondition = ConditionWithParameter(words[0], _conditions);

            for (int i = 0; i < c; i++)
            {
                if (i == 0)
                {
                    continue;
                }
                else
                    _resultConditions += " AND " + ConditionWithParameter(words[i], _conditions);
            }

            _resultConditions = _resultConditions.Substring(5);


            DbParameter[] param = _conditions.ToArray();
            DbParameter[] retVal = new DbParameter[] { };

            // Adds key, identity, null and lookup settings from SDATATABLEFIELD, the active
            // PCMFUNC row whose FuncName equals the field's DefaultValue, and the reference text
            // columns; IsReadOnly is exposed as ReadOnly. Rows are ordered by Sequence, then
            // FieldName.
            _query = " SELECT * FROM ( SELECT d.DocType " +
                                       ",d.TableName " +
                                       ",d.FieldName " +
                                       ",f.DataType AS FieldDataType " +
                                       ",f.DataRef " +
                                       ",f.Length " +
                                       ",f.Prec " +
                                       ",f.Scale " +
                                       ",f.TableRef " +
                                       ",f.SearchFunction " +
                                       ",f.SearchType " +
                                       ",f.IsPrimaryKey " +
                                       ",f.IsIdentity " +
                                       ",f.AllowNull " +
                                       ",f.SelectFunction " +
                                       ",f.FormatRef " +
                                       ",f.DefaultValue " +
                                       ",d.IsRequired " +
                                       ",d.IsReadOnly AS ReadOnly" +
                                       ",d.IsHidden " +
                                       ",d.GridView " +
                                       ", d.IsSummary" +
                                       ", d.IsGroup " +
                                       ",f.ColumnNo" +
                                       ",f.Sequence " +
                                       ",f.ValueField " +
                                       ",f.DisplayValue " +
                                       ",f.LookupGrid " +
                                       ",f.LookupFilter " +
                                       ",f.ParamCombo " +
                                       ",f.TriggerCombo " +
                                       ",f.FixedValue " +
                                       ",f.LookupFunction " +
                                       ",fc.FunctionCode " +
                                       ",f.IsCustomizationFilter " +
                                       ",ref.LangId" +
                                       ",ref.ShortDescription " +
                                       ",ISNULL(ref.HeaderTitle, f.FieldName) AS HeaderTitle" +
                                       ",ISNULL(ref.ScreenCaption, f.FieldName) AS ScreenCaption" +
                                       " FROM PCMBSDOCFIELD d" + withNoLock +
                                       " INNER JOIN SDATATABLEFIELD f " + withNoLock +
                                       "ON d.TableName = f.TableName" +
                                       " AND d.FieldName = f.FieldName " +
                                       " LEFT OUTER JOIN PCMFUNC AS fc " + withNoLock +
                                       " ON fc.FuncName = f.DefaultValue" +
                                       " AND fc.ACTIVE = '1'" +
                                       " LEFT JOIN SDATAFIELDREFTXT ref " + withNoLock +
                                       "ON f.DataRef = ref.FieldName" +
                                       " AND " + _textCondition +
          " ) AS tbl " +
          " WHERE " + _resultConditions + " ORDER BY Sequence " +
          ",FieldName ";
            _result = dbAccess.ExecuteToDictionary(param, ref retVal, _query, ref _qDescription);

            return _result;
        }
        /// <summary>
        /// Lists running workflows with their latest task and latest assignee. For each RegID, the
        /// highest task Sequence picks the task and the highest PIC Sequence picks the assignee;
        /// rows whose latest task has WorkFlowStatus 'F' are left out.
        /// </summary>
        public List<Dictionary<string, object>> PDSWFFORWARDTASKRESULT(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            string _qDescription = string.Empty;

            StringBuilder _qSP = new StringBuilder();

            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);
            string _now = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            string schema = dataConfig.DatabaseType.ToString();

            string withNoLock = " WITH (nolock)";
            if (schema != "SQLServer")
            {
                withNoLock = "";
            }

            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };

            // StartDate and EndDate are both the first eight characters of CreateDate, and
            // EmpIDCreate shows the ID, a dash and the creator's name from a PHRPA0001 row valid
            // today. PICType is 'Employee' only when an employee ID is set and the group is empty,
            // and PICEmployee and RoleID then hold that ID; otherwise they hold the group. The
            // WHERE on TASK also drops rows with no joined task, since a comparison with NULL is
            // not true.
            string _query = string.Concat(" SELECT * FROM ( SELECT ",
                              "  MN.RegID AS RegID , ",
                              " LEFT(MN.CreateDate, 8) AS StartDate ,",
                               "LEFT(MN.CreateDate, 8) AS EndDate ,",
                               "MN.BizprocID WorkflowName ," +
                               "MN.EmpIDCreate +' - '+ PA1.FullName EmpIDCreate ," +
                               "TASK.TaskID AS TaskName ," +
                               "CASE WHEN ( PIC.PICEmpID <> '' AND PIC.PICGroup = '' ) THEN 'Employee' ELSE 'Group' END AS PICType," +
                               "CASE WHEN ( PIC.PICEmpID <> '' AND PIC.PICGroup = '' ) THEN PIC.PICEmpID ELSE PIC.PICGroup END AS PICEmployee ," +
                               "CASE WHEN ( PIC.PICEmpID <> '' AND PIC.PICGroup = '' ) THEN PIC.PICEmpID ELSE PIC.PICGroup END AS RoleID ," +
                               "MN.Subject AS Subject ,"+
                               "MN.Description AS Notes , "+
                            "PIC.Sequence "+
                            "FROM    PCMWFRUNMAIN MN "+withNoLock +
                              " LEFT OUTER JOIN dbo.PHRPA0001 PA1 ON MN.EmpIDCreate=PA1.EmployeeID " +
                                                              "AND PA1.StartDate <= ", _now," " +
                                                              "AND PA1.EndDate >= ", _now , 
                              " INNER JOIN ( SELECT    MAX(a.Sequence) AS Seq ," +
                                                   "a.RegID " +
                                           "FROM      dbo.PCMWFRUNTASK a " +
                                           "GROUP BY  a.RegID " +
                                        ") AS RTK ON MN.RegID = RTK.RegID " +
                              "LEFT OUTER JOIN dbo.PCMWFRUNTASK TASK ON TASK.RegID = RTK.RegID " +
                                                                   "AND TASK.Sequence = RTK.Seq " +
                                                                   "LEFT OUTER JOIN ( SELECT    MAX(b.Sequence) AS Seq , " +
                                                                    "b.RegID " +
                                           "FROM      dbo.PCMWFRUNPIC b " +
                                           "GROUP BY  b.RegID " +
                                        ") AS PIC2 ON MN.RegID = PIC2.RegID " +
                              "LEFT OUTER JOIN PCMWFRUNPIC PIC ON PIC2.Seq = PIC.Sequence " +
                                                               "AND PIC2.RegID = PIC.RegID " +

                            "WHERE TASK.WorkFlowStatus <> 'F'" +

                            ") AS Tbl");

            // The predicate follows alias Tbl, so clauses must name its output columns such as
            // RegID or PICType.
            string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out sqlParam);

            _qSP.Append(_query);
            if (_whereClauses.Count > 0)
            {
                _qSP.Append(strPredicate1);
            }

            List<Dictionary<string, object>> _result = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);

            return _result;
        }

        /// <summary>
        /// Company GL accounts joined on GlAccount to PCMFILOCOAGL for the class, type, clearing
        /// and SL columns, with Display formed as account, dash and description; where clauses from
        /// the params filter alias t.
        /// </summary>
        public List<Dictionary<string, object>> PDSACCCOMP(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            List<Dictionary<string, object>> _res = new List<Dictionary<string, object>>();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            string _qDescription = string.Empty;

            StringBuilder _qSP = new StringBuilder();

            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);
            string _now = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            string schema = dataConfig.DatabaseType.ToString();
            string withNoLock = " WITH (nolock)";
            if (schema != "SQLServer")
            {
                withNoLock = "";
            }
            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };

            string _query = " SELECT  * " +
                           "FROM    ( SELECT    ac.CompanyID ," +
                                                 "ac.GlAccount ," +
                                                 "ac.Description ,"+
                                                 "cg.AccountClass ,"+
                                                 "cg.AccountType ,"+
                                                 "cg.AccountSubTyp ,"+
                                                 "cg.Clearing ,"+
                                                 "cg.SLMandatory ,"+
                                                 "cg.SLType ,"+
                                                 "ac.GlAccount + ' - ' + ac.Description AS Display "+
                                                 "FROM      PCMFILOACCCOMPANY ac WITH ( NOLOCK ) "+
                                                 "INNER JOIN PCMFILOCOAGL cg WITH ( NOLOCK ) ON ac.GlAccount = cg.GlAccount "+
                                     ") AS t ";

            string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out sqlParam);

            _qSP.Append(_query);
            if (_whereClauses.Count > 0)
            {
                _qSP.Append(strPredicate1);
            }

            _res = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);
            return _res;

        }


        /// <summary>
        /// Distinct role IDs from the approval group table; the predicate is appended straight
        /// after the table name, so clauses filter the table's own columns.
        /// </summary>
        public List<Dictionary<string, object>> PDSWFCUSTGRUPAPPR(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            List<Dictionary<string, object>> _res = new List<Dictionary<string, object>>();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            string _qDescription = string.Empty;

            StringBuilder _qSP = new StringBuilder();

            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);
            string _now = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            string schema = dataConfig.DatabaseType.ToString();
            string withNoLock = " WITH (nolock)";
            if (schema != "SQLServer")
            {
                withNoLock = "";
            }
            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };

            string _query = "SELECT DISTINCT RoleID FROM PCMWFCUSTGRUPAPPR"+withNoLock;

            string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out sqlParam);

            _qSP.Append(_query);
            if (_whereClauses.Count > 0)
            {
                _qSP.Append(strPredicate1);
            }

            _res = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);
            return _res;

        }


        /// <summary>
        /// Links document references to the documents they may point to. A union of six document
        /// sources, each tagged with its TransType, is joined on TransTypeRef and DocTypeRef, and
        /// where clauses from the params filter alias tbl.
        /// </summary>
        public List<Dictionary<string, object>> PDSDOCREF(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            List<Dictionary<string, object>> _res = new List<Dictionary<string, object>>();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            string _qDescription = string.Empty;

            StringBuilder _qSP = new StringBuilder();

            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);
            string _now = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            string schema = dataConfig.DatabaseType.ToString();
            string withNoLock = " WITH (nolock)";
            if (schema != "SQLServer")
            {
                withNoLock = "";
            }
            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };

            // 'FIN' heads count only when some item has ItemStatus '0' or '1'. 'SLS' and 'PUR'
            // return one row per pay term with Status '0', and 'PRD' and 'DLVR' fill missing
            // columns with '0'. 'MTR' takes heads with DocStatus '3' and uses ReceiverID as
            // CompanyID, with DISTINCT so the item join does not repeat a head. Every branch must
            // keep the same nine columns in the same order for UNION ALL to line up.
            string _query =
            " SELECT * " +
            "FROM (SELECT  ref.TransType " +
                        ",ref.DocType " +
                        ", ref.TransTypeRef " +
                        ",ref.DocTypeRef " +
                        ",docdata.DocNo " +
                        ",docdata.DocDate " +
                        ", docdata.CompanyID " +
                        ", docdata.BusinessUnit " +
                        ", docdata.Description " +
                        ", docdata.DocItemID " +
                        ", docdata.ExternalID " +
            "FROM PCMBSDOCREF ref " + withNoLock +
            " INNER JOIN ( " +
                    "SELECT 'FIN' AS TransType " +
                        ",DocType " +
                        ",DocNo " +
                        ",DocDate" +
                        ",CompanyID" +
                        ", BusinessUnit" +
                        ", '' AS Description " +
                        ", '' AS DocItemID " +
                        ", ExternalID " +
                   "FROM PTRFINANCEHEAD "+ withNoLock +
                   " WHERE DocNo IN ( SELECT DISTINCT DocNo FROM PTRFINANCEITEM "+ withNoLock +
                                       " WHERE (ItemStatus = '0' OR ItemStatus = '1'))" +
                    " UNION ALL "+
                    "SELECT 'SLS' AS TransType " +
                            ", DocType " +
                            ", slsHead.DocNo " +
                            ", DocDate" +
                            ",CompanyID" +
                            ", BusinessUnit" +
                            ", slsPay.Description AS Description " +
                            ", slsPay.DocItemID AS DocItemID " +
                            ", ExternalID " +
                        "FROM PTRSALESHEADER slsHead " + withNoLock +
                        " INNER JOIN dbo.PTRSALESPAYTERM slsPay "+ withNoLock + " ON slsHead.DocNo = slsPay.DocNo AND slsPay.Status = '0' "+
                        "UNION ALL "+
                        "SELECT 'PUR' AS TransType " +
                                ", DocType " +
                                ", purHead.DocNo " +
                                ", DocDate" +
                                ",CompanyID" +
                                ", BusinessUnit" +
                                ", purPay.Description AS Description " +
                                ", purPay.DocItemID AS DocItemID " +
                                ", ExternalID " +
                        "FROM PTRPURCHHEAD purHead " + withNoLock +
                        " INNER JOIN dbo.PTRSALESPAYTERMPURCH purPay " + withNoLock + " ON purHead.DocNo = purPay.DocNo AND purPay.Status = '0' " +
                        "UNION ALL " +
                        "SELECT 'PRD' AS TransType " +
                                ",DocType " +
                                ",DocNo " +
                                ",DocDate" +
                                ",CompanyID" +
                                ", '0' AS BusinessUnit" +
                                ", '' AS Description " +
                                ", '' AS DocItemID " +
                                ", ExternalID " +
                        "FROM PTRPRODUCTIONHEAD "+ withNoLock +
                        " UNION ALL " +
                        "SELECT 'DLVR' AS TransType " +
                                ",DocType " +
                                ",DocNo " +
                                ",DocDate" +
                                ",'0' AS CompanyID" +
                                ", '0' AS BusinessUnit" +
                                ", '' AS Description " +
                                ", '' AS DocItemID " +
                                ", ExternalID " +
                        "FROM PTRDELIVERYHEAD " + withNoLock +
                        " UNION ALL " +
                        "SELECT DISTINCT 'MTR' AS TransType " +
                                ",DocType " +
                                ",mtrHead.DocNo " +
                                ",DocDate" +
                                ",ReceiverID AS CompanyID" +
                                ", '0' AS BusinessUnit" +
                                ", '' AS Description " +
                                ", '' AS DocItemID " +
                                ", ExternalID " +
                        "FROM PTRMATERIALHEAD mtrHead "+ withNoLock +
                        " INNER JOIN dbo.PTRMATERIALITEM mtrItem "+ withNoLock +
                        " ON mtrHead.DocNo = mtrItem.DocNo " +
                                "WHERE mtrHead.DocStatus = '3' " +
                                ") AS docdata ON ref.TransTypeRef = docdata.TransType " +
                                "AND ref.DocTypeRef = docdata.DocType " +
                                ") AS tbl ";

            string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out sqlParam);

            _qSP.Append(_query);
            if (_whereClauses.Count > 0)
            {
                _qSP.Append(strPredicate1);
            }

            _res = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);
            return _res;

        }



        /// <summary>
        /// Returns the work schedule calendar rows of one country and schedule type between two
        /// dates, both inclusive. The four values are taken by FieldName from the parsed where
        /// clauses, so Country, WorkScheduleType, StartDate and EndDate must each be present;
        /// otherwise FirstOrDefault gives null and reading TargetValue throws
        /// NullReferenceException.
        /// </summary>
        public List<Dictionary<string, object>> GETPHRTMWSCAL(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            string _qDescription = string.Empty;
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            List<Dictionary<string, object>> _result = new List<Dictionary<string, object>>();

            string _country = _whereClauses.Where(x => x.FieldName == "Country").FirstOrDefault().TargetValue.ToString();
            string _workScheduleType = _whereClauses.Where(x => x.FieldName == "WorkScheduleType").FirstOrDefault().TargetValue.ToString();
            string _startDate = _whereClauses.Where(x => x.FieldName == "StartDate").FirstOrDefault().TargetValue.ToString();
            string _endDate = _whereClauses.Where(x => x.FieldName == "EndDate").FirstOrDefault().TargetValue.ToString();

            string dateToday = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);

            // Values are escaped into DECLAREd variables; the dates are VARCHAR(8), so longer date
            // text is cut to eight characters before the comparison.
            string _query =
                "DECLARE @Country VARCHAR(20)='" + EscapeSqlLiteral(_country) + "' " +
                "DECLARE @WorkScheduleType VARCHAR(20)='" + EscapeSqlLiteral(_workScheduleType) + "' " +
                "DECLARE @StartDate VARCHAR(8)='" + EscapeSqlLiteral(_startDate) + "' " +
                "DECLARE @EndDate VARCHAR(8)='" + EscapeSqlLiteral(_endDate) + "' " +
                "SELECT  WS.Country , " +
                        "WS.WorkScheduleType , " +
                        "WS.Year , " +
                        "WS.DateSpecified , " +
                        "WS.DayType , " +
                        "WS.PublicHoliday , " +
                        "WS.CreateBy , " +
                        "WS.CreateDate , " +
                        "WS.ChangeBy , " +
                        "WS.ChangeDate " +
                "FROM    PHRTMWSCAL WS WITH ( NOLOCK ) " +
                "WHERE   WS.WorkScheduleType = @WorkScheduleType " +
                        "AND WS.DateSpecified >= @StartDate " +
                        "AND WS.DateSpecified <= @EndDate " +
                        "AND Country = @Country";

            var _resultPHRTMWSCAL = _dbIris.GetDataDictionaryByQuery(_query, out _qDescription);
            // Returns the empty list when no rows match, else the rows as a list.
            if (_resultPHRTMWSCAL.Count() > 0)
            {
                _result = _resultPHRTMWSCAL.ToList();
            }


            return _result;
        }

        public List<Dictionary<string, object>> GETRESULTEMPLOYEECALENDER(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            string _qDescription = string.Empty;
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            List<Dictionary<string, object>> _result = new List<Dictionary<string, object>>();

            string _job = _whereClauses.Where(x => x.FieldName == "Job").FirstOrDefault().TargetValue.ToString();
            string _employeeOffice = _whereClauses.Where(x => x.FieldName == "EmployeeOffice").FirstOrDefault().TargetValue.ToString();

            string dateToday = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);

            // @Now is today's date from DateConverter, inlined as generated here. The job and
            // office descriptions come from LEFT JOINs, so employees without a valid description
            // stay in the result, with Job shown as '' when missing.
            string _query =
                "DECLARE @Job VARCHAR(18)='" + EscapeSqlLiteral(_job) + "' " +
                "DECLARE @EmployeeOffice VARCHAR(18) ='" + EscapeSqlLiteral(_employeeOffice) + "' " +
                "DECLARE @Now VARCHAR(8) ='" + dateToday + "' " +
                "SELECT  DISTINCT " +
                        "pa02.EmployeeID , " +
                        "pa01.FullName , " +
                        "CASE WHEN om01.ObjectDescription IS NULL THEN '' " +
                             "ELSE om01.ObjectDescription " +
                        "END AS Job , " +
                        "EmpOff.EmployeeOfficeDesc EmployeeOffice " +
                "FROM    dbo.PHRPA0002 pa02 WITH ( NOLOCK ) " +
                        "INNER JOIN dbo.PHRPA0001 pa01 WITH ( NOLOCK ) ON pa02.EmployeeID = pa01.EmployeeID " +
                                                                         "AND pa01.StartDate <= @Now " +
                                                                         "AND pa01.EndDate >= @Now " +
                        "LEFT OUTER JOIN dbo.PHROM0001 om01 WITH ( NOLOCK ) ON pa02.Job = om01.ObjectID " +
                                                                              "AND om01.ObjectClass = 'J' " +
                                                                              "AND om01.StartDate <= @Now " +
                                                                              "AND om01.EndDate >= @Now " +
                        "LEFT OUTER JOIN dbo.PCMEPEMPOFF EmpOff WITH ( NOLOCK ) ON pa02.EmployeeOffice = EmpOff.EmployeeOffice " +
                                                                              "AND EmpOff.StartDate <= @Now " +
                                                                              "AND EmpOff.EndDate >= @Now " +
                "WHERE   ( pa02.EmployeeOffice = @EmployeeOffice " +
                        " OR @EmployeeOffice = '') " +
                        "AND ( pa02.Job = @Job " +
                        "OR @Job = '') " +
                        "AND pa02.EmployeeStatus = '01' ";
            var _resultEMPLCALENDER = _dbIris.GetDataDictionaryByQuery(_query, out _qDescription);
            if (_resultEMPLCALENDER.Count() > 0)
            {
                _result = _resultEMPLCALENDER.ToList();
            }

            return _result;
        }

        /// <summary>
        /// Returns, as column Res, the IDs of employees in an inclusive ID range and one payroll
        /// group whose PHRPA0002 row is valid today; EmployeeStart, EmployeeEnd and PayrollGroup
        /// must all be present in the parsed clauses.
        /// </summary>
        public List<Dictionary<string, object>> PYPAYROLLGROUPEMPLOYEE(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            string _qDescription = string.Empty;
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            List<Dictionary<string, object>> _result = new List<Dictionary<string, object>>();

            string _employeeStart = _whereClauses.Where(x => x.FieldName == "EmployeeStart").FirstOrDefault().TargetValue.ToString();
            string _employeeEnd = _whereClauses.Where(x => x.FieldName == "EmployeeEnd").FirstOrDefault().TargetValue.ToString();
            string _payrollGroup = _whereClauses.Where(x => x.FieldName == "PayrollGroup").FirstOrDefault().TargetValue.ToString();

            string dateToday = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);

            // The ID range compares text, so it matches the intended IDs only when they share one
            // width: 1000 falls between 100 and 200 as text. Today's date comes from the database
            // function fn_formatdatetime rather than from the C# side.
            string _query =
                "DECLARE @EmployeeStart VARCHAR(8)='" + EscapeSqlLiteral(_employeeStart) + "' " +
                "DECLARE @EmployeeEnd VARCHAR(8)='" + EscapeSqlLiteral(_employeeEnd) + "' " +
                "DECLARE @PayrollGroup VARCHAR(8)='" + EscapeSqlLiteral(_payrollGroup) + "' " +
                "DECLARE @now VARCHAR(8)= dbo.fn_formatdatetime(GETDATE(), 'yyyymmdd') " +
                "SELECT  PA02.EmployeeID AS Res " +
                "FROM    dbo.PHRPA0002 PA02 WITH ( NOLOCK ) " +
                "WHERE   PA02.EmployeeID >= @EmployeeStart " +
                        "AND PA02.EmployeeID <= @EmployeeEnd " +
                        "AND PA02.PayrollGroup = @PayrollGroup " +
                        "AND PA02.StartDate <= @now " +
                        "AND PA02.EndDate >= @now ";
            var _resultPDSPAYREL = _dbIris.GetDataDictionaryByQuery(_query, out _qDescription);
            if (_resultPDSPAYREL.Count() > 0)
            {
                _result = _resultPDSPAYREL.ToList();
            }

            return _result;
        }

        /// <summary>
        /// Runs the CEKPAYMENTUPTO procedure for an employee range and a payroll period taken from
        /// the parsed clauses, returning its result rows or an empty list.
        /// </summary>
        public List<Dictionary<string, object>> PYCEKPAYMENTUPTO(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            string _qDescription = string.Empty;
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            List<Dictionary<string, object>> _result = new List<Dictionary<string, object>>();

            string _employeeStart = _whereClauses.Where(x => x.FieldName == "EmployeeStart").FirstOrDefault().TargetValue.ToString();
            string _employeeEnd = _whereClauses.Where(x => x.FieldName == "EmployeeEnd").FirstOrDefault().TargetValue.ToString();
            string _period = _whereClauses.Where(x => x.FieldName == "PayrollPeriod").FirstOrDefault().TargetValue.ToString();
            string dateToday = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);

            // Each DECLARE follows the previous closing quote with no space, which T-SQL still
            // parses because the quote ends the literal; the values are escaped and cut to
            // VARCHAR(8).
            string _query =
                "DECLARE @EmployeeStart VARCHAR(8) ='" + EscapeSqlLiteral(_employeeStart) + "'" +
                "DECLARE @EmployeeEnd VARCHAR(8)='" + EscapeSqlLiteral(_employeeEnd) + "'" +
                "DECLARE @Period VARCHAR(8)='" + EscapeSqlLiteral(_period) + "'" +
                "EXEC CEKPAYMENTUPTO @EmployeeStart, @EmployeeEnd, @Period";
            var _resultPaymentUpTo = _dbIris.GetDataDictionaryByQuery(_query, out _qDescription);
            if (_resultPaymentUpTo.Count() > 0)
            {
                _result = _resultPaymentUpTo.ToList();
            }

            return _result;
        }

        /// <summary>
        /// Returns every row of a named table plus one combined column built from two of its
        /// fields, through dynamic SQL; TableName, Field1 and Field2 must be present in the parsed
        /// clauses.
        /// </summary>
        public List<Dictionary<string, object>> GETCOMBINECOMBO(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            string _qDescription = string.Empty;
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            List<Dictionary<string, object>> _result = new List<Dictionary<string, object>>();

            string _tableName = _whereClauses.Where(x => x.FieldName == "TableName").FirstOrDefault().TargetValue.ToString();
            string _field1 = _whereClauses.Where(x => x.FieldName == "Field1").FirstOrDefault().TargetValue.ToString();
            string _field2 = _whereClauses.Where(x => x.FieldName == "Field2").FirstOrDefault().TargetValue.ToString();
            string dateToday = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);

            // QUOTENAME wraps each name in brackets, so the names land in the dynamic text as
            // identifiers. The new column is named after both fields joined, so Code and Name give
            // [CodeName]. QUOTENAME returns NULL for a name over 128 characters, which makes @Sql
            // NULL.
            string _query =
                "DECLARE @TableName VARCHAR(max) ='" + EscapeSqlLiteral(_tableName) + "'" +
                "DECLARE @Field1 VARCHAR(200)='" + EscapeSqlLiteral(_field1) + "'" +
                "DECLARE @Field2 VARCHAR(200)='" + EscapeSqlLiteral(_field2) + "'" +
                "DECLARE @Sql AS VARCHAR(MAX) " +
                "SET @Sql = ('Select *,' + QUOTENAME(@Field1) + ' + ' + ' + ' + QUOTENAME(@Field2) + ' as ' + QUOTENAME(@Field1 + @Field2) + ' From ' + QUOTENAME(@TableName)) " +
                "EXEC (@Sql)";
            var _resultCombineCombo = _dbIris.GetDataDictionaryByQuery(_query, out _qDescription);
            if (_resultCombineCombo.Count() > 0)
            {
                _result = _resultCombineCombo.ToList();
            }

            return _result;
        }

        /// <summary>
        /// Lists document references joined to the headers of every transaction type, with status
        /// descriptions and, for sales, the allocation status. The header tables are not fixed: a
        /// T-SQL loop reads them from PCMBSTRANSHEADER and gathers their rows through dynamic SQL
        /// into a table variable before the final join.
        /// </summary>
        public List<Dictionary<string, object>> PDSFILOREMINDERALLOC(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            List<Dictionary<string, object>> _res = new List<Dictionary<string, object>>();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            string _qDescription = string.Empty;

            StringBuilder _qSP = new StringBuilder();

            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);
            string _now = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            string schema = dataConfig.DatabaseType.ToString();
            string withNoLock = " WITH (nolock)";
            if (schema != "SQLServer")
            {
                withNoLock = "";
            }
            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };



            // ROW_NUMBER gives the header list RowIDs 1 to n, which the WHILE loop walks with
            // @count. Each dynamic SELECT starts with the trans type as a literal, as in SELECT
            // 'FIN' , DocType , DocNo. It reads CompanyID and BusinessUnit only when
            // INFORMATION_SCHEMA shows the column, else NULL, and adds the item-status filter for
            // 'FIN'. INSERT ... EXECUTE maps columns by position, so the order must match
            // @headerTableContent. Status text comes from PCMBSDOCSTATUS for 'FIN' and from
            // PCMBSLOGDOCSTATUS otherwise, and Open, Ready or Closed comes from the allocation for
            // 'SLS'.
            string _query =
            " DECLARE @headerTableList AS TABLE " +
            "( " +
            "RowID VARCHAR(5) " +
            ", TransType VARCHAR(50) " +
            ", TableName VARCHAR(50) " +
            ") " +
            "INSERT INTO @headerTableList " +
            "SELECT DISTINCT " +
            "ROW_NUMBER() OVER ( ORDER BY TransType, TableName ASC ) AS RowID " +
            "  , TransType " +
            "  , TableName " +
            "FROM    dbo.PCMBSTRANSHEADER " +

            "DECLARE @headerTableContent AS TABLE " +
            "( " +
            "TransType VARCHAR(50) " +
            ", DocType VARCHAR(50) " +
            ", DocNo VARCHAR(50) " +
            ", DocDate VARCHAR(50) " +
            ", CompanyID VARCHAR(50) " +
            ", BusinessUnit VARCHAR(50) " +
            ", DocStatus VARCHAR(50) " +
            ", CreateBy VARCHAR(50) " +
            ", CreateDate VARCHAR(50) " +
            ") " +

            "DECLARE @count INT = 1 " +

            "DECLARE @tableCount INT = (SELECT COUNT(TransType) FROM @headerTableList) " +

            "DECLARE @sqlstring VARCHAR(MAX) = '' " +

            "DECLARE @where VARCHAR(MAX) = '' " +


            "WHILE @count <= @tableCount " +
            "BEGIN " +
            "DECLARE @eachTable VARCHAR(MAX) " +
            "SET @eachTable = (SELECT TableName FROM @headerTableList WHERE RowID = @count) " +

            "DECLARE @eachTransType VARCHAR(MAX) " +
            "SET @eachTransType = (SELECT TransType FROM @headerTableList WHERE RowID = @count) " +

            "IF @eachTransType = 'FIN' " +
            "BEGIN " +
            "SET @where = 'WHERE DocNo IN ( SELECT DISTINCT DocNo FROM PTRFINANCEITEM WITH ( NOLOCK ) WHERE ( ItemStatus = ''0'' OR ItemStatus = ''1'' ) )' " +
            "END " +
            "ELSE  " +
            "BEGIN " +
            "SET @where = '' " +
            "END " +

            "SET @sqlstring =   " +
            "'SELECT ''' + @eachTransType + ''' " +
            ", DocType " +
            ", DocNo " +
            ", DocDate " +
            ", ' + " + @"
            (
                CASE WHEN EXISTS ( SELECT NULL FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'CompanyID' AND TABLE_NAME = @eachTable ) THEN 'CompanyID' ELSE 'NULL AS CompanyID' END
            )
            + ' " +
            ", ' + " + @"
            (
                CASE WHEN EXISTS ( SELECT NULL FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'BusinessUnit' AND TABLE_NAME = @eachTable ) THEN 'BusinessUnit' ELSE 'NULL AS BusinessUnit' END
            )
            + ' " +
            ", DocStatus " +
            ", CreateBy " +
            ", CreateDate " +
            "FROM ' + @eachTable + ' WITH (NOLOCK)' + @where " +

            "PRINT (@sqlstring) " +

            "INSERT INTO @headerTableContent " +
            "EXECUTE(@sqlstring) " +

            "SET @count = @count + 1 " +
            "END " +

            "SELECT * FROM " +
            "(SELECT  ref.TransType " +
                        ",ref.DocType " +
                        ", ref.TransTypeRef " +
                        ",ref.DocTypeRef " +
                        ",docdata.DocNo " +
                        ",docdata.DocDate " +
                        ", docdata.CompanyID " +
                        ", docdata.BusinessUnit " +
                        ", docdata.DocStatus " +
                        ",( CASE WHEN ref.TransTypeRef = 'FIN' THEN finstatus.Description ELSE logstatus.Description END ) AS DocStatusDesc " +
                        ",( CASE WHEN alloc.ItemStatus = '0' THEN 'Open' WHEN alloc.ItemStatus = '1' THEN 'Ready' WHEN alloc.ItemStatus = '2' THEN 'Closed' END ) AS Description " +
                        ",  docdata.CreateBy  " +
                        ",  docdata.CreateDate  " +
            "FROM      PCMBSDOCREF ref WITH (NOLOCK)  " +
                        "INNER JOIN ( SELECT * FROM @headerTableContent ) AS docdata ON ref.TransTypeRef = docdata.TransType " +
                                                                                    "AND ref.DocTypeRef = docdata.DocType  "+
                        "LEFT JOIN PCMBSDOCSTATUS AS finstatus ON finstatus.DocStatus = docdata.DocStatus " +
                        "LEFT JOIN PCMBSLOGDOCSTATUS AS logstatus ON logstatus.DocStatus = docdata.DocStatus " +
                        "LEFT JOIN dbo.PTRALLOCATION AS alloc ON alloc.DocNo = docdata.DocNo AND ref.TransTypeRef = 'SLS' " +
                    ") " +
                    "AS tbl2 ";

            // The predicate follows alias tbl2, so clauses must name its output columns.
            string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out sqlParam);

            _qSP.Append(_query);
            if (_whereClauses.Count > 0)
            {
                _qSP.Append(strPredicate1);
            }

            _res = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);
            return _res;
        }

        /// <summary>
        /// Works like PDSFILOREMINDERALLOC, but each header also carries a pay term Description and
        /// DocItemID: sales headers give one row per open pay term, the other types give empty
        /// strings, and there is no allocation join.
        /// </summary>
        public List<Dictionary<string, object>> PDSFILOREMINDERPAYTERM(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            List<Dictionary<string, object>> _res = new List<Dictionary<string, object>>();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            string _qDescription = string.Empty;

            StringBuilder _qSP = new StringBuilder();

            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);
            string _now = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            string schema = dataConfig.DatabaseType.ToString();
            string withNoLock = " WITH (nolock)";
            if (schema != "SQLServer")
            {
                withNoLock = "";
            }
            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };


            // Here @where can hold a join: for 'SLS' it is an INNER JOIN to PTRSALESPAYTERM, and
            // every column is qualified with the table name because the join brings a second
            // DocNo. For the other types @paytermdesc is ''''', ''''', which T-SQL reads as '',
            // '': two empty literals filling Description and DocItemID. For 'FIN' the item-status
            // filter is qualified the same way.
            string _query =
            " DECLARE @headerTableList AS TABLE " +
            "( " +
            "RowID VARCHAR(5) " +
            ", TransType VARCHAR(50) " +
            ", TableName VARCHAR(50) " +
            ") " +
            "INSERT INTO @headerTableList " +
            "SELECT DISTINCT " +
            "ROW_NUMBER() OVER ( ORDER BY TransType, TableName ASC ) AS RowID " +
            "  , TransType " +
            "  , TableName " +
            "FROM    dbo.PCMBSTRANSHEADER " +

            "DECLARE @headerTableContent AS TABLE " +
            "( " +
            "TransType VARCHAR(50) " +
            ", DocType VARCHAR(50) " +
            ", DocNo VARCHAR(50) " +
            ", DocDate VARCHAR(50) " +
            ", CompanyID VARCHAR(50) " +
            ", BusinessUnit VARCHAR(50) " +
            ", DocStatus VARCHAR(50) " +
            ", Description VARCHAR(50) " +
            ", DocItemID VARCHAR(50) " +
            ", CreateBy VARCHAR(50) " +
            ", CreateDate VARCHAR(50) " +
            ") " +

            "DECLARE @count INT = 1 " +

            "DECLARE @tableCount INT = (SELECT COUNT(TransType) FROM @headerTableList) " +

            "DECLARE @sqlstring VARCHAR(MAX) = '' " +

            "DECLARE @where VARCHAR(MAX) = '' " +
            "DECLARE @paytermdesc VARCHAR(MAX) = '' " +


            "WHILE @count <= @tableCount " +
            "BEGIN " +
            "DECLARE @eachTable VARCHAR(MAX) " +
            "SET @eachTable = (SELECT TableName FROM @headerTableList WHERE RowID = @count) " +

            "DECLARE @eachTransType VARCHAR(MAX) " +
            "SET @eachTransType = (SELECT TransType FROM @headerTableList WHERE RowID = @count) " +

            "IF @eachTransType = 'FIN' " +
            "BEGIN " +
            "SET @paytermdesc = ''''', ''''' " +
            "SET @where = 'WHERE ' + @eachTable + '.DocNo IN ( SELECT DISTINCT DocNo FROM PTRFINANCEITEM WITH ( NOLOCK ) WHERE ( ItemStatus = ''0'' OR ItemStatus = ''1'' ) )' " +
            "END " +
            "ELSE IF @eachTransType = 'SLS' " +
            "BEGIN " +
            "SET @paytermdesc = 'slsPay.Description, slsPay.DocItemID' " +
            "SET @where = 'INNER JOIN dbo.PTRSALESPAYTERM slsPay WITH ( NOLOCK ) ON ' + @eachTable + '.DocNo = slsPay.DocNo AND slsPay.Status = ''0''' " +
            "END " +
            "ELSE  " +
            "BEGIN " +
            "SET @paytermdesc = ''''', ''''' " +
            "SET @where = '' " +
            "END " +

            "SET @sqlstring =   " +
            "'SELECT ''' + @eachTransType + ''' " +
            ", ' + @eachTable + '.DocType " +
            ", ' + @eachTable + '.DocNo " +
            ", ' + @eachTable + '.DocDate " +
            ", ' + " + @"
            (
                CASE WHEN EXISTS ( SELECT NULL FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'CompanyID' AND TABLE_NAME = @eachTable ) THEN '' + @eachTable + '.CompanyID' ELSE 'NULL AS CompanyID' END
            )
            + ' " +
            ", ' + " + @"
            (
                CASE WHEN EXISTS ( SELECT NULL FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'BusinessUnit' AND TABLE_NAME = @eachTable ) THEN '' + @eachTable + '.BusinessUnit' ELSE 'NULL AS BusinessUnit' END
            )
            + ' " +
            ", ' + @eachTable + '.DocStatus " +
            ", ' + @paytermdesc + '"+
            ", ' + @eachTable + '.CreateBy " +
            ", ' + @eachTable + '.CreateDate " +
            "FROM ' + @eachTable + ' WITH (NOLOCK) ' + @where " +

            "PRINT (@sqlstring) " +

            "INSERT INTO @headerTableContent " +
            "EXECUTE(@sqlstring) " +

            "SET @count = @count + 1 " +
            "END " +

            "SELECT * FROM " +
            "(SELECT  ref.TransType " +
                        ",ref.DocType " +
                        ", ref.TransTypeRef " +
                        ",ref.DocTypeRef " +
                        ",docdata.DocNo " +
                        ",docdata.DocDate " +
                        ", docdata.CompanyID " +
                        ", docdata.BusinessUnit " +
                        ", docdata.DocStatus " +
                        ",( CASE WHEN ref.TransTypeRef = 'FIN' THEN finstatus.Description ELSE logstatus.Description END ) AS DocStatusDesc " +
                        ",docdata.Description " +
                        ",docdata.DocItemID " +
                        ",docdata.CreateBy  " +
                        ",docdata.CreateDate  " +
            "FROM      PCMBSDOCREF ref WITH (NOLOCK)  " +
                        "INNER JOIN ( SELECT * FROM @headerTableContent ) AS docdata ON ref.TransTypeRef = docdata.TransType " +
                                                                                    "AND ref.DocTypeRef = docdata.DocType  "+
                        "LEFT JOIN PCMBSDOCSTATUS AS finstatus ON finstatus.DocStatus = docdata.DocStatus " +
                        "LEFT JOIN PCMBSLOGDOCSTATUS AS logstatus ON logstatus.DocStatus = docdata.DocStatus " +
                    ") " +
                    "AS tbl2 ";

            // The predicate follows alias tbl2, so clauses must name its output columns such as
            // DocStatusDesc or DocItemID.
            string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out sqlParam);

            _qSP.Append(_query);
            if (_whereClauses.Count > 0)
            {
                _qSP.Append(strPredicate1);
            }

            _res = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);
            return _res;
        }

        /// <summary>
        /// Works like PDSFILOREMINDERALLOC but collects CustPONumber and InvoiceNumber, each read
        /// only when the header table has that column and NULL otherwise, with no status or
        /// allocation joins.
        /// </summary>
        public List<Dictionary<string, object>> PDSDOCREFALLOC(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            List<Dictionary<string, object>> _res = new List<Dictionary<string, object>>();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            string _qDescription = string.Empty;

            StringBuilder _qSP = new StringBuilder();

            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);
            string _now = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            string schema = dataConfig.DatabaseType.ToString();
            string withNoLock = " WITH (nolock)";
            if (schema != "SQLServer")
            {
                withNoLock = "";
            }
            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };



            // Columns are appended in the order of @headerTableContent, as INSERT ... EXECUTE
            // requires; the optional columns use the same INFORMATION_SCHEMA test as CompanyID.
            string _query =
            " DECLARE @headerTableList AS TABLE " +
            "( " +
            "RowID VARCHAR(5) " +
            ", TransType VARCHAR(50) " +
            ", TableName VARCHAR(50) " +
            ") " +
            "INSERT INTO @headerTableList " +
            "SELECT DISTINCT " +
            "ROW_NUMBER() OVER ( ORDER BY TransType, TableName ASC ) AS RowID " +
            "  , TransType " +
            "  , TableName " +
            "FROM    dbo.PCMBSTRANSHEADER " +

            "DECLARE @headerTableContent AS TABLE " +
            "( " +
            "TransType VARCHAR(50) " +
            ", DocType VARCHAR(50) " +
            ", DocNo VARCHAR(50) " +
            ", DocDate VARCHAR(50) " +
            ", CompanyID VARCHAR(50) " +
            ", BusinessUnit VARCHAR(50) " +
            ", CustPONumber VARCHAR(50) " +
            ", InvoiceNumber VARCHAR(50) " +
            ") " +

            "DECLARE @count INT = 1 " +

            "DECLARE @tableCount INT = (SELECT COUNT(TransType) FROM @headerTableList) " +

            "DECLARE @sqlstring VARCHAR(MAX) = '' " +

            "DECLARE @where VARCHAR(MAX) = '' " +


            "WHILE @count <= @tableCount " +
            "BEGIN " +
            "DECLARE @eachTable VARCHAR(MAX) " +
            "SET @eachTable = (SELECT TableName FROM @headerTableList WHERE RowID = @count) " +

            "DECLARE @eachTransType VARCHAR(MAX) " +
            "SET @eachTransType = (SELECT TransType FROM @headerTableList WHERE RowID = @count) " +

            "IF @eachTransType = 'FIN' " +
            "BEGIN " +
            "SET @where = 'WHERE DocNo IN ( SELECT DISTINCT DocNo FROM PTRFINANCEITEM WITH ( NOLOCK ) WHERE ( ItemStatus = ''0'' OR ItemStatus = ''1'' ) )' " +
            "END " +
            "ELSE  " +
            "BEGIN " +
            "SET @where = '' " +
            "END " +

            "SET @sqlstring =   " +
            "'SELECT ''' + @eachTransType + ''' " +
            ", DocType " +
            ", DocNo " +
            ", DocDate " +
            ", ' + " + @"
            (
                CASE WHEN EXISTS ( SELECT NULL FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'CompanyID' AND TABLE_NAME = @eachTable ) THEN 'CompanyID' ELSE 'NULL AS CompanyID' END
            )
            + ' " +
            ", ' + " + @"
            (
                CASE WHEN EXISTS ( SELECT NULL FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'BusinessUnit' AND TABLE_NAME = @eachTable ) THEN 'BusinessUnit' ELSE 'NULL AS BusinessUnit' END
            )
            + ' " +
             ", ' + " + @"
            (
                CASE WHEN EXISTS ( SELECT NULL FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'CustPONumber' AND TABLE_NAME = @eachTable ) THEN 'CustPONumber' ELSE 'NULL AS CustPONumber' END
            )
            + ' " +
             ", ' + " + @"
            (
                CASE WHEN EXISTS ( SELECT NULL FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'InvoiceNumber' AND TABLE_NAME = @eachTable ) THEN 'InvoiceNumber' ELSE 'NULL AS InvoiceNumber' END
            )
            + ' " +
            "FROM ' + @eachTable + ' WITH (NOLOCK)' + @where " +

            "PRINT (@sqlstring) " +

            "INSERT INTO @headerTableContent " +
            "EXECUTE(@sqlstring) " +

            "SET @count = @count + 1 " +
            "END " +

            "SELECT * FROM " +
            "(SELECT  ref.TransType " +
                        ",ref.DocType " +
                        ", ref.TransTypeRef " +
                        ",ref.DocTypeRef " +
                        ",docdata.DocNo " +
                        ",docdata.DocDate " +
                        ", docdata.CompanyID " +
                        ", docdata.BusinessUnit " +
                        ", docdata.CustPONumber " +
                        ", docdata.InvoiceNumber " +
            "FROM      PCMBSDOCREF ref WITH (NOLOCK)  " +
                        "INNER JOIN ( SELECT * FROM @headerTableContent ) AS docdata ON ref.TransTypeRef = docdata.TransType " +
                                                                                    "AND ref.DocTypeRef = docdata.DocType  "+
                    ") " +
                    "AS tbl2 ";

            string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out sqlParam);

            _qSP.Append(_query);
            if (_whereClauses.Count > 0)
            {
                _qSP.Append(strPredicate1);
            }

            _res = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);
            return _res;
        }

        /// <summary>
        /// Works like PDSFILOREMINDERPAYTERM, with ExternalID read from every header table and no
        /// status or create columns; where clauses filter alias tbl2.
        /// </summary>
        public List<Dictionary<string, object>> PDSDOCREFPAYTERM(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            List<Dictionary<string, object>> _res = new List<Dictionary<string, object>>();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            string _qDescription = string.Empty;

            StringBuilder _qSP = new StringBuilder();

            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);
            string _now = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            string schema = dataConfig.DatabaseType.ToString();
            string withNoLock = " WITH (nolock)";
            if (schema != "SQLServer")
            {
                withNoLock = "";
            }
            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };



            // ExternalID is read unconditionally, so every header table listed in PCMBSTRANSHEADER
            // must have that column or its dynamic SELECT fails; the pay term columns come last to
            // match the table variable.
            string _query =
            " DECLARE @headerTableList AS TABLE " +
            "( " +
            "RowID VARCHAR(5) " +
            ", TransType VARCHAR(50) " +
            ", TableName VARCHAR(50) " +
            ") " +
            "INSERT INTO @headerTableList " +
            "SELECT DISTINCT " +
            "ROW_NUMBER() OVER ( ORDER BY TransType, TableName ASC ) AS RowID " +
            "  , TransType " +
            "  , TableName " +
            "FROM    dbo.PCMBSTRANSHEADER " +

            "DECLARE @headerTableContent AS TABLE " +
            "( " +
            "TransType VARCHAR(50) " +
            ", DocType VARCHAR(50) " +
            ", DocNo VARCHAR(50) " +
            ", DocDate VARCHAR(50) " +
            ", ExternalID VARCHAR(50) " +
            ", CompanyID VARCHAR(50) " +
            ", BusinessUnit VARCHAR(50) " +
            ", Description VARCHAR(50) " +
            ", DocItemID VARCHAR(50) " +
            ") " +

            "DECLARE @count INT = 1 " +

            "DECLARE @tableCount INT = (SELECT COUNT(TransType) FROM @headerTableList) " +

            "DECLARE @sqlstring VARCHAR(MAX) = '' " +

            "DECLARE @where VARCHAR(MAX) = '' " +
            "DECLARE @paytermdesc VARCHAR(MAX) = '' " +


            "WHILE @count <= @tableCount " +
            "BEGIN " +
            "DECLARE @eachTable VARCHAR(MAX) " +
            "SET @eachTable = (SELECT TableName FROM @headerTableList WHERE RowID = @count) " +

            "DECLARE @eachTransType VARCHAR(MAX) " +
            "SET @eachTransType = (SELECT TransType FROM @headerTableList WHERE RowID = @count) " +

            "IF @eachTransType = 'FIN' " +
            "BEGIN " +
            "SET @paytermdesc = ''''', ''''' " +
            "SET @where = 'WHERE ' + @eachTable + '.DocNo IN ( SELECT DISTINCT DocNo FROM PTRFINANCEITEM WITH ( NOLOCK ) WHERE ( ItemStatus = ''0'' OR ItemStatus = ''1'' ) )' " +
            "END " +
            "ELSE IF @eachTransType = 'SLS' " +
            "BEGIN " +
            "SET @paytermdesc = 'slsPay.Description, slsPay.DocItemID' " +
            "SET @where = 'INNER JOIN dbo.PTRSALESPAYTERM slsPay WITH ( NOLOCK ) ON ' + @eachTable + '.DocNo = slsPay.DocNo AND slsPay.Status = ''0''' " +
            "END " +
            "ELSE  " +
            "BEGIN " +
            "SET @paytermdesc = ''''', ''''' " +
            "SET @where = '' " +
            "END " +

            "SET @sqlstring =   " +
            "'SELECT ''' + @eachTransType + ''' " +
            ", ' + @eachTable + '.DocType " +
            ", ' + @eachTable + '.DocNo " +
            ", ' + @eachTable + '.DocDate " +
            ", ' + @eachTable + '.ExternalID " +
            ", ' + " + @"
            (
                CASE WHEN EXISTS ( SELECT NULL FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'CompanyID' AND TABLE_NAME = @eachTable ) THEN '' + @eachTable + '.CompanyID' ELSE 'NULL AS CompanyID' END
            )
            + ' " +
            ", ' + " + @"
            (
                CASE WHEN EXISTS ( SELECT NULL FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'BusinessUnit' AND TABLE_NAME = @eachTable ) THEN '' + @eachTable + '.BusinessUnit' ELSE 'NULL AS BusinessUnit' END
            )
            + '"+
             ", ' + @paytermdesc + ' "+
            "FROM ' + @eachTable + ' WITH (NOLOCK) ' + @where " +

            "PRINT (@sqlstring) " +

            "INSERT INTO @headerTableContent " +
            "EXECUTE(@sqlstring) " +

            "SET @count = @count + 1 " +
            "END " +

            "SELECT * FROM " +
            "(SELECT  ref.TransType " +
                        ",ref.DocType " +
                        ", ref.TransTypeRef " +
                        ",ref.DocTypeRef " +
                        ",docdata.DocNo " +
                        ",docdata.DocDate " +
                        ", docdata.CompanyID " +
                        ", docdata.BusinessUnit " +
                        ",docdata.Description " +
                        ",docdata.DocItemID" +
                        ", docdata.ExternalID " +
            "FROM      PCMBSDOCREF ref WITH (NOLOCK)  " +
                        "INNER JOIN ( SELECT * FROM @headerTableContent ) AS docdata ON ref.TransTypeRef = docdata.TransType " +
                                                                                    "AND ref.DocTypeRef = docdata.DocType  "+
                    ") " +
                    "AS tbl2 ";

            string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out sqlParam);

            _qSP.Append(_query);
            if (_whereClauses.Count > 0)
            {
                _qSP.Append(strPredicate1);
            }

            _res = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);
            return _res;
        }

        /// <summary>
        /// Distinct sales headers that have at least one pay term with Status '0', with the header
        /// DocNo as DocIDRef and its description as DescriptionRef.
        /// </summary>
        public List<Dictionary<string, object>> PDSDOCREFESS(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            List<Dictionary<string, object>> _res = new List<Dictionary<string, object>>();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            string _qDescription = string.Empty;

            StringBuilder _qSP = new StringBuilder();

            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);
            string _now = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            string schema = dataConfig.DatabaseType.ToString();
            string withNoLock = " WITH (nolock)";
            if (schema != "SQLServer")
            {
                withNoLock = "";
            }
            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };

            string _query = string.Concat(
                                " SELECT  *", 
                                " FROM    ( SELECT DISTINCT", 
                                " slsHead.DocNo AS DocIDRef ,", 
                                 "slsHead.DocType ,", 
                                "slsHead.DocTypeRef ,", 
                               "slsHead.TransTypeRef ,", 
                               "slsHead.Description AS DescriptionRef ", 
                                "FROM      dbo.PTRSALESHEADER slsHead ", withNoLock, 
                                " INNER JOIN dbo.PTRSALESPAYTERM slsPay ", withNoLock, " ON slsHead.DocNo = slsPay.DocNo", 
                                                              " AND slsPay.Status = '0'", 
                              " ) AS tblResult ");

            string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out sqlParam);

            _qSP.Append(_query);
            if (_whereClauses.Count > 0)
            {
                _qSP.Append(strPredicate1);
            }

            _res = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);
            return _res;
        }

        /// <summary>
        /// Reserves the next number of the PMDMAT0001 counter in PCMBSENTERPRISENUMBERDOC and
        /// returns it as NextID.
        /// </summary>
        public List<Dictionary<string, object>> PDSGENMAT(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            List<Dictionary<string, object>> _res = new List<Dictionary<string, object>>();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            string _qDescription = string.Empty;

            StringBuilder _qSP = new StringBuilder();

            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);
            string _now = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            string schema = dataConfig.DatabaseType.ToString();
            string withNoLock = " WITH (nolock)";
            if (schema != "SQLServer")
            {
                withNoLock = "";
            }
            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };

            // Inside one transaction, the UPDLOCK read holds the counter row until COMMIT, so a
            // concurrent caller waits instead of reading the same value. The number is zero-padded
            // to eight digits, so a CurrentID of 41 gives 42 and then 00000042. Without a counter
            // row @currentID is NULL, ISNULL turns it into '', the result is 00000000 and the
            // UPDATE changes nothing. Past eight digits, RIGHT keeps the last eight.
            string _query =
            " BEGIN TRANSACTION " +
            " DECLARE @currentID VARCHAR(9)= ( SELECT CurrentID + 1 " +
                                        "FROM   dbo.PCMBSENTERPRISENUMBERDOC WITH (UPDLOCK) " +
                                        "WHERE  TableName = 'PMDMAT0001' " +
                                      ")" +
             " DECLARE @NextID VARCHAR(9)= (SELECT  RIGHT('00000000' + ISNULL(@currentID, ''), 8)) " +

            "UPDATE PCMBSENTERPRISENUMBERDOC SET CurrentID = @NextID WHERE TableName = 'PMDMAT0001' " +
            " COMMIT TRANSACTION " +
            " SELECT @NextID AS NextID ";

            string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out sqlParam);

            _qSP.Append(_query);
            if (_whereClauses.Count > 0)
            {
                _qSP.Append(strPredicate1);
            }

            _res = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);

            return _res;

        }
        /// <summary>
        /// Reserves the next number from WIZCATNUM for the employee type given as the whole params
        /// string, with the same locking, padding and missing-row behaviour as PDSGENMAT.
        /// </summary>
        public List<Dictionary<string, object>> PDSGENWIZCATNUM(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            List<Dictionary<string, object>> _res = new List<Dictionary<string, object>>();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            _whereClauses = DictionaryData.Instance.GetWhereClauseByString(_params);
            string _qDescription = string.Empty;

            StringBuilder _qSP = new StringBuilder();

            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);
            string _now = DateConverter.Instance.DatetimeToDateStrDB8(DateTime.Now);
            string schema = dataConfig.DatabaseType.ToString();
            string withNoLock = " WITH (nolock)";
            if (schema != "SQLServer")
            {
                withNoLock = "";
            }
            DbParameter[] sqlParam = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };

            // The employee type is escaped into a VARCHAR(3) variable, so only its first three
            // characters select the counter row.
            string _query =
            " DECLARE @EmployeeType VARCHAR(3)= '" + EscapeSqlLiteral(_params) + "' " +
            " BEGIN TRANSACTION " +
            " DECLARE @currentID VARCHAR(9)= ( SELECT LastID + 1 " +
                                        "FROM   dbo.WIZCATNUM WITH (UPDLOCK) " +
                                        "WHERE  EmployeeType = @EmployeeType " +
                                      ") " +
             "DECLARE @NextID VARCHAR(9)= ( SELECT    RIGHT('00000000' + ISNULL(@currentID, ''), 8) " +
                                  ") " +
            "UPDATE  WIZCATNUM " +
            "SET     LastID = @NextID " +
            "WHERE   EmployeeType = @EmployeeType " +
            " COMMIT TRANSACTION " +
            " SELECT @NextID AS NextID ";

            string strPredicate1 = _dbIris.ConstructSQLQueryWhereClause(_whereClauses, out sqlParam);

            _qSP.Append(_query);
            if (_whereClauses.Count > 0)
            {
                _qSP.Append(strPredicate1);
            }

            _res = dbAccess.ExecuteToDictionary(sqlParam, ref retVal, _qSP.ToString(), ref _qDescription);
            return _res;
        }

        /// <summary>
        /// Lists finance documents with DocStatus '1', with their debit and credit totals, for a
        /// creation date window, a posting date window, a company and a document type. The params
        /// are positional: six comma-separated values, where fewer than six throws
        /// IndexOutOfRangeException and no value may contain a comma.
        /// </summary>
        public List<Dictionary<string, object>> PDSFILOMASSPOSTING(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();
            string _qDescription = string.Empty;
            List<WhereClause> _whereClauses = new List<WhereClause>();
            List<Dictionary<string, object>> _result = new List<Dictionary<string, object>>();
            string[] _paramsSplit = _params.Split(',');//0=StartDate,1=EndDate,2=PostingDateFrom,3=PostingDateTo,4=CompanyID,5=DocType

            // An empty company or document type matches all. Each date window starts wide, from
            // 19000101 to 99991231; a non-empty start replaces the lower bound, and the end
            // replaces the upper bound only when a start was also given, so an end without a start
            // is ignored. The creation window compares the first eight characters of CreateDate.
            // The LEFT JOIN keeps documents without items, and ISNULL shows their totals as 0.
            string _query =
                " DECLARE @StartDate VARCHAR(8) = '" + EscapeSqlLiteral(_paramsSplit[0]) + "' " +
                " DECLARE @EndDate VARCHAR(8) = '" + EscapeSqlLiteral(_paramsSplit[1]) + "' " +
                " DECLARE @PostingDateFrom VARCHAR(8) = '" + EscapeSqlLiteral(_paramsSplit[2]) + "' " +
                " DECLARE @PostingDateTo VARCHAR(8) = '" + EscapeSqlLiteral(_paramsSplit[3]) + "' " +
                " DECLARE @CompanyID VARCHAR(10) = '" + EscapeSqlLiteral(_paramsSplit[4]) + "' " +
                " DECLARE @DocType VARCHAR(10) = '" + EscapeSqlLiteral(_paramsSplit[5]) + "' " +

                "       DECLARE @DateMin VARCHAR(20) = '19000101' " +
                " DECLARE @DateMax VARCHAR(20) = '99991231' " +

                "       IF ( @StartDate <> '' ) " +
                "     BEGIN " +
                "          SET @DateMin = @StartDate " +
                "         IF ( @EndDate <> '' ) " +
                "             BEGIN " +
                "                 SET @DateMax = @EndDate " +
                "             END " +
                "     END " +
                
                "       DECLARE @DateMinPost VARCHAR(20) = '19000101' " +
                " DECLARE @DateMaxPost VARCHAR(20) = '99991231' " +

                "       IF ( @PostingDateFrom <> '' ) " +
                "     BEGIN " +
                "          SET @DateMinPost = @PostingDateFrom " +
                "         IF ( @PostingDateTo <> '' ) " +
                "             BEGIN " +
                "                 SET @DateMaxPost = @PostingDateTo " +
                "             END " +
                "     END " +
                
                "       SELECT  head.DocNo , " +
                "         head.DocType , " +
                "         head.Description , " +
                "         ISNULL(SUM(item.AmountDebet), '0') AS TotalDebet , " +
                "         ISNULL(SUM(item.AmountCredit), '0') AS TotalCredit , " +
                "         head.DocDate , " +
                "         head.PostingDate " +
                " FROM    dbo.PTRFINANCEHEAD head " +
                 "         LEFT JOIN dbo.PTRFINANCEITEM item ON item.DocNo = head.DocNo " +
                " WHERE   head.DocStatus = '1' " +
                         "AND ( head.CompanyID = @CompanyID " +
                              "OR @CompanyID = '' " +
                             ") " +
                         "AND ( head.DocType = @DocType " +
                               "OR @DocType = '' " +
                             ") " +
                         "AND head.PostingDate >= @DateMinPost " +
        "AND head.PostingDate <= @DateMaxPost " +
                "AND ( LEFT(head.CreateDate, 8) >= @DateMin ) " +
                "AND ( LEFT(head.CreateDate, 8) <= @DateMax ) " +
                " GROUP BY head.DocNo , " +
                "         head.DocType , " +
                "         head.Description , " +
                "         head.DocDate , " +
                "         head.PostingDate ";

            // Returns the empty list when nothing matches, else the grouped rows.
            var _resultMassPosting = _dbIris.GetDataDictionaryByQuery(_query, out _qDescription);
            if (_resultMassPosting.Count() > 0)
            {
                _result = _resultMassPosting.ToList();
            }

            return _result;
        }

        /// <summary>
        /// Returns every mass posting log header row, highest ID first.
        /// </summary>
        public IEnumerable<Dictionary<string, object>> PDSFILOLOGHEADER(string _params)
        {
            IDatabase _dbIris = DatabaseFactory.Create();

            List<Dictionary<string, object>> _res = new List<Dictionary<string, object>>();
            StringBuilder _qSP = new StringBuilder();
            List<WhereClause> _whereClauses = new List<WhereClause>();
            string _qDescription = string.Empty;
            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            DbAccess dbAccess = new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password);
            DbParameter[] param = new DbParameter[] { };
            DbParameter[] retVal = new DbParameter[] { };
            string withNoLock = " WITH (NOLOCK) ";
            string _query = string.Format(
                           "SELECT *" +
                           " FROM CFILOMASSPOSTLOGHEADER " + withNoLock +
                          " ORDER BY ID DESC " +
                             "",
                        _params);
            _qSP.Append(_query);

            _res = dbAccess.ExecuteToDictionary(param, ref retVal, _qSP.ToString(), ref _qDescription);

            return _res;

        }

    }
}
