/*
 * Builds a new Database on each call from the data access section of the configuration. If the
 * section is missing, the as-cast gives null and the first property read throws
 * NullReferenceException.
 */
using System.Configuration;
using SoldeVex.PriveBex.Data.Access;

namespace SoldeVex.PriveBex.Data.Core
{
    public static class DatabaseFactory
    {
        /// <summary>The database of the "SolreraDataAccess" settings.</summary>
        public static IDatabase Create()
        {
            var dataConfig = ConfigurationManager.GetSection("SolreraDataAccess") as DataConfigSection;
            return new Database(new DbAccess(dataConfig.DatabaseType, dataConfig.Server, dataConfig.Database, dataConfig.User, dataConfig.Password));
        }
    }
}
