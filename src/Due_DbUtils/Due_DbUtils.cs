using System;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using log4net;

namespace Due
{
    /// <summary>
    /// SQL Server connection strings and commands. In namespace Due because the namespace Due_DbUtils
    /// (its settings) would hide the class elsewhere.
    /// </summary>
    [ComVisible(true)]
    public static class Due_DbUtils
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_DbUtils));

        /// <summary>
        /// A SQL Server authenticated connection string to the server's default database.
        /// </summary>
        public static string GetNewSqlConnectionString(string server, string user, string password)
        {
            return GetNewSqlConnectionString(server, null, user, password);
        }

        public static string GetNewSqlConnectionString(string server, string database, string user, string password)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = server ?? string.Empty;
            if (!string.IsNullOrEmpty(database)) builder.InitialCatalog = database;
            builder.UserID = user ?? string.Empty;
            builder.Password = password ?? string.Empty;
            return builder.ConnectionString;
        }

        /// <summary>
        /// Splits a connection string into server, database, user and password; false when it cannot be parsed.
        /// </summary>
        public static bool TryParseSqlConnectionString(string connectionString, out string server, out string database, out string user, out string password)
        {
            server = database = user = password = null;
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                server = builder.DataSource;
                database = builder.InitialCatalog;
                user = builder.UserID;
                password = builder.Password;
                return true;
            }
            catch (Exception ex)
            {
                _log.Warn("TryParseSqlConnectionString", ex);
                return false;
            }
        }

        /// <summary>
        /// Opens the connection; false, with no exception, when it cannot.
        /// </summary>
        public static bool CheckConnectionSafe(SqlConnection connection)
        {
            try
            {
                if (connection.State != ConnectionState.Open) connection.Open();
                return true;
            }
            catch (Exception ex)
            {
                _log.Warn("CheckConnectionSafe", ex);
                return false;
            }
        }

        public static IDbDataParameter AddParameter<T>(IDbCommand command, string name, T value, DbType type)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = type;
            parameter.Value = (object)value ?? DBNull.Value;
            command.Parameters.Add(parameter);
            return parameter;
        }
    }
}
