using System;
using System.Data;
using System.Data.SqlClient;
using Due.Sys;

namespace Due.Data
{
    /// <summary>
    /// Hands out new connections from the provider it is given (the provider can be changed).
    /// </summary>
    public class Due_ConnectionManager : Due_BaseManager
    {
        private Due_IDbConnectionProvider _connectionProvider;

        public Due_ConnectionManager(Due_IDbConnectionProvider connectionProvider)
        {
            SetConnectionProvider(connectionProvider);
        }

        public void SetConnectionProvider(Due_IDbConnectionProvider connectionProvider)
        {
            if (connectionProvider == null)
            {
                throw new ArgumentNullException("connectionProvider");
            }

            _connectionProvider = connectionProvider;
        }

        /// <summary>
        /// A new, unopened connection that the caller owns.
        /// </summary>
        public IDbConnection GetNewConnection()
        {
            return _connectionProvider.GetNewConnection();
        }

        public SqlConnection GetNewSqlConnection()
        {
            return (SqlConnection)GetNewConnection();
        }
    }
}
