using MIROLIX.Flux.Result;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Configuration;

namespace MIROLIX.Core
{
    /// <summary>
    /// Base of the data-access classes: opens the Database of the connection string named in the
    /// calling program's config file, and keeps the outcome of the last call in Result.
    /// </summary>
    public class CommonDataAccess
    {
        protected DatabaseAccess wdba;

        public FluxResult Result { get; protected set; }

        public CommonDataAccess(string connectionName)
        {
            wdba = new DatabaseAccess(ConfigurationManager.ConnectionStrings[connectionName].ConnectionString);
        }
    }

    /// <summary>
    /// Holds the Database that the data-access classes run their procedures on.
    /// </summary>
    public class DatabaseAccess
    {
        public Database Database { get; }

        public DatabaseAccess(string connectionString)
        {
            Database = new Database(connectionString);
        }
    }
}
