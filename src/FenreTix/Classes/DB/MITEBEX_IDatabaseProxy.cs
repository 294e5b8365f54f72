using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.DB
{
    /// <summary>
    /// Runs ADO.NET commands on new connections of a given connection type and connection string
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IDatabaseProxy
    {
        string ConnectionString { get; set; }

        Type ConnectionType { get; set; }

        IDbConnection GetNewConnection();

        IDbCommand CreateCommand(string command, IDictionary<string, object> parameters);

        object ExecuteScalarCommand(string command, IDictionary<string, object> parameters);

        int ExecuteNonQueryCommand(string command, IDictionary<string, object> parameters);

        IDataReader ExecuteReaderCommand(string command, IDictionary<string, object> parameters, out IDbCommand cmd, out IDbConnection conn);

        bool TestConnection();
    }
}
