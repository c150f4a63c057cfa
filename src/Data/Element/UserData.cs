using System.Collections.Generic;
using System.Linq;
using SoldeVex.PriveBex.Data.Core;

namespace SoldeVex.PriveBex.Data.Element
{
    /// <summary>A signed-in user of the users table SUSER.</summary>
    public class UserData
    {
        public string EmployeeID { get; set; }
        public string UserName { get; set; }

        /// <summary>The user whose token it is; null when no user has that token.</summary>
        public static UserData GetByToken(string token)
        {
            var whereClauses = new List<WhereClause>();
            whereClauses.Add(new WhereClause() { FieldName = "Token", Operator = WhereClauseOperator.Equal, TargetValue = token });
            var user = DatabaseFactory.Create().GetData("SUSER", whereClauses).FirstOrDefault();
            if (user == null)
            {
                return null;
            }
            return new UserData() { EmployeeID = user["EmployeeID"].ToString(), UserName = user["UserName"].ToString() };
        }
    }
}
