/*
 * Runs SQL commands through fresh connections built from ConnectionType and ConnectionString,
 * which must be set before any call. The scalar and non-query calls open, use and dispose of their
 * own connection. The reader call hands its command and connection back to the caller instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using FenreTix.Classes.DB;

namespace FenreTix.Classes.DataSource
{
    [ComVisible(true)]
    public class MITEBEX_DatabaseProxy : MITEBEX_IDatabaseProxy
    {
        #region IDatabaseProxy Members

        public string ConnectionString { get; set; }

        public Type ConnectionType { get; set; }

        public IDbConnection GetNewConnection()
        {
            return (MITEBEX_UtilsDB.GetNewConnection(ConnectionType, ConnectionString));
        }

        public IDbCommand CreateCommand(string command, IDictionary<string, object> parameters)
        {
            // The command is tied to a new connection of its own, so the caller takes over both
            // the command and the connection behind it.
            IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(GetNewConnection(), command);
            MITEBEX_UtilsDB.AddParameters(cmd, parameters);
            return cmd;
        }

        public object ExecuteScalarCommand(string command, IDictionary<string, object> parameters)
        {
            using (IDbConnection cnn = GetNewConnection())
            {
                cnn.Open();
                using (IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, command))
                {
                    MITEBEX_UtilsDB.AddParameters(cmd, parameters);
                    // The value is returned from inside both using blocks, so the command and
                    // connection are disposed of right after it is read.
                    return cmd.ExecuteScalar();
                }
            }
        }

        public int ExecuteNonQueryCommand(string command, IDictionary<string, object> parameters)
        {
            using (IDbConnection cnn = GetNewConnection())
            {
                cnn.Open();
                using (IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, command))
                {
                    MITEBEX_UtilsDB.AddParameters(cmd, parameters);
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        public IDataReader ExecuteReaderCommand(string command, IDictionary<string, object> parameters,
            out IDbCommand cmd, out IDbConnection conn)
        {
            conn = GetNewConnection();
            cmd = MITEBEX_UtilsDB.CreateCommand(conn, command);
            MITEBEX_UtilsDB.AddParameters(cmd, parameters);

            conn.Open();
            // CloseConnection makes closing the returned reader close the connection as well. The
            // connection stays open until then, and the out parameters let the caller dispose of
            // the command and connection afterwards.
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }

        public bool TestConnection()
        {
            return (MITEBEX_UtilsDB.TestConnection(ConnectionType, ConnectionString));
        }

        #endregion
    }
}
