/*
 * Holds everything a run shares: the managers and settings given at construction, the values that
 * steps hand to each other, and the handler delegates that workflows and steps raise. It answers
 * questions about the product through the auto-discovering manager. It also queries the company
 * database server for connectivity, for identity columns running out of values and for database
 * files near their size cap. All of those queries go through OpenCompanyDbConnection, which turns
 * any failure into NoConnectionException. The executable name found at construction is kept to
 * detect, later in the run, that it was renamed. The names of the last downloaded side tools
 * persist in the registry across runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Due.ApplicationInfo;
using Due.BootStrapper;
using Due.Compression;
using Due.Data;
using Due.DemoManagement;
using Due.Events;
using Due.Sys;
using Due.Utils;
using DueApplicationInstaller.Due.ApplicationInstaller;
using log4net;

namespace Due.ApplicationInstaller
{
    /// <summary>
    /// The context the BootStrapper builds for a run. The names of the last downloaded side tools
    /// are kept in the registry; the space checks query the company database server.
    /// </summary>
    public class Due_AI_Context : Due_AI_IContext
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_Context));

        private const string SETTINGS_APPLICATION = "ApplicationInstaller";

        /// <summary>Identity columns with no more than this share of their values left are reported.</summary>
        private const double TABLE_SPACE_ALERT_THRESHOLD = 0.04;

        /// <summary>
        /// Captured once in the constructor; it is null when the executable was missing then, which
        /// makes HasChangedExeName false for the whole run.
        /// </summary>
        private readonly string _startupExecutableName;

        public Due_AI_Context(
            Due_UpgradeHandler upgradeHandler,
            Due_ConnectionManager connectionManager,
            Due_SqlServerBackupRestoreManager backupRestoreManager,
            Due_SqlScriptsManager sqlScriptsManager,
            Due_CompressionManager compressionManager,
            Due_SoftwareInstanceInfoManager softwareInstanceInfoManager,
            AutoDiscoveringSoftwareInfoManager dueInfoManager,
            bool isCurrentPcTheCompanyDatabasesServer,
            Regex[] directoriesNotBackupedRegex,
            Regex[] filesNotBackupedRegex,
            string backupDatabasesPattern,
            string databaseToUpdateConnStr,
            Due_UpgradeHandler.DbType? typeOfDatabaseToUpdate,
            Due_SqlServerInfoManager sqlServerInfoManager)
        {
            UpgradeHandler = upgradeHandler;
            ConnectionManager = connectionManager;
            BackupRestoreManager = backupRestoreManager;
            SqlScriptsManager = sqlScriptsManager;
            CompressionManager = compressionManager;
            SoftwareInstanceInfoManager = softwareInstanceInfoManager;
            DueInfoManager = dueInfoManager;
            IsCurrentPcTheCompanyDatabasesServer = isCurrentPcTheCompanyDatabasesServer;
            DirectoriesNotBackupedRegex = directoriesNotBackupedRegex;
            FilesNotBackupedRegex = filesNotBackupedRegex;
            BackupDatabasesPattern = backupDatabasesPattern;
            DatabaseToUpdateConnStr = databaseToUpdateConnStr;
            TypeOfDatabaseToUpdate = typeOfDatabaseToUpdate;

            // Must come after DueInfoManager is assigned, because ProductExecutableFile reads it;
            // with a null manager the name stays null.
            FileInfo exe = ProductExecutableFile;
            _startupExecutableName = exe == null ? null : exe.Name;
        }

        #region Managers

        public Due_UpgradeHandler UpgradeHandler { get; private set; }
        public Due_ConnectionManager ConnectionManager { get; private set; }
        public Due_SqlServerBackupRestoreManager BackupRestoreManager { get; private set; }
        public Due_SqlScriptsManager SqlScriptsManager { get; private set; }
        public Due_CompressionManager CompressionManager { get; private set; }
        public Due_SoftwareInstanceInfoManager SoftwareInstanceInfoManager { get; private set; }
        public AutoDiscoveringSoftwareInfoManager DueInfoManager { get; private set; }

        #endregion

        #region Settings

        /// <summary>
        /// The product executable, or null when it is not on this PC.
        /// </summary>
        public FileInfo ProductExecutableFile
        {
            get
            {
                // Rechecked on each access, so it reflects files that were added or removed during
                // the run.
                string path = DueInfoManager == null ? null : DueInfoManager.ProductExecutablePath;
                if (Due_StringUtils.HasContent(path) && File.Exists(path))
                    return new FileInfo(path);
                return null;
            }
        }

        public string DueProcessName
        {
            get { return DueInfoManager.ProductExecutableNameWithoutExtension; }
        }

        public bool IsCurrentPcTheCompanyDatabasesServer { get; private set; }
        public Regex[] DirectoriesNotBackupedRegex { get; private set; }
        public Regex[] FilesNotBackupedRegex { get; private set; }
        public string BackupDatabasesPattern { get; private set; }

        #endregion

        #region Values handed between steps

        /// <summary>
        /// Steps set and read these during the run; of this group, the constructor fills only the
        /// database-to-update connection string and type.
        /// </summary>
        public List<string> ClonedDatabases { get; set; }
        public string TargetInstanceName { get; set; }
        public string DbNameToCreate { get; set; }
        public string UserNameToCreateDb { get; set; }
        public string PasswordToCreateDb { get; set; }
        public string DatabaseToUpdateConnStr { get; set; }
        public Due_UpgradeHandler.DbType? TypeOfDatabaseToUpdate { get; set; }
        public DateTime? InstallationDate { get; set; }
        public bool UpdateFound { get; set; }
        public bool DownloadPerformed { get; set; }
        public bool SimulationOutcome { get; set; }
        public bool SilentInstallation { get; set; }
        public bool IsAlwaysBackup { get; set; }
        public bool IsCloseAllProcessAutomatic { get; set; }
        public bool IsInstallationOk { get; set; }
        public List<Demo> AvailableDemos { get; set; }
        public int IdDelSoftwareDaInstallare { get; set; }
        public string NomeDelSoftwareDaInstallare { get; set; }
        public string VersioneDelSoftwareDaInstallare { get; set; }
        public bool WantToInstallDemo { get; set; }

        #endregion

        #region Product

        public string GetCurrentSoftwareVersion()
        {
            return DueInfoManager.GetProductVersion();
        }

        /// <summary>
        /// True when the product executable found now is named differently from the one found when
        /// the run started, as after an update that renames it.
        /// </summary>
        public bool HasChangedExeName()
        {
            FileInfo exe = ProductExecutableFile;
            // Compared case-insensitively, as Windows file names are. The result is false when
            // either name is unknown, for instance when the executable was missing at start or is
            // missing now.
            return _startupExecutableName != null && exe != null
                && !string.Equals(_startupExecutableName, exe.Name, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Company database server

        public bool IsCompanyDbServerConfigured()
        {
            // Configured only means that the registry holds a server value;
            // CanConnectToCompanyDbServer tests whether the server can be reached.
            return Due_StringUtils.HasContent(Due_SettingsUtils.GetConfigurationValueFromRegistry("DUE", "server"));
        }

        public bool CanConnectToCompanyDbServer()
        {
            try
            {
                // Opens the connection and disposes it at once. OpenCompanyDbConnection wraps
                // every failure into NoConnectionException, so any connection error yields false
                // here.
                using (IDbConnection connection = OpenCompanyDbConnection()) { }
                return true;
            }
            catch (NoConnectionException)
            {
                return false;
            }
        }

        /// <summary>
        /// Points the connection manager at the company database server configured in the registry.
        /// </summary>
        public void ConnectToCompanyDbServer()
        {
            // Uses the same provider type and registry section as the fallback in
            // OpenCompanyDbConnection.
            ConnectionManager.SetConnectionProvider(new Due_SqlRegistryCurrentApplicationInstanceConnectionProvider("DUE"));
        }

        /// <summary>
        /// Identity columns of the company database the registry names with no more than 4% of their values left.
        /// </summary>
        public List<OutOfSpaceTable> AlertTableOutOfSpace()
        {
            var result = new List<OutOfSpaceTable>();
            using (IDbConnection connection = OpenCompanyDbConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                // Switches to the database named by the registry setting before querying, because
                // the catalog views used below describe only the current database.
                connection.ChangeDatabase(Due_SettingsUtils.GetConfigurationValueFromRegistry("DUE", "AziendaPredefinitaPuntoCassa"));
                // Returns each table's name, its last identity value and the maximum of the
                // column's type, all as floats. Types other than tinyint, smallint and int are
                // given the bigint maximum. Columns never used have a null last_value and are
                // skipped.
                command.CommandText =
                    "SELECT t.name, " +
                    "CAST(ic.last_value AS float), " +
                    "CAST(CASE ty.name WHEN 'tinyint' THEN 255.0 WHEN 'smallint' THEN 32767.0 WHEN 'int' THEN 2147483647.0 ELSE 9223372036854775807.0 END AS float) " +
                    "FROM sys.identity_columns ic " +
                    "JOIN sys.tables t ON t.object_id = ic.object_id " +
                    "JOIN sys.types ty ON ty.user_type_id = ic.system_type_id " +
                    "WHERE ic.last_value IS NOT NULL";
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        double maxValue = reader.GetDouble(2);
                        // Share of values still free. An int column at 2,100,000,000 gives 1 -
                        // 2100000000/2147483647 ≈ 0.022, which is at most 0.04, so it is reported.
                        // A smallint column at 30,000 gives about 0.084 and is not reported.
                        double left = 1 - reader.GetDouble(1) / maxValue;
                        if (left <= TABLE_SPACE_ALERT_THRESHOLD)
                        {
                            // ActualDataValue receives the free share computed above, not the last
                            // identity value.
                            result.Add(new OutOfSpaceTable { TableName = reader.GetString(0), ActualDataValue = left, MaxDataValue = maxValue });
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Database files near their maximum size, as listed by usp_get_db_files_near_maxsize.
        /// </summary>
        public List<OutOfSpaceDB> AlertDBOutOfSpace()
        {
            var result = new List<OutOfSpaceDB>();
            using (IDbConnection connection = OpenCompanyDbConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                // Runs in the connection's default database; unlike AlertTableOutOfSpace, this
                // method makes no ChangeDatabase call.
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "usp_get_db_files_near_maxsize";
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(new OutOfSpaceDB
                        {
                            DatabaseName = Convert.ToString(reader["DatabaseName"]),
                            DbFileLogicalName = Convert.ToString(reader["DbFileLogicalName"]),
                            DbFilePhysicalPath = Convert.ToString(reader["DbFilePhysicalPath"]),
                            ActualSizeMB = Convert.ToDouble(reader["ActualSizeMB"]),
                            MaxRestrictedSizeMB = Convert.ToDouble(reader["MaxRestrictedSizeMB"]),
                            SpaceLeftMB = Convert.ToDouble(reader["SpaceLeftMB"]),
                        });
                    }
                }
            }
            return result;
        }

        private IDbConnection OpenCompanyDbConnection()
        {
            IDbConnection connection = null;
            try
            {
                // Uses the connection manager when one was given; otherwise the connection is
                // built directly from the registry section "DUE".
                connection = ConnectionManager != null
                    ? ConnectionManager.GetNewConnection()
                    : new Due_SqlRegistryCurrentApplicationInstanceConnectionProvider("DUE").GetNewConnection();
                connection.Open();
                return connection;
            }
            catch (Exception ex)
            {
                _log.Error("Can not connect to the company database server", ex);
                // Disposed here when Open fails, because the caller never receives the connection;
                // on success the caller owns the open connection and must dispose it.
                if (connection != null) connection.Dispose();
                throw new NoConnectionException("Impossibile collegarsi al database aziendale.", ex);
            }
        }

        #endregion

        #region Names of the downloaded side tools

        /// <summary>
        /// Each getter and setter pair shares one key in the ApplicationInstaller registry section;
        /// the key is the literal passed, even where the method name differs from it.
        /// </summary>
        public string GetNomeSoftwareAssistenza() { return GetName("NomeSoftwareAssistenza"); }
        public void InserisciNomeSoftwareAssistenza(string nome) { SetName("NomeSoftwareAssistenza", nome); }
        public string GetNomeFramework48() { return GetName("NomeFramework48"); }
        public void InserisciNomeFramework48(string nome) { SetName("NomeFramework48", nome); }
        public string GetNomeFiles2bitNews() { return GetName("NomeFiles2bitNews"); }
        public void InserisciFile2bitNews(string nome) { SetName("NomeFiles2bitNews", nome); }
        public string GetNomeFiles2bitRustDesk() { return GetName("NomeFilesRustDesk"); }
        public void InserisciFileRustDesk(string nome) { SetName("NomeFilesRustDesk", nome); }
        public string GetNomeFilesFE() { return GetName("NomeFilesFE"); }
        public void InserisciFilesFE(string nome) { SetName("NomeFilesFE", nome); }

        private static string GetName(string key)
        {
            return Due_SettingsUtils.GetConfigurationValueFromRegistry(SETTINGS_APPLICATION, key);
        }

        /// <summary>
        /// An empty name (nothing downloaded this time) keeps the last one.
        /// </summary>
        private static void SetName(string key, string nome)
        {
            if (Due_StringUtils.HasContent(nome))
                Due_SettingsUtils.SetConfigurationValueFromRegistry(SETTINGS_APPLICATION, key, nome);
        }

        #endregion

        #region Handlers

        /// <summary>
        /// Any of these may be left null; the raising helpers in the workflow and step base classes
        /// check each one before calling it.
        /// </summary>
        public EventHandler<Due_UserActionEventArgs<bool>> UserActionRequested { get; set; }
        public EventHandler<Due_MessageEventArgs> Info { get; set; }
        public EventHandler<Due_MessageEventArgs> Warning { get; set; }
        public EventHandler<Due_ErrorMessageEventArgs> Error { get; set; }
        public EventHandler<Due_AI_StepEventArgs> StepStarted { get; set; }
        public EventHandler<Due_AI_StepEventArgs> StepCompleted { get; set; }
        public EventHandler<Due_MessageEventArgs> NewMultiStepAction { get; set; }
        public EventHandler<Due_MessageEventArgs> ReportProgress { get; set; }
        public EventHandler<Due_EventArgs> MultiStepActionCompletion { get; set; }
        public EventHandler<Due_AI_ProgressChangedEventArgs> ActiveStepProgressChanged { get; set; }
        public EventHandler<Due_FileSelectionRequestedEventArgs> FileSelectionRequested { get; set; }

        #endregion
    }
}
