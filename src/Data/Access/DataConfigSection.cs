/*
 * Exposes the application's data access section as typed properties, each read from the section by
 * its attribute name. The database type, server and database must be present, while user and
 * password may be left out.
 */
using System.Configuration;

namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>The "SolreraDataAccess" section of the application's configuration.</summary>
    public class DataConfigSection : ConfigurationSection
    {
        [ConfigurationProperty("databaseType", IsRequired = true)]
        public DatabaseType DatabaseType
        {
            // The configuration system turns the attribute text into a DatabaseType, so text that
            // names no member fails when the section is read.
            get { return (DatabaseType)this["databaseType"]; }
        }

        [ConfigurationProperty("server", IsRequired = true)]
        public string Server
        {
            get { return (string)this["server"]; }
        }

        [ConfigurationProperty("database", IsRequired = true)]
        public string Database
        {
            get { return (string)this["database"]; }
        }

        [ConfigurationProperty("user")]
        public string User
        {
            get { return (string)this["user"]; }
        }

        [ConfigurationProperty("password")]
        public string Password
        {
            get { return (string)this["password"]; }
        }
    }
}
