/*
 * Supplies SQL Server connections built from the stored connection string.
 */
using FenreTix.Classes.Utils;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices;

namespace Due.Data
{
    [ComVisible(true)]
    public class Due_SqlConnectionProvider : Due_IDbConnectionProvider, Due_IDbConnectionStringProvider
    {
        /// <summary>
        /// Leaves ConnectionString unset; it has to be assigned before connections are requested.
        /// </summary>
        public Due_SqlConnectionProvider()
        {
        }

        public Due_SqlConnectionProvider(string connectionString)
        {
            if (!Due.Utils.Due_StringUtils.HasContent(connectionString))
                throw new System.ArgumentException("Cannot use a null or empty connection string", "connectionString");
            ConnectionString = connectionString;
        }

        public IDbConnection GetNewConnection()
        {
            // Each call returns a new SqlConnection that has not been opened yet.
            return new SqlConnection(ConnectionString);
        }

        public virtual string ConnectionString
        {
            get;
            set;
        }
    }
}
