/*
 * Builds SQL Server connections for one application instance from settings stored in the registry
 * under that application's name. The name is fixed at construction. Each call to GetNewConnection
 * reads server, user and password again, so registry changes apply to the next connection.
 */
using System.Data;
using System.Data.SqlClient;
using Due.Sys;
using Due.Crypto;
using Due.Utils;
using Due_VB6BLImport.Due.Crypto;

namespace Due.Data
{
    public class Due_SqlRegistryCurrentApplicationInstanceConnectionProvider: Due_IDbConnectionProvider
    {
        /// <summary>
        /// Construct a new instance with specified settings.
        /// </summary>
        /// <param name="applicationName"></param>
        public Due_SqlRegistryCurrentApplicationInstanceConnectionProvider(string applicationName)
        {
            // Rejects a name without content up front, because every registry lookup is keyed by
            // this name.
            if (!Due_StringUtils.HasContent(applicationName))
            {
                throw new System.ArgumentException("Cannot configure without a valid application name", "applicationName");
            }

            ApplicationName = applicationName;
        }

        #region -> New

            /// <summary>
            /// Gets a brand-new sql connection object created by specifying the connection string.
            /// </summary>
            /// <returns>A brand-new Db connection object</returns>
            public IDbConnection GetNewConnection()
            {
                Due_CryptographyManager cryptographyManager =
                    Due_ManagersPool.GetManager<Due_CryptographyManager>();

                string serverName = Due_SettingsUtils.GetConfigurationValueFromRegistry(ApplicationName, "server");
                string username = Due_SettingsUtils.GetConfigurationValueFromRegistry(ApplicationName, "username");
                string pwd = Due_SettingsUtils.GetConfigurationValueFromRegistry(ApplicationName, "password");

                // The stored password is decrypted with a fixed XOR key. An empty password, or one
                // equal to the sentinel default value, is passed on as stored.
                if (pwd != "<DEFAULT_PASSWORD>" && Due_StringUtils.HasContent(pwd))
                {
                    pwd = Due_XorCryptManager.Decrypt(pwd, "<XOR_KEY>");
                }

                string sqlConnectionString = Due_DbUtils.GetNewSqlConnectionString(serverName, username, pwd);
                // The connection is returned unopened; the caller must open it and dispose of it.
                return new SqlConnection(sqlConnectionString);
            }

        #endregion

        #region -> Public?

            /// <summary>
            ///  Gets the currently configured application name;
            /// </summary>
            public string ApplicationName { get; private set; }
    
        #endregion
    }
}
