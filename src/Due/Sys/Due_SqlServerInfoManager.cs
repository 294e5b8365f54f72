/*
 * Finds which SQL Server instances can be reached and answers questions about them, such as
 * version, edition and whether they run on this machine. The manager builds SQLServerInstance
 * objects from two connection providers and from fixed default settings. It probes each by opening
 * a connection and keeps the ones that answer in AvailableInstances and in the ServerInstance,
 * PosInstance and DefaultInstance properties. Construction calls Refresh at once, so creating a
 * manager already makes connection attempts. Later queries and the demo instance choice work from
 * that list, falling back to SQLServerInexistentInstance when nothing fits.
 */
namespace Due.Sys
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Sql;
    using System.Data.SqlClient;
    using log4net;
    using Due.Data;
    using Due.Net;
    using Due.Utils;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public class Due_SqlServerInfoManager : Due_BaseManager
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof (Due_SqlServerInfoManager));

        /// <summary>
        /// Settings for the fixed instance tried by LoadDefaultInstance, independent of either
        /// connection provider.
        /// </summary>
        private static string DEFAULT_INSTANCE_SERVER_NAME = @"localhost\velrovel";
        private static string DEFAULT_INSTANCE_USER_NAME = "sa";
        private static string DEFAULT_INSTANCE_PASSWORD = "<DEFAULT_INSTANCE_PASSWORD>";
        /// <summary>
        /// Database used when a provider's connection string names none.
        /// </summary>
        private static string DEFAULT_DATABASE_NAME = "master";

        /// <summary>
        /// Either provider may be null; LoadInstanceFromConnectionProvider then returns null and
        /// that slot is skipped.
        /// </summary>
        private Due_IDbConnectionProvider serverConnectionProvider;
        private Due_IDbConnectionProvider posConnectionProvider;

        /// <summary>
        /// These properties are assigned only when an instance answers, so after a later Refresh an
        /// instance that stopped answering keeps its old value here while dropping out of
        /// AvailableInstances.
        /// </summary>
        public ISQLServerInstance DefaultInstance { get; protected set; }
        public ISQLServerInstance ServerInstance { get; protected set; }
        public ISQLServerInstance PosInstance { get; protected set; }
        public List<ISQLServerInstance> AvailableInstances { get; protected set; }

        /// <summary>
        /// Common contract for a real instance and for SQLServerInexistentInstance, so callers can
        /// query either without null checks.
        /// </summary>
        public interface ISQLServerInstance
        {
            string BuildConnectionString();

            bool IsRunning();
            bool IsInstalled();
            bool IsHostedOnThisPc();

            string GetVersion();
            string GetEdition();
            Due_SqlServerInfo GetInfo();

            bool IsAtLeastSqlServer2005();
            bool IsAtLeastSqlServer2008R2();
            bool IsSqlServer2005();
            bool IsSqlServer2008R2();
        }

        /// <summary>
        /// Keeps the four connection settings and opens a fresh connection for each check or query,
        /// so every call reflects the server's state at that moment and costs a round trip.
        /// </summary>
        public class SQLServerInstance : ISQLServerInstance
        {
            private static string DEFAULT_DATABASE_NAME = "master";

            private string _serverName;
            private string _userName;
            private string _password;
            private string _databaseName;

            public SQLServerInstance(string serverName, string userName, string password)
                : this(serverName, userName, password, DEFAULT_DATABASE_NAME)
            {}

            public SQLServerInstance(string serverName, string userName, string password, string databaseName)
            {
                this._serverName = serverName;
                this._userName = userName;
                this._password = password;
                this._databaseName = databaseName;
            }

            public string BuildConnectionString()
            {
                return Due_DbUtils.GetNewSqlConnectionString(_serverName, _databaseName, _userName, _password);
            }

            /// <summary>
            /// Any failure, from a rejected login to an unreachable host, is logged and reported as
            /// false; the connection closes when the using block ends.
            /// </summary>
            public bool IsRunning()
            {
                bool result = false;
                try
                {
                    using (SqlConnection connection = new SqlConnection(BuildConnectionString()))
                    {
                        connection.Open();
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                }

                return result;
            }

            /// <summary>
            /// A running instance counts as installed at once; otherwise the network browse results
            /// are searched for a row naming this machine and the same instance name, stopping at
            /// the first match.
            /// </summary>
            public bool IsInstalled()
            {
                bool result = IsRunning();
                if (!result)
                {
                    SqlDataSourceEnumerator.Instance.GetDataSources();
                    // The instance name is the part after the backslash: localhost\velrovel gives
                    // velrovel, and a name without a backslash gives an empty string, which
                    // matches rows whose InstanceName is null.
                    string thisInstanceName = _serverName.Contains(@"\") ? _serverName.Split('\\')[1] : string.Empty;

                    using (DataTable dataSources = SqlDataSourceEnumerator.Instance.GetDataSources())
                    {
                        for (int i = 0; i < dataSources.Rows.Count && !result; i++)
                        {
                            string serverName = dataSources.Rows[i]["ServerName"] as string;
                            string instanceName = dataSources.Rows[i]["InstanceName"] as string;

                            result = Due_NetUtils.IsCurrentPc(serverName) &&
                                string.Equals(instanceName ?? string.Empty, thisInstanceName, StringComparison.OrdinalIgnoreCase);

                            _log.Info(string.Format("{2} - Server: '{0}' Instance: '{1}'", serverName, instanceName, i));
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// Only the host part is checked, so localhost\velrovel is tested as localhost.
            /// </summary>
            public bool IsHostedOnThisPc()
            {
                string hostName = (_serverName.Contains(@"\"))
                                      ? _serverName.Split('\\')[0]
                                      : _serverName;

                return Due_NetUtils.IsCurrentPc(hostName);
            }

            /// <summary>
            /// Returns null when the connection or query fails or the result is not a string;
            /// GetVersionNumber relies on that null to report failure.
            /// </summary>
            public string GetVersion()
            {
                string result = null;
                try
                {
                    using (SqlConnection connection = new SqlConnection(BuildConnectionString()))
                    {
                        connection.Open();

                        using (SqlCommand command = connection.CreateCommand())
                        {
                            command.CommandType = CommandType.Text;
                            command.CommandText = "SELECT SERVERPROPERTY('productversion') AS Version";

                            result = command.ExecuteScalar() as string;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                }

                return result;
            }

            /// <summary>
            /// Unlike GetVersion, a failure leaves an empty string, though a non-string result
            /// still gives null.
            /// </summary>
            public string GetEdition()
            {
                string result = string.Empty;
                try
                {
                    using (SqlConnection connection = new SqlConnection(BuildConnectionString()))
                    {
                        connection.Open();

                        using (SqlCommand command = connection.CreateCommand())
                        {
                            command.CommandType = CommandType.Text;
                            command.CommandText = "SELECT SERVERPROPERTY('edition') AS Edition";

                            result = command.ExecuteScalar() as string;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                }

                return result;
            }

            /// <summary>
            /// Version and edition are asked for only when IsInstalled is true. An instance found
            /// by the browse but not running gives a null Version and an empty Edition, since both
            /// queries fail.
            /// </summary>
            public Due_SqlServerInfo GetInfo()
            {
                Due_SqlServerInfo result = new Due_SqlServerInfo();

                result.IsInstalled = IsInstalled();
                result.Version = null;
                result.Edition = null;
                if (result.IsInstalled)
                {
                    result.Version = GetVersion();
                    result.Edition = GetEdition();
                }

                return result;
            }

            /// <summary>
            /// Parses strings such as 10.50.1600.1 into Major 10, Minor 50, Build 1600; an
            /// unreachable server throws InvalidOperationException, and a malformed string makes
            /// the Version constructor throw.
            /// </summary>
            private Version GetVersionNumber()
            {
                string version = GetVersion();

                if (version == null)
                    throw new InvalidOperationException("Impossibile determinare la versione di SQL Server");

                return new Version(version);
            }

            /// <summary>
            /// 9.0.1399 or later counts, as do 9.1 and up and any major above 9; 9.0.1398 and 8.x
            /// do not.
            /// </summary>
            public bool IsAtLeastSqlServer2005()
            {
                Version ver = GetVersionNumber();

                bool is2005 = false;

                if (ver.Major >= 9)
                    if (ver.Major == 9 && ver.Minor == 0)
                        is2005 = (ver.Build >= 1399);
                    else
                        is2005 = true;
                
                return is2005;
            }

            /// <summary>
            /// 10.50 and later 10.x minors count, as does any major above 10; 10.0.1600 does not.
            /// </summary>
            public bool IsAtLeastSqlServer2008R2()
            {
                Version ver = GetVersionNumber();

                bool is2008R2 = false;

                if (ver.Major >= 10)
                    if (ver.Major == 10)
                        is2008R2 = ver.Minor >= 50;
                    else
                        is2008R2 = true;

                return is2008R2;
            }

            /// <summary>
            /// Only major 9 qualifies: 9.0 needs build 1399 or higher, while 9.1 and above count
            /// whatever the build, so 9.0.1000 is false and 9.1.5 is true.
            /// </summary>
            public bool IsSqlServer2005()
            {
                Version ver = GetVersionNumber();

                bool is2005 = false;

                if (ver.Major == 9)
                    if (ver.Minor == 0 && ver.Build >= 1399)
                        is2005 = true;
                    else
                        is2005 = ver.Minor > 0;

                return is2005;
            }

            /// <summary>
            /// True for major 10 with minor 50 or more, e.g. 10.50.1600; 11.x is false here, unlike
            /// IsAtLeastSqlServer2008R2.
            /// </summary>
            public bool IsSqlServer2008R2()
            {
                Version ver = GetVersionNumber();

                bool is2008R2 = false;

                if (ver.Major == 10)
                    is2008R2 = ver.Minor >= 50;

                return is2008R2;
            }
        }

        /// <summary>
        /// Null-object result: every check answers false and every string is empty, so callers can
        /// use it like a real instance without connecting anywhere.
        /// </summary>
        public class SQLServerInexistentInstance : ISQLServerInstance
        {
            public string BuildConnectionString()
            {
                return string.Empty;
            }

            public bool IsRunning()
            {
                return false;
            }

            public bool IsInstalled()
            {
                return false;
            }

            public bool IsHostedOnThisPc()
            {
                return false;
            }

            public string GetVersion()
            {
                return string.Empty;
            }

            public string GetEdition()
            {
                return string.Empty;
            }

            public Due_SqlServerInfo GetInfo()
            {
                Due_SqlServerInfo result = new Due_SqlServerInfo();
                result.IsInstalled = false;
                return result;
            }

            public bool IsAtLeastSqlServer2005()
            {
                return false;
            }

            public bool IsAtLeastSqlServer2008R2()
            {
                return false;
            }

            public bool IsSqlServer2005()
            {
                return false;
            }

            public bool IsSqlServer2008R2()
            {
                return false;
            }
        }

        /// <summary>
        /// Both providers are stored before Refresh runs, since loading reads them; the list is
        /// filled before the constructor returns.
        /// </summary>
        public Due_SqlServerInfoManager(Due_IDbConnectionProvider serverConnectionProvider, Due_IDbConnectionProvider posConnectionProvider)
        {
            AvailableInstances = new List<ISQLServerInstance>();

            this.serverConnectionProvider = serverConnectionProvider;
            this.posConnectionProvider = posConnectionProvider;

            Refresh();
        }

        /// <summary>
        /// Rebuilds the list in a fixed order: provider server, pos provider, then default. The
        /// same server reached through two sources appears twice, since entries are not compared.
        /// Each candidate was already probed while loading and is probed again here, so an
        /// unreachable server costs two failed attempts.
        /// </summary>
        public void LoadAvailableInstances()
        {
            AvailableInstances.Clear();

            SQLServerInstance serverConnectionInstance = LoadInstanceFromConnectionProvider(serverConnectionProvider);
            if (serverConnectionInstance != null && serverConnectionInstance.IsRunning())
            {
                ServerInstance = serverConnectionInstance;
                AvailableInstances.Add(serverConnectionInstance);
            }

            SQLServerInstance posConnectionInstance = LoadInstanceFromConnectionProvider(posConnectionProvider);
            if (posConnectionInstance!=null && posConnectionInstance.IsRunning())
            {
                PosInstance = posConnectionInstance;

                AvailableInstances.Add(posConnectionInstance);
            }

            SQLServerInstance defaultInstance = LoadDefaultInstance();
            if (defaultInstance != null)
            {
                if (defaultInstance.IsRunning())
                {
                    DefaultInstance = defaultInstance;

                    AvailableInstances.Add(defaultInstance);
                }
            }
        }

        /// <summary>
        /// Returns null rather than the instance when the fixed settings cannot open a connection.
        /// </summary>
        public SQLServerInstance LoadDefaultInstance()
        {
            SQLServerInstance newInstance = new SQLServerInstance(DEFAULT_INSTANCE_SERVER_NAME, DEFAULT_INSTANCE_USER_NAME, DEFAULT_INSTANCE_PASSWORD);
            if (newInstance.IsRunning())
                return newInstance;

            return null;
        }

        /// <summary>
        /// Turns a provider's connection string into an instance and keeps it only if it answers. A
        /// null provider, an unparseable string or any exception gives null.
        /// </summary>
        public SQLServerInstance LoadInstanceFromConnectionProvider(Due_IDbConnectionProvider connectionProvider)
        {
            if (connectionProvider==null)
                return null;

            SQLServerInstance result = null;

            SqlConnection connection;

            string serverName;
            string databaseName;
            string userName;
            string password;
            
            try
            {
                // The as cast gives null for other connection types; reading ConnectionString then
                // throws, and the catch turns that into null.
                connection = connectionProvider.GetNewConnection() as SqlConnection;
                if (Due_DbUtils.TryParseSqlConnectionString(connection.ConnectionString, out serverName, out databaseName, out userName, out password))
                {
                    // A connection string naming only a server and login falls back to master as
                    // the database.
                    if (!Due_StringUtils.HasContent(databaseName))
                        databaseName = DEFAULT_DATABASE_NAME;

                    SQLServerInstance instance = new SQLServerInstance(serverName, userName, password, databaseName);

                    if (instance!=null)
                        if (instance.IsRunning())
                            result = instance; 
                }
            }
            catch
            { 
                result = null;
            }

            return result;
        }

        public bool IsThereAnyAvailableInstance()
        {
            return (AvailableInstances.Count > 0);
        }

        public bool IsAnyAvailableInstanceHostedOnThisPc()
        {
            return (AllAvailableInstancesHostedOnThisPC().Count > 0);
        }

        /// <summary>
        /// Each call rechecks every entry's host and returns a new list, so the caller may change
        /// it freely.
        /// </summary>
        public List<ISQLServerInstance> AllAvailableInstancesHostedOnThisPC()
        {
            List<ISQLServerInstance> result = new List<ISQLServerInstance>();

            for (int i = 0; i < AvailableInstances.Count; i++)
            {
                ISQLServerInstance instance = AvailableInstances[i];

                if (instance.IsHostedOnThisPc())
                    result.Add(instance);
            }

            return result;
        }

        /// <summary>
        /// Stops at the first local instance that qualifies; a failed version lookup throws
        /// InvalidOperationException out of this method instead of counting as false.
        /// </summary>
        public bool IsAnyLocalhostedInstanceAtLeast2005Version()
        {
            bool result = false;

            List<ISQLServerInstance> localInstances = AllAvailableInstancesHostedOnThisPC();
            for (int i = 0; i < localInstances.Count && !result; i++)
            {
                ISQLServerInstance instance = localInstances[i];

                result = instance.IsAtLeastSqlServer2005();
            }

            return result;
        }

        /// <summary>
        /// Same scan with the 2008 R2 threshold, e.g. a local 10.50.x instance makes it true.
        /// </summary>
        public bool IsAnyLocalhostedInstanceAtLeast2008R2Version()
        {
            bool result = false;

            List<ISQLServerInstance> localInstances = AllAvailableInstancesHostedOnThisPC();
            for (int i = 0; i < localInstances.Count && !result; i++)
            {
                ISQLServerInstance instance = localInstances[i];

                result = instance.IsAtLeastSqlServer2008R2();
            }

            return result;
        }

        #region Base Manager

        /// <summary>
        /// Only reloads the instance list; servers that start or stop afterwards show up only after
        /// the next Refresh.
        /// </summary>
        public void Refresh()
        {
            LoadAvailableInstances();
        }

        #endregion

        #region Demo

        /// <summary>
        /// Prefers the provider server instance, then the default one, each only if it still
        /// answers and runs on this machine; the pos instance is never chosen.
        /// </summary>
        public ISQLServerInstance GetInstanceForDemoInstallation()
        {
            ISQLServerInstance instance = ServerInstance;

            if (instance!=null)
                if(instance.IsRunning() && instance.IsHostedOnThisPc())
                    return instance;

            instance = DefaultInstance;
            if (instance != null)
                if (instance.IsRunning() && instance.IsHostedOnThisPc())
                    return instance;

            // Returning a new SQLServerInexistentInstance instead of null lets callers detect the
            // no-instance case through IsInstalled or IsRunning returning false.
            return new SQLServerInexistentInstance();
        }

        #endregion
    }
}
