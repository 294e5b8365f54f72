using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using log4net;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.DB
{
    /// <summary>
    /// ADO.NET helpers that work with any connection type
    /// </summary>
    [ComVisible(true)]
    public static class MITEBEX_UtilsDB
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_UtilsDB));

        /// <summary>
        /// Creates a new, closed connection of the given type for the given connection string
        /// </summary>
        public static IDbConnection GetNewConnection(Type connectionType, string connectionString)
        {
            if (connectionType == null)
            {
                throw new MITEBEX_ArgumentNullException(2101, "connectionType", "Cannot create a connection of a null type");
            }
            if (!typeof(IDbConnection).IsAssignableFrom(connectionType))
            {
                throw new MITEBEX_ArgumentException(2102, "The type '" + connectionType + "' is not a " + typeof(IDbConnection), "connectionType");
            }
            IDbConnection cnn = (IDbConnection)Activator.CreateInstance(connectionType);
            cnn.ConnectionString = connectionString;
            return cnn;
        }

        public static IDbCommand CreateCommand(IDbConnection cnn, string commandText)
        {
            if (cnn == null)
            {
                throw new MITEBEX_ArgumentNullException(2103, "cnn", "Cannot create a command on a null connection");
            }
            IDbCommand cmd = cnn.CreateCommand();
            cmd.CommandText = commandText;
            return cmd;
        }

        /// <summary>
        /// Adds one input parameter for each pair; a null value is sent as DBNull
        /// </summary>
        public static void AddParameters(IDbCommand cmd, IDictionary<string, object> parameters)
        {
            if (parameters == null)
            {
                return;
            }
            foreach (KeyValuePair<string, object> pair in parameters)
            {
                IDbDataParameter p = cmd.CreateParameter();
                p.ParameterName = pair.Key;
                p.Value = pair.Value ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
        }

        public static IDbDataParameter AddParameter(IDbCommand cmd, string name, DbType type, ParameterDirection direction, object value)
        {
            IDbDataParameter p = cmd.CreateParameter();
            p.ParameterName = name;
            p.DbType = type;
            p.Direction = direction;
            p.Value = value ?? DBNull.Value;
            cmd.Parameters.Add(p);
            return p;
        }

        /// <summary>
        /// Adds a parameter without a value and with the given size, e.g. a string output parameter
        /// </summary>
        public static IDbDataParameter AddParameter(IDbCommand cmd, string name, DbType type, ParameterDirection direction, int size)
        {
            IDbDataParameter p = cmd.CreateParameter();
            p.ParameterName = name;
            p.DbType = type;
            p.Direction = direction;
            p.Size = size;
            cmd.Parameters.Add(p);
            return p;
        }

        /// <summary>
        /// Tells whether a connection of the given type opens with the given connection string
        /// </summary>
        public static bool TestConnection(Type connectionType, string connectionString)
        {
            try
            {
                using (IDbConnection cnn = GetNewConnection(connectionType, connectionString))
                {
                    cnn.Open();
                    return true;
                }
            }
            catch (Exception ex)
            {
                _log.Warn("Connection test failed for " + connectionType, ex);
                return false;
            }
        }
    }
}
