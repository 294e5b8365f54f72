/*
 * Runs one pass of the application installer. It reads switch-style parameters, registry flags and
 * product settings, chooses which install, update or maintenance workflow to run, and runs it
 * against one shared context. InternalExecute is the entry point. When the product is installed,
 * it first makes sure this executable runs from the folder above the product folder, copying and
 * relaunching itself if needed. It then builds the context in GetNewContext, runs health checks
 * that can show warnings and mail support, runs a fixed series of helper workflows, and picks one
 * main workflow from the reserved-operation flags or the Must* predicates. Lazily cached
 * properties fetch managers from the shared manager pool, and registry values under the installer
 * section carry one-time notices, once-a-day notices and user choices from one run to the next.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Text;
using System.Text.RegularExpressions;
using System.Management;

using Microsoft.Win32;

using log4net;

using Due.Utils;
using Due.Sys;
using Due.Compression;
using Due.Crypto;
using Due.Events;
using Due.ApplicationInfo;
using Due.Data;
using Due.ApplicationInstaller;
using Due.Sys.Syntax;
using Due.ApplicationInstaller.Windows.Forms;
using Management = System.Management;
using Due.ApplicationInstaller.Workflows;

using IOPath = System.IO.Path;
using DirectoryNotFoundException = System.IO.DirectoryNotFoundException;
using Due.Net;
using System.Data.SqlClient;
using Due_Utils.Due.Environment;

namespace Due.BootStrapper
{
    /// <summary>
    /// Overrides InternalCheckEnvironment and InternalExecute of Due_BaseWorkFlow. Parameters,
    /// GetAbsoluteSetting, OnUserActionRequested, OnInfo, OnWarning and OnError are used here
    /// without being declared, so they are inherited.
    /// </summary>
    public class Due_BootStrapperWorkFlow : Due_BaseWorkFlow
    {
        /// <summary>
        /// One logger is shared by every instance, because the field is static.
        /// </summary>
        private static  ILog _log = LogManager.GetLogger(typeof(Due_BootStrapperWorkFlow));
        /// <summary>
        /// Each _lazy field is filled by its property on first read. Null means not loaded yet. If
        /// the pool lookup returns null, the field stays null and the lookup is repeated on every
        /// read.
        /// </summary>
        private Due_SoftwareInstanceInfoManager _lazySoftwareInstanceInfoManager;
        private AutoDiscoveringSoftwareInfoManager _lazydueInfoManager;
        private Due_SqlServerInfoManager _lazySqlServerInfoManager;
        private Due_CryptographyManager _lazyCryptographyManager;
        private Due_ICompressionManager _lazyCompressionManager;
        private Due_SqlServerBackupRestoreManager _lazySqlServerBackupRestoreManager;

        /// <summary>
        /// The two executable keys are derived from today's date on first read and then cached. A
        /// run that crosses midnight keeps handing out the key with the earlier date.
        /// </summary>
        private string _lazyProductExecutableKey;
        private string _lazyDueExecutableKey;
        private Due_SoftwareInstanceInfo _lazyCurrentSoftwareInstance;
        private Due_SoftwareInstanceInfo _lazyDueSoftwareInfo;

        /// <summary>
        /// The backup pattern and the exclusion regex arrays come from settings and are built once
        /// per instance. A settings change during the run is not seen.
        /// </summary>
        private string _lazyBackupDatabasesPattern;
        private Regex[] _lazyDirectoriesNotBackupedRegex;
        private Regex[] _lazyFilesNotBackupedRegex;

        /// <summary>
        /// This one upgrade handler is passed into Context by GetNewContext and is also used
        /// directly by SafeInstall and the Safe* helpers, so both paths work on the same instance.
        /// </summary>
        private Due_UpgradeHandler _handler = new Due_UpgradeHandler();

        /// <summary>
        /// These are public delegate fields, not events, so outside code can overwrite them with =
        /// as well as add to them. The On* methods below invoke them, and a handler that throws is
        /// logged there instead of stopping the workflow.
        /// </summary>
        public EventHandler<Due_AI_StepEventArgs> StepStarted;
        public EventHandler<Due_AI_StepEventArgs> StepCompleted;
        public EventHandler<Due_MessageEventArgs> NewMultiStepAction;
        public EventHandler<Due_MessageEventArgs> ReportProgress;
        public EventHandler<Due_EventArgs> MultiStepActionCompletion;
        public EventHandler<Due_AI_ProgressChangedEventArgs> ActiveStepProgressChanged;

        /// <summary>
        /// Created anew by Context_NewMultiStepAction, written by Context_ReportProgress and
        /// released by Context_MultiStepActionCompletion. A progress report that arrives before the
        /// first new-action notice would find both of these null.
        /// </summary>
        private Due_FrmBalloon _frmBalloon;
        private Due_TwoColumnMessageListSortedByTitle _twoColumnMessageList;

        public EventHandler<Due_FileSelectionRequestedEventArgs> FileSelectionRequested;

        
        /// <summary>
        /// Set to false at the start of InternalExecute and to true at its end. An early return
        /// (the relaunch from the proper folder, or failed database creation) or Environment.Exit
        /// in the auto-check path leaves it false.
        /// </summary>
        public bool Completed { get; protected set; }
        /// <summary>
        /// Copied from Context.InstallationDate at the end of InternalExecute. It stays null when
        /// no context was built.
        /// </summary>
        public DateTime? InstallationDate { get; set; }


        /// <summary>
        /// Gives the product executable's file name without its last extension, for use in user
        /// messages. For example, "Shop.Main.exe" has its first dot at index 4, which is above 0,
        /// so the text is cut at the last dot and gives "Shop.Main". A name whose only dot is at
        /// index 0 is returned unchanged. When the executable is missing, the placeholder
        /// "corrente" is used.
        /// </summary>
        protected string ProductExecutableFriendlyName
        {
            get
            {
                FileInfo productExecutableFile = ProductExecutableFile;
                string s = Due_StringUtils.ToString(productExecutableFile != null ? productExecutableFile.Name : null, "corrente");
                if (s.IndexOf(".") > 0)
                {
                    s = s.Substring(0, s.LastIndexOf("."));
                }
                return s;
            }
        }

        /// <summary>
        /// Returns null when the path from DueInfoManager is empty or the file does not exist.
        /// Callers that need a value must allow for that.
        /// </summary>
        private FileInfo ProductExecutableFile
        {
            get
            {
                string productExecutablePath = DueInfoManager.ProductExecutablePath;
                if (Due_StringUtils.HasContent(productExecutablePath) &&
                    File.Exists(productExecutablePath))
                {
                    return new FileInfo(productExecutablePath);
                }
                return null;
            }
        }
        /// <summary>
        /// Both paths dereference ProductExecutableFile directly, so the executable must exist
        /// before they are read. Otherwise the null result makes the read throw.
        /// </summary>
        protected string ProductExecutablePath { get { return ProductExecutableFile.FullName; } }
        protected string ProductExecutableFolderPath { get { return ProductExecutableFile.Directory.FullName; } }
        /// <summary>
        /// This constant folder name is used only as the prefix of backup archive names in
        /// BackupCurrentFolder. It is not read from disk.
        /// </summary>
        public string ProductExecutableFolderName { get { return "DUE"; } }

        /// <summary>
        /// Fetches the manager from the shared pool on first use and caches it. The remaining
        /// manager properties follow the same pattern.
        /// </summary>
        protected Due_SoftwareInstanceInfoManager SoftwareInstanceInfoManager
        {
            get
            {
                if (this._lazySoftwareInstanceInfoManager == null)
                {
                    this._lazySoftwareInstanceInfoManager = Due_ManagersPool.GetManager<Due_SoftwareInstanceInfoManager>();
                }
                return this._lazySoftwareInstanceInfoManager;
            }
        }
        protected AutoDiscoveringSoftwareInfoManager DueInfoManager
        {
            get
            {
                if (this._lazydueInfoManager == null)
                {
                    this._lazydueInfoManager = Due_ManagersPool.GetManager<AutoDiscoveringSoftwareInfoManager>();
                }
                return this._lazydueInfoManager;
            }
        }
        protected Due_SqlServerInfoManager SqlServerInfoManager
        {
            get
            {
                if (this._lazySqlServerInfoManager == null)
                {
                    this._lazySqlServerInfoManager = Due_ManagersPool.GetManager<Due_SqlServerInfoManager>();
                }
                return this._lazySqlServerInfoManager;
            }
        }
        protected Due_SqlServerBackupRestoreManager SqlServerBackupRestoreManager
        {
            get
            {
                if (this._lazySqlServerBackupRestoreManager == null)
                {
                    this._lazySqlServerBackupRestoreManager = Due_ManagersPool.GetManager<Due_SqlServerBackupRestoreManager>();
                }
                return this._lazySqlServerBackupRestoreManager;
            }
        }
        protected Due_CryptographyManager CryptographyManager
        {
            get
            {
                if (this._lazyCryptographyManager == null)
                {
                    this._lazyCryptographyManager = Due_ManagersPool.GetManager<Due_CryptographyManager>();
                }
                return this._lazyCryptographyManager;
            }
        }
        /// <summary>
        /// Unlike the other managers, this one is looked up by interface through
        /// GetManagerByInterface. The compression implementation can therefore be any pooled type
        /// that implements Due_ICompressionManager.
        /// </summary>
        protected Due_ICompressionManager CompressionManager
        {
            get
            {
                if (this._lazyCompressionManager == null)
                {
                    this._lazyCompressionManager = Due_ManagersPool.GetManagerByInterface<Due_ICompressionManager>();
                }
                return this._lazyCompressionManager;
            }
        }
        /// <summary>
        /// The setting is read once. The pattern is passed unchanged to the backup manager in
        /// BackupCurrentDB and to the context in GetNewContext.
        /// </summary>
        protected string BackupDatabasesPattern
        {
            get
            {
                if (this._lazyBackupDatabasesPattern == null)
                {
                    this._lazyBackupDatabasesPattern = GetAbsoluteSetting("BackupDatabasesPattern");
                }
                return this._lazyBackupDatabasesPattern;
            }
        }

        /// <summary>
        /// The sakp parameter defaults to true. Only an explicit false value stops RunProduct from
        /// appending the /k= argument.
        /// </summary>
        protected bool SendAuthorizationKeyToProduct
        {
            get
            {
                return Parameters.SafeGet<bool>("sakp", true);
            }
        }

        /// <summary>
        /// Builds the product's launch key. The current instance's license key is concatenated with
        /// today's compact reverse date and encrypted with the fixed crypto key. The result is
        /// cached, so every later read in this run returns the same ciphertext. RunProduct passes
        /// it as /k=.
        /// </summary>
        public string ProductExecutableKey
        {
            get
            {
                if (this._lazyProductExecutableKey == null)
                {
                    string productLicenseKey = this.CurrentSoftwareInstance.LicenseKey;
                    DateTime now = DateTime.Now;
                    string preparedKeyValue = productLicenseKey + Due_DateUtils.GetCompactReverseDate(now.Date);
                    this._lazyProductExecutableKey = this.CryptographyManager.Encrypt(preparedKeyValue, Due_CryptographyManager.CRYPTO_KEY);
                }
                return this._lazyProductExecutableKey;
            }
        }

        /// <summary>
        /// Same derivation as ProductExecutableKey, but it starts from the license key found by
        /// DueInfoManager instead of the executing assembly's instance.
        /// </summary>
        public string DueExecutableKey
        {
            get
            {
                if (this._lazyDueExecutableKey == null)
                {
                    string dueLicenseKey = this.DueSoftwareInfo.LicenseKey;
                    DateTime now = DateTime.Now;
                    string preparedKeyValue = dueLicenseKey + Due_DateUtils.GetCompactReverseDate(now.Date);
                    this._lazyDueExecutableKey = this.CryptographyManager.Encrypt(preparedKeyValue, Due_CryptographyManager.CRYPTO_KEY);
                }
                return this._lazyDueExecutableKey;
            }
        }

        /// <summary>
        /// Describes the software instance of the executing assembly. Its LicenseKey feeds
        /// ProductExecutableKey and is also the argument given to the news executable at the end of
        /// InternalExecute.
        /// </summary>
        public Due_SoftwareInstanceInfo CurrentSoftwareInstance
        {
            get
            {
                if (this._lazyCurrentSoftwareInstance == null)
                {
                    this._lazyCurrentSoftwareInstance = this.SoftwareInstanceInfoManager.GetSoftwareInfoFromExecutingAssembly();
                }
                return this._lazyCurrentSoftwareInstance;
            }
        }

        /// <summary>
        /// Public read-only view of InstallationDelayedRunNow. Every read goes back to the
        /// registry, so its value changes once the stored installation date is deleted.
        /// </summary>
        public bool InstallationDelayedRunNowRequest
        {
            get
            { return this.InstallationDelayedRunNow; }
        }

        /// <summary>
        /// Loaded once from DueInfoManager. InviaMailAvvisoAdAssistenza reads the license, company,
        /// tax code and reseller fields from it for support mails.
        /// </summary>
        public Due_SoftwareInstanceInfo DueSoftwareInfo
        {
            get 
            {
                if (this._lazyDueSoftwareInfo == null)
                {
                    this._lazyDueSoftwareInfo = this.DueInfoManager.GetSoftwareInfo();
                }
                return this._lazyDueSoftwareInfo;
            }
        }

        /// <summary>
        /// Turns the comma-separated setting into one case-insensitive regex per entry. A bad
        /// pattern makes the Regex constructor throw an ArgumentException, which leaves the field
        /// null, so the next read tries again.
        /// </summary>
        protected Regex[] DirectoriesNotBackupedRegex
        {
            get
            {
                if (this._lazyDirectoriesNotBackupedRegex == null)
                {
                    List<Regex> regexes = new List<Regex>();
                    string[] list = Due_CollectionUtils.ToListFromCsv<string>(GetAbsoluteSetting<string>("DirectoriesNotBackupedRegexCsv", string.Empty));
                    foreach (string value in list)
                    {
                        Regex regex = new Regex(value, RegexOptions.IgnoreCase);
                        regexes.Add(regex);
                    }
                    this._lazyDirectoriesNotBackupedRegex = regexes.ToArray();
                }
                return this._lazyDirectoriesNotBackupedRegex;
            }
        }
        /// <summary>
        /// Same construction as DirectoriesNotBackupedRegex, using the file exclusion setting. Both
        /// arrays go to CompressFolder and into the context.
        /// </summary>
        protected Regex[] FilesNotBackupedRegex
        {
            get
            {
                if (this._lazyFilesNotBackupedRegex == null)
                {
                    List<Regex> regexes = new List<Regex>();
                    string[] list = Due_CollectionUtils.ToListFromCsv<string>(GetAbsoluteSetting<string>("FilesNotBackupedRegexCsv", string.Empty));
                    foreach (string value in list)
                    {
                        Regex regex = new Regex(value, RegexOptions.IgnoreCase);
                        regexes.Add(regex);
                    }
                    this._lazyFilesNotBackupedRegex = regexes.ToArray();
                }
                return this._lazyFilesNotBackupedRegex;
            }
        }

        /// <summary>
        /// Only the exact string "1" turns these switches on. "true", "yes" or "01" all read as
        /// false, because Equals is an ordinal comparison and the default is "0".
        /// </summary>
        protected bool DbUpdateHasBeenRequested
        {
            get
            {
                return Parameters.SafeGet<string>("dbUpd", "0").Equals("1");
            }
        }

        protected bool DbCheckEPOSDbHasBeenRequested
        {
            get
            {
                return Parameters.SafeGet<string>("CreateDbIfNeeded", "0").Equals("1");
            }
        }

        protected bool CheckPosDbHasBeenRequested
        {
            get
            {
                return Parameters.SafeGet<string>("checkPosDb", "0").Equals("1");
            }
        }

        protected bool SkipPrerequisitesCheck
        {
            get
            {
                return Parameters.SafeGet<string>("spc", "0").Equals("1");
            }
        }
        protected bool SkipSqlServicePresenceCheck
        {
            get
            {
                return Parameters.SafeGet<string>("sssic", "0").Equals("1");
            }
        }
        protected bool SkipSqlServerVersionCheck
        {
            get
            {
                return Parameters.SafeGet<string>("sssvc", "0").Equals("1");
            }
        }

        /// <summary>
        /// Required only when dbUpd is set, because GetNewContext reads it only then. A missing key
        /// throws ArgumentNullException and an empty value throws ArgumentException. Any value
        /// Enum.Parse rejects is rethrown as an ArgumentException listing the accepted names.
        /// Parsing ignores case, so "pos" gives DbType.POS.
        /// </summary>
        protected Due_UpgradeHandler.DbType TypeOfDatabaseToUpdate
        {
            get
            {
                string typeOfDb = Parameters.SafeGet<string>("dbType", null);
                if (typeOfDb == null)
                {
                    throw new ArgumentNullException("dbType");
                }
                if (!Due_StringUtils.HasContent(typeOfDb))
                {
                    throw new ArgumentException("dbType parameter must have a value");
                }
                Due_UpgradeHandler.DbType parsedDbTypeValue;
                try
                {
                    parsedDbTypeValue = (Due_UpgradeHandler.DbType)Enum.Parse(typeof(Due_UpgradeHandler.DbType), typeOfDb, true);
                }
                catch (Exception)
                {
                    throw new ArgumentException("the value of dbType parameter must be either \"Company\" or \"POS\"");
                }
                return parsedDbTypeValue;
            }
        }

        protected string DbToUpdate
        {
            get
            { return Parameters.SafeGet<string>("dbName", string.Empty); }
        }

        protected string DbToUpdateConnStr
        {
            get
            { return Parameters.SafeGet<string>("dbCnnStr", string.Empty); }
        }

        /// <summary>
        /// True when either sai or sei is "1". InternalExecute treats this the same as hosting the
        /// company database and chooses the simulate-then-install workflows.
        /// </summary>
        protected bool SimulateAndInstall
        {
            get
            { return Parameters.SafeGet<string>("sai", "0").Equals("1") || 
                     Parameters.SafeGet<string>("sei", "0").Equals("1");
            }
        }

        protected bool BinUpdateHasBeenRequested
        {
            get { return Parameters.SafeGet<string>("binUpd", "0").Equals("1"); }
        }

        protected bool FullInstallationHasBeenRequested
        {
            get { return Parameters.SafeGet<string>("ffi", "0").Equals("1"); }
        }


        /// <summary>
        /// The parameter isCurrentPcHostingCompanyDbValue, when present, decides outright ("1"
        /// means true, anything else false). Otherwise the host part of the registry server name is
        /// compared with this PC. Any exception there, including a missing setting, gives false
        /// instead of failing the run.
        /// </summary>
        private bool IsCurrentPcHostingCompanyDb
        {
            get
            {
                string isCurrentPcHostingCompanyDbValue = Parameters.SafeGet<string>("isCurrentPcHostingCompanyDbValue", null);
                if (isCurrentPcHostingCompanyDbValue != null)
                {
                    return isCurrentPcHostingCompanyDbValue.Equals("1");
                }

                bool result = false;
                try
                {
                    result = Due_NetUtils.IsCurrentPc(SqlServerNameFromRegistrySetting);
                }
                catch { }
                return result;
            }
        }

        /// <summary>
        /// Returns true only when the connection opens within its 5-second timeout. Any exception
        /// is logged and gives false.
        /// </summary>
        private bool TryToConnectToLocalVelrovelInstance()
        {
            bool res = false;
            try
            {
                using (SqlConnection conn = new SqlConnection("Server=localhost\\velrovel;Database=master;User Id=sa;Password=<SA_PASSWORD>;Connection Timeout=5;"))
                {
                    conn.Open();
                    res = true;
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
            return res;
        }

        private bool IsSqlServerInstanceRunningOnCurrentPc()
        {
            return this.SqlServerInfoManager.IsAnyAvailableInstanceHostedOnThisPc();
        }

        private bool IsAtLeastSqlServer2005()
        {
            return this.SqlServerInfoManager.IsAnyLocalhostedInstanceAtLeast2005Version();
        }

        private bool IsAtLeastSqlServer2008R2()
        {
            return this.SqlServerInfoManager.IsAnyLocalhostedInstanceAtLeast2008R2Version();
        }

        /// <summary>
        /// Asks SqlDataSourceEnumerator for the instances that answer on the network and compares
        /// each InstanceName with the fixed instance name, ignoring case, stopping at the first
        /// match. Default instances report no instance name, so the as-cast gives null and the
        /// comparison is false. The table is disposed even if the scan throws.
        /// </summary>
        private bool IsSqlServerVelrovelInstancePresentInLan()
        {
            bool found = false;
            DataTable sources = System.Data.Sql.SqlDataSourceEnumerator.Instance.GetDataSources();
            try
            {
                for (int i = 0; i < sources.Rows.Count && !found; i++)
                {
                    // Retrieve the name of the SQL Server instance
                    string instanceName = sources.Rows[i]["InstanceName"] as string;
                    found = "velrovel".Equals(instanceName, StringComparison.InvariantCultureIgnoreCase);
                }
            }
            finally
            {
                sources.Dispose();
            }
            return found;
        }

        /// <summary>
        /// Reads a stored true or false answer from the installer registry section. A read error,
        /// an empty value or text that bool.Parse rejects all give false. bool.Parse accepts "True"
        /// or "false" in any case, but not "1". The three properties below follow the same rules
        /// with their own keys.
        /// </summary>
        private bool UserSkippedSQLServerInstallation
        {
            get
            {
                string entryValue = null;
                try
                {
                    entryValue = Due_SettingsUtils.GetConfigurationValueFromRegistry("ApplicationInstaller", "UserSkippedSQLServerInstallation");
                }
                catch (Exception)
                {
                    return false;
                }
                if (Due_StringUtils.HasContent(entryValue))
                {
                    try
                    {
                        return bool.Parse(entryValue);
                    }
                    catch
                    {
                        return false;
                    }
                }
                return false;
            }
        }

        private bool PrerequisitesHaveBeenInstalled
        {
            get
            {
                string entryValue = null;
                try
                {
                    entryValue = Due_SettingsUtils.GetConfigurationValueFromRegistry("ApplicationInstaller", "PrerequisitesInstalled");
                }
                catch (Exception)
                {
                    return false;
                }
                if (Due_StringUtils.HasContent(entryValue))
                {
                    try
                    {
                        return bool.Parse(entryValue);
                    }
                    catch
                    {
                        return false;
                    }
                }
                return false;
            }
        }

        private bool SqlServerHaveBeenInstalled
        {
            get
            {
                string entryValue = null;
                try
                {
                    entryValue = Due_SettingsUtils.GetConfigurationValueFromRegistry("ApplicationInstaller", "SqlServerInstalled");
                }
                catch (Exception)
                {
                    return false;
                }
                if (Due_StringUtils.HasContent(entryValue))
                {
                    try
                    {
                        return bool.Parse(entryValue);
                    }
                    catch
                    {
                        return false;
                    }
                }
                return false;
            }
        }

        private bool SqlServerHaveBeenUninstalled
        {
            get
            {
                string entryValue = null;
                try
                {
                    entryValue = Due_SettingsUtils.GetConfigurationValueFromRegistry("ApplicationInstaller", "SqlServerUninstalled");
                }
                catch (Exception)
                {
                    return false;
                }
                if (Due_StringUtils.HasContent(entryValue))
                {
                    try
                    {
                        return bool.Parse(entryValue);
                    }
                    catch
                    {
                        return false;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The spc switch forces false. Otherwise prerequisites are installed when the registry
        /// does not record them as installed and no reserved operation was requested. The order of
        /// the checks only affects which values are logged.
        /// </summary>
        private bool MustInstallPrerequisites()
        {
            _log.Info("MustInstallPrerequisites ?");
            _log.InfoFormat("SkipPrerequisitesCheck = {0}", SkipPrerequisitesCheck);
            if (SkipPrerequisitesCheck)
            {
                return false;
            }

            bool mustInstallPrerequisites = !PrerequisitesHaveBeenInstalled && !DueReservedOperationHaveBeenRequested();
            _log.InfoFormat("mustInstallPrerequisites = {0}", mustInstallPrerequisites);
            return mustInstallPrerequisites;
        }

        /// <summary>
        /// The sssic switch forces false. The &amp;&amp; chain stops at the first false term, so
        /// the registry flag is read before the SQL Server instance query, and the query runs
        /// before the reserved-operation flags are read.
        /// </summary>
        private bool MustInstallSqlServer()
        {
            _log.Info("MustInstallSqlServer ?");
            _log.InfoFormat("SkipSqlServicePresenceCheck = {0}", SkipSqlServicePresenceCheck);
            if (SkipSqlServicePresenceCheck)
            {
                return false;
            }

            bool mustInstallSqlServer = !UserSkippedSQLServerInstallation &&
                                        !this.IsSqlServerInstanceRunningOnCurrentPc() &&
                                        !DueReservedOperationHaveBeenRequested();

            // The user is asked only when every automatic condition says SQL Server is missing.
            if (mustInstallSqlServer)
            {
                bool userChooseToInstallSQLServer = this.OnUserActionRequested(
                    0, 
                    "Installazione del database", 
                    "Vuoi installare il database in questo computer?");

                if (!userChooseToInstallSQLServer)
                {
                    // A refusal is written to the registry. UserSkippedSQLServerInstallation then
                    // makes this method and MustUpgradeSqlServer return false on later runs
                    // without asking again.
                    Due_SettingsUtils.SetConfigurationValueFromRegistry("ApplicationInstaller", "UserSkippedSQLServerInstallation", true);
                    mustInstallSqlServer = false;
                }
            }

            _log.InfoFormat("mustInstallSqlServer = {0}", mustInstallSqlServer);
            return mustInstallSqlServer;
        }

        /// <summary>
        /// Shares the sssic switch with MustInstallSqlServer. It also returns false when the stored
        /// skip flag is set, when any local instance is already 2008 R2 or newer, or when a
        /// reserved operation was requested.
        /// </summary>
        private bool MustUpgradeSqlServer()
        {
            _log.Info("MustUpgradeSqlServer ?");
            _log.InfoFormat("SkipSqlServicePresenceCheck = {0}", SkipSqlServicePresenceCheck);
            if (SkipSqlServicePresenceCheck)
            {
                return false;
            }

            bool mustUpgradeSqlServer = !UserSkippedSQLServerInstallation &&
                                        !this.IsAtLeastSqlServer2008R2() &&
                                        !DueReservedOperationHaveBeenRequested();

            // The product version is parsed even when the upgrade condition is already false. A
            // version string that Version cannot parse throws here and reaches the outer catch of
            // InternalExecute.
            Version updateVersion = new Version(this.DueInfoManager.GetProductVersion());
            // The upgrade is offered only from product major version 18 onward. For example, 17.4
            // gives Major 17 and forces false without asking, while 18.0 goes on to the user
            // prompt.
            if (updateVersion.Major < 18)
            {
                _log.Info("updateVersion.Major < 18");
                mustUpgradeSqlServer = false;
            }
            else
            {
                _log.Info("updateVersion.Major > 18");
                if (mustUpgradeSqlServer)
                {
                    bool userChooseToUpgradeSQLServer = this.OnUserActionRequested(
                        0,
                        "Aggiornamento a SQL2008R2 del database",
                        "Vuoi aggiornare il database in questo computer a SQL2008R2?");

                    if (!userChooseToUpgradeSQLServer)
                    {
                        mustUpgradeSqlServer = false;
                    }
                }
            }

            _log.InfoFormat("mustUpgradeSqlServer = {0}", mustUpgradeSqlServer);
            return mustUpgradeSqlServer;
        }

        /// <summary>
        /// Controlled by the sssvc switch, not the presence switch. Calling MustInstallSqlServer
        /// here can itself ask the user and write the skip flag, so evaluating this predicate can
        /// cause a prompt before its own prompt.
        /// </summary>
        private bool MustUninstallSqlServer(bool askIfUserWantToUninstall)
        {
            _log.Info("MustUninstallSqlServer ?");
            _log.InfoFormat("SkipSqlServerVersionCheck = {0}", SkipSqlServerVersionCheck);
            if (SkipSqlServerVersionCheck)
            {
                return false;
            }

            // Uninstalling is proposed only when no installation is due, no local instance reaches
            // 2008 R2, and no reserved operation was requested.
            bool mustUninstallSqlServer =
                !this.MustInstallSqlServer() &&
                !this.IsAtLeastSqlServer2008R2() &&
                !DueReservedOperationHaveBeenRequested();

            _log.InfoFormat("mustUninstallSqlServer = {0}", mustUninstallSqlServer);
            bool userChooseToUninstallSqlServer = true;
            _log.InfoFormat("askIfUserWantToUninstall = {0}", askIfUserWantToUninstall);
            if (mustUninstallSqlServer)
            {
                if (askIfUserWantToUninstall)
                {
                    string message =
                        "La versione di SQL Server presente nel computer non è supportata.\n\n" +
                        "Al fine di un corretto funzionamento del software si consiglia di aggiornarla.\n\n" +
                        "Se si decide di proseguire, verrà visualizzata una finestra che vi guiderà nelle operazioni da eseguire.\n\n" +
                        "Procedere ?";

                    userChooseToUninstallSqlServer = this.OnUserActionRequested(0, "Aggiorare SQL Server?", message);
                    if (userChooseToUninstallSqlServer)
                    {
                        _log.Info("USER CHOOSE TO UNINSTALL SQL SERVER");
                    }
                    else
                    {
                        _log.Info("USER CHOOSE NOT TO UNINSTALL SQL SERVER");
                    }
                }
            }

            // The answer is true only when the automatic condition holds and the user did not
            // refuse. With askIfUserWantToUninstall false, userChooseToUninstallSqlServer keeps
            // its initial true, so the automatic condition alone decides.
            _log.InfoFormat("mustUninstallSqlServer && userChooseToUninstallSqlServer = {0}", mustUninstallSqlServer ? userChooseToUninstallSqlServer : false);
            return mustUninstallSqlServer ? userChooseToUninstallSqlServer : false;
        }

        /// <summary>
        /// A full installation is proposed when the product is not detected as installed, or when
        /// ffi=1 forces it, and never while a reserved operation is requested.
        /// </summary>
        private bool MustInstallProduct()
        {
            _log.Info("MustInstallProduct ?");
            bool mustInstallProduct = (!this.DueInfoManager.IsInstalled ||
                                        FullInstallationHasBeenRequested) &&
                                      !DueReservedOperationHaveBeenRequested();

            _log.InfoFormat("mustInstallProduct = {0}", mustInstallProduct);
            return mustInstallProduct;
        }

        /// <summary>
        /// Each flag is read once into a local so that every value can be logged. Unlike a single
        /// || chain, this always evaluates all of them, including the registry read in
        /// InstallationDelayedRunNow and the registry-free parameter checks.
        /// </summary>
        private bool DueReservedOperationHaveBeenRequested()
        {
            bool installationAutoCheck = this.AutoCheck;
            _log.InfoFormat("installationAutoCheck={0}", installationAutoCheck);

            bool installationDelayedRunNow = this.InstallationDelayedRunNow;
            _log.InfoFormat("installationDelayedRunNow={0}", installationDelayedRunNow);

            bool prerequisiteInstallationFromLocalPackageRequested = this.InstallPrerequisitesFromLocalPackageHasBeenRequested;
            _log.InfoFormat("prerequisiteInstallationFromLocalPackageRequested={0}", prerequisiteInstallationFromLocalPackageRequested);

            bool sqlServerInstallationFromLocalPackageRequested = this.InstallSQLServerFromLocalPackageHasBeenRequested;
            _log.InfoFormat("sqlServerInstallationFromLocalPackageRequested={0}", sqlServerInstallationFromLocalPackageRequested);

            bool productInstallationFromLocalPackageRequested = this.InstallProductFromLocalPackageHasBeenRequested;
            _log.InfoFormat("productInstallationFromLocalPackageRequested={0}", productInstallationFromLocalPackageRequested);

            bool demoManagementRequested = this.DemoManagementHasBeenRequested;
            _log.InfoFormat("demoManagementRequested={0}", demoManagementRequested);

            bool updateFromLocalPackageRequested = this.UpdateFromLocalPackageHasBeenRequested;
            _log.InfoFormat("updateFromLocalPackageRequested={0}", updateFromLocalPackageRequested);

            bool dbUpdateRequested = this.DbUpdateHasBeenRequested;
            _log.InfoFormat("dbUpdateRequested={0}", dbUpdateRequested);

            bool dbCheckEPOSRequested = this.DbCheckEPOSDbHasBeenRequested;
            _log.InfoFormat("dbCheckEPOSRequested={0}", dbCheckEPOSRequested);

            bool binUpdateRequested = this.BinUpdateHasBeenRequested;
            _log.InfoFormat("binUpdateRequested={0}", binUpdateRequested);

            bool posDbCheckRequested = this.CheckPosDbHasBeenRequested;
            _log.InfoFormat("posDbCheckRequested={0}", posDbCheckRequested);

            _log.InfoFormat("DueReservedOperationHaveBeenRequested={0}",
                installationAutoCheck ||
                installationDelayedRunNow ||
                prerequisiteInstallationFromLocalPackageRequested ||
                sqlServerInstallationFromLocalPackageRequested ||
                productInstallationFromLocalPackageRequested ||
                demoManagementRequested ||
                updateFromLocalPackageRequested ||
                dbUpdateRequested ||
                dbCheckEPOSRequested ||
                binUpdateRequested ||
                posDbCheckRequested);
            // Any one flag is enough. When this is true, InternalExecute skips every install
            // predicate (prerequisites, SQL Server, product) and takes the reserved-operation
            // branch instead.
            return installationAutoCheck ||
                installationDelayedRunNow ||
                prerequisiteInstallationFromLocalPackageRequested ||
                sqlServerInstallationFromLocalPackageRequested ||
                productInstallationFromLocalPackageRequested ||
                demoManagementRequested ||
                updateFromLocalPackageRequested ||
                dbUpdateRequested ||
                dbCheckEPOSRequested ||
                binUpdateRequested ||
                posDbCheckRequested;
        }

        /// <summary>
        /// Any non-empty value other than "0" counts as a request. The same parameter value is
        /// reused as the package path by LocalUpdatePackagePath. For example, /upp="D:\pkg.zip"
        /// both sets the flag and supplies the path. The three local-package flags below work the
        /// same way with their own keys.
        /// </summary>
        private bool UpdateFromLocalPackageHasBeenRequested
        {
            get 
            {
                string upd = this.Parameters.SafeGet<string>("upp", "0");
                if (Due_StringUtils.HasContent(upd))
                {
                    return !upd.Equals("0");
                }
                return false;
            }
        }

        private bool InstallPrerequisitesFromLocalPackageHasBeenRequested
        {
            get 
            {
                string inp = this.Parameters.SafeGet<string>("installaprerequisiti", "0");
                if (Due_StringUtils.HasContent(inp))
                {
                    return !inp.Equals("0");
                }
                return false;
            }
        }

        /// <summary>
        /// Reads a date stored under the current user's registry hive. It is true when that date
        /// parses and is now or earlier. A missing key, a missing value or text that
        /// DateTime.TryParse rejects under the current culture all give false. Each read goes back
        /// to the registry, so deleting the value in InternalExecute changes the answer
        /// immediately.
        /// </summary>
        private bool InstallationDelayedRunNow
        {
            get 
            {
                string regKeyName = @"Software\SELVARIO\DUE\NSIS";
                string regKeyParamName = "InstallationDate";
                string installDateTimeVal = null;

                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(regKeyName))
                {
                    if (regKey != null)
                    {
                        object tmpVal = regKey.GetValue(regKeyParamName);
                        if (tmpVal != null)
                        {
                            installDateTimeVal = tmpVal.ToString();
                        }
                    }
                }

                if (installDateTimeVal == null) { return false; }

                DateTime parsedValue;
                if (!DateTime.TryParse(installDateTimeVal, out parsedValue))
                {
                    return false;
                }

                return parsedValue <= DateTime.Now;
            }
        }

        /// <summary>
        /// Any non-empty autocheck value other than "0" selects the unattended check path in
        /// InternalExecute. That path can end the process with Environment.Exit.
        /// </summary>
        private bool AutoCheck
        {
            get
            {
                string autocheck = this.Parameters.SafeGet<string>("autocheck", "0");
                if (Due_StringUtils.HasContent(autocheck))
                {
                    return !autocheck.Equals("0");
                }
                return false;
            }
        }

        private string LocalPrerequisitesSetupPackagePath
        {
            get 
            {
                return this.Parameters.SafeGet<string>("installaprerequisiti", string.Empty);
            }
        }

        private bool InstallSQLServerFromLocalPackageHasBeenRequested
        {
            get
            {
                string insql = this.Parameters.SafeGet<string>("installasqlserver", "0");
                if (Due_StringUtils.HasContent(insql))
                {
                    return !insql.Equals("0");
                }
                return false;
            }
        }

        private string LocalSQLServerSetupPackagePath
        {
            get 
            {
                return this.Parameters.SafeGet<string>("installasqlserver", string.Empty);
            }
        }

        private bool InstallProductFromLocalPackageHasBeenRequested
        {
            get 
            {
                string inf = this.Parameters.SafeGet<string>("installasoftware", "0");
                if (Due_StringUtils.HasContent(inf))
                {
                    return !inf.Equals("0");
                }
                return false;
            }
        }

        private string LocalProductFullSetupPackagePath
        {
            get 
            {
                return this.Parameters.SafeGet<string>("installasoftware", string.Empty);
            }
        }

        private bool DemoManagementHasBeenRequested
        {
            get 
            {
                string demo = this.Parameters.SafeGet<string>("demo", "0");
                if (Due_StringUtils.HasContent(demo))
                {
                    return !demo.Equals("0");
                }
                return false;
            }
        }

        private string LocalUpdatePackagePath
        {
            get
            {
                return this.Parameters.SafeGet<string>("upp", "");
            }
        }

        /// <summary>
        /// Keeps only the host part of the stored server setting. For example, "SRV01\INST" becomes
        /// "SRV01", and a name without a backslash is returned unchanged. An empty or null setting
        /// is returned as it is.
        /// </summary>
        private string SqlServerNameFromRegistrySetting
        {
            get
            {
                string instanceName = Due_SettingsUtils.GetConfigurationValueFromRegistry(@"DUE", @"server");
                if (Due_StringUtils.HasContent(instanceName) && instanceName.Contains(@"\"))
                {
                    instanceName = instanceName.Substring(0, instanceName.IndexOf(@"\"));
                }
                return instanceName;
            }
        }

        /// <summary>
        /// Built by GetNewContext. It is null until then, which is why InternalExecute checks it
        /// before copying InstallationDate.
        /// </summary>
        public Due_AI_IContext Context
        {
            get;
            private set;
        }

        /// <summary>
        /// Context event handlers start here. Each one relays its context event to the matching
        /// base or On* method of this workflow. For a user action, the bool answer is written back
        /// into the event args so that the context can read it.
        /// </summary>
        private void Context_UserActionRequested(object sender, Due_UserActionEventArgs<bool> e)
        {
            e.UserFeedback = OnUserActionRequested(e.Code, e.Title, e.Description);
        }

        private void Context_Info(object sender, Due_MessageEventArgs e)
        {
            OnInfo(e.Code, e.Title, e.Description);
        }

        private void Context_Warning(object sender, Due_MessageEventArgs e)
        {
            OnWarning(e.Code, e.Title, e.Description);
        }

        private void Context_Error(object sender, Due_ErrorMessageEventArgs e)
        {
            OnError(e.Code, e.Title, e.Description, e.Exception);
        }

        private void Context_StepStarted(object sender, Due_AI_StepEventArgs e)
        {
            OnStepStarted(e);
        }

        private void Context_StepCompleted(object sender, Due_AI_StepEventArgs e)
        {
            OnStepCompleted(e);
        }

        /// <summary>
        /// Begins a new progress group. The previous list and balloon are replaced, not disposed,
        /// before the next report arrives.
        /// </summary>
        private void Context_NewMultiStepAction(object sender, Due_MessageEventArgs e)
        {
            _twoColumnMessageList = new Due_TwoColumnMessageListSortedByTitle();
            _frmBalloon = new Due_FrmBalloon();
        }

        /// <summary>
        /// Updates the entry whose title matches the report, then shows the whole list in the
        /// balloon under the text stored in Info["info"]. A missing "info" entry makes the as-cast
        /// give null.
        /// </summary>
        private void Context_ReportProgress(object sender, Due_MessageEventArgs e)
        {
            _twoColumnMessageList[e.Title].Description = e.Description;
            _frmBalloon.Display(e.Info["info"] as string, _twoColumnMessageList.ToString());
        }

        /// <summary>
        /// Drops the list and closes the balloon if it is showing, then disposes it. The field
        /// keeps the disposed form, so the IsDisposed test makes a second completion notice return
        /// early.
        /// </summary>
        private void Context_MultiStepActionCompletion(object sender, Due_EventArgs e)
        {
            _twoColumnMessageList = null;
            if (_frmBalloon == null || _frmBalloon.IsDisposed)
            {
                return;
            }
            if (_frmBalloon.Visible)
            {
                _frmBalloon.Close();
            }
            _frmBalloon.Dispose();
        }

        private void Context_ActiveStepProgressChanged(object sender, Due_AI_ProgressChangedEventArgs eventArgs)
        {
            this.OnActiveStepProgressChanged(eventArgs);
        }

        private void Context_FileSelectionRequested(object sender, Due_FileSelectionRequestedEventArgs eventArgs)
        {
            this.OnFileSelectionRequested(eventArgs);
        }

        /// <summary>
        /// The On* relays start here. Each one invokes its delegate field only when it has
        /// subscribers, and logs an exception thrown by a subscriber instead of passing it back
        /// into the workflow step that raised it.
        /// </summary>
        protected virtual void OnStepStarted(Due_AI_StepEventArgs e)
        {
            try
            {
                if (StepStarted != null)
                {
                    StepStarted(this, e);
                }
            }
            catch (Exception ex)
            {
                _log.Error("OnStepStarted", ex);
            }
        }

        protected virtual void OnStepCompleted(Due_AI_StepEventArgs e)
        {
            try
            {
                if (StepCompleted != null)
                {
                    StepCompleted(this, e);
                }
            }
            catch (Exception ex)
            {
                _log.Error("StepCompleted", ex);
            }
        }

        /// <summary>
        /// Wraps title and message in message args with an empty code.
        /// </summary>
        protected virtual void OnReportProgress(string title, string message)
        {
            try
            {
                if (ReportProgress != null)
                {
                    Due_MessageEventArgs eventArgs = new Due_MessageEventArgs(string.Empty, title, message);
                    ReportProgress(this, eventArgs);
                }
            }
            catch (Exception ex)
            {
                _log.Error("OnReportProgress", ex);
            }
        }

        /// <summary>
        /// Sends empty code, title and description. Subscribers get only the signal that a new
        /// multi-step action started.
        /// </summary>
        protected virtual void OnNewMultiStepAction()
        {
            try
            {
                if (NewMultiStepAction != null)
                {
                    Due_MessageEventArgs eventArgs = new Due_MessageEventArgs
                        (string.Empty,
                        string.Empty,
                        string.Empty);

                    NewMultiStepAction(this, eventArgs);
                }
            }
            catch (Exception ex)
            {
                _log.Error("OnNewMultiStepAction", ex);
            }
        }

        protected virtual void OnMultiStepActionCompletion()
        {
            try
            {
                if (MultiStepActionCompletion != null)
                {
                    Due_EventArgs eventArgs = new Due_EventArgs(string.Empty);
                    MultiStepActionCompletion(this, eventArgs);
                }
            }
            catch (Exception ex)
            {
                _log.Error("OnNewMultiStepAction", ex);
            }
        }

        protected virtual void OnActiveStepProgressChanged(Due_AI_ProgressChangedEventArgs eventArgs)
        {
            try
            {
                if (ActiveStepProgressChanged != null)
                {
                    ActiveStepProgressChanged(this, eventArgs);
                }
            }
            catch (Exception ex)
            {
                _log.Error("OnActiveStepProgressChanged", ex);
            }
        }

        protected virtual void OnFileSelectionRequested(Due_FileSelectionRequestedEventArgs eventArgs)
        {
            try
            {
                if (FileSelectionRequested != null)
                {
                    FileSelectionRequested(this, eventArgs);
                }
            }
            catch (Exception ex)
            {
                _log.Error("OnFileSelectionRequested", ex);
            }
        }

        /// <summary>
        /// Invia mail di avviso all'assistenza dopo la lettura dello stato dei dischi.
        /// Traccia su registro quale tipologia di alert è già stata notificata:
        ///   - Salute disco (SMART/NVMe): va notificata UNA SOLA VOLTA, poi ricordata come già inviata.
        ///   - Scrittura eccessiva: va notificata UNA SOLA VOLTA AL GIORNO finché persiste.
        /// Le due verifiche sono indipendenti: se entrambe scattano insieme, vengono inviate entrambe
        /// le relative mail al primo giro, e poi ognuna rispetta la propria cadenza.
        /// </summary>
        private void InviaMailMonitoraggioDischiAdAssistenza(DiskMonitorResult resultHdd)
        {
            // Any error in the bookkeeping below is logged by the outer catch, so a registry or
            // mail problem never stops InternalExecute.
            try
            {
                DateTime now = DateTime.Now;
                // Today's date as yyyy-MM-dd is the once-a-day marker. It is compared as plain
                // text with the stored DiskWriteMailLastDate, so any other stored value, or none,
                // counts as not sent today.
                string todayStr = now.ToString("yyyy-MM-dd");

                bool healthAlreadySent = FlagBoolDaRegistro("ApplicationInstaller", "DiskHealthMailSent");

                string lastWriteMailDate = null;
                try
                {
                    lastWriteMailDate = Due_SettingsUtils.GetConfigurationValueFromRegistry("ApplicationInstaller", "DiskWriteMailLastDate");
                }
                catch { }
                // Equals on a non-null string with a null argument returns false. A missing stored
                // date therefore allows the write alert mail.
                bool writeAlreadySentToday = todayStr.Equals(lastWriteMailDate);

                bool sendHealth = resultHdd.HealthAlert && !healthAlreadySent;
                bool sendWrite = resultHdd.WriteAlert && !writeAlreadySentToday;

                // Example: on the first day with both alerts set, one combined mail goes out and
                // both markers are stored. Later that day nothing is sent. The next day, if only
                // the write alert remains, the write-only branch sends again. The health alert
                // stays silent until it clears and the reset below runs.
                if (sendHealth && sendWrite)
                {
                    InviaMailAvvisoAdAssistenza(
                        "ALERT DISCO - HEALTH+SCRITTURA",
                        "Rilevati problemi di SALUTE del disco E SCRITTURA ECCESSIVA sul computer del cliente.",
                        BuildDettaglioDisco(resultHdd, "SALUTE DISCO (notifica una tantum) + SCRITTURA ECCESSIVA (notifica quotidiana)."));

                    try { Due_SettingsUtils.SetConfigurationValueFromRegistry("ApplicationInstaller", "DiskHealthMailSent", true); } catch (Exception ex) { _log.Warn("Stato mail salute disco non salvato.", ex); }
                    try { Due_SettingsUtils.SetConfigurationValueFromRegistry("ApplicationInstaller", "DiskWriteMailLastDate", todayStr); } catch (Exception ex) { _log.Warn("Data mail scrittura disco non salvata.", ex); }
                }
                else if (sendHealth)
                {
                    InviaMailAvvisoAdAssistenza(
                        "ALERT DISCO - HEALTH",
                        "Rilevato problema di SALUTE del disco sul computer del cliente (vita SSD bassa/esaurita, critical warning o temperatura elevata).",
                        BuildDettaglioDisco(resultHdd, "SALUTE DISCO - invio una tantum finche' la condizione persiste."));

                    try { Due_SettingsUtils.SetConfigurationValueFromRegistry("ApplicationInstaller", "DiskHealthMailSent", true); } catch (Exception ex) { _log.Warn("Stato mail salute disco non salvato.", ex); }
                }
                else if (sendWrite)
                {
                    InviaMailAvvisoAdAssistenza(
                        "ALERT DISCO - SCRITTURA",
                        "Rilevata SCRITTURA ECCESSIVA di dati su disco sul computer del cliente.",
                        BuildDettaglioDisco(resultHdd, "SCRITTURA ECCESSIVA - invio quotidiano finche' la condizione persiste."));

                    try { Due_SettingsUtils.SetConfigurationValueFromRegistry("ApplicationInstaller", "DiskWriteMailLastDate", todayStr); } catch (Exception ex) { _log.Warn("Data mail scrittura disco non salvata.", ex); }
                }
                else
                {
                    // Only logs why an active alert produced no mail. No registry value changes in
                    // this branch.
                    if (resultHdd.HealthAlert && healthAlreadySent)
                    {
                        _log.Info("Alert salute disco gia' notificato in precedenza: email non re-inviata.");
                    }
                    if (resultHdd.WriteAlert && writeAlreadySentToday)
                    {
                        _log.Info("Alert scrittura disco gia' inviato oggi: email non re-inviata.");
                    }
                }

                // Se l'alert salute e' rientrato, resetta il flag per riabilitare la notifica futura
                if (!resultHdd.HealthAlert && healthAlreadySent)
                {
                    // Writes false instead of deleting the value. FlagBoolDaRegistro then reads it
                    // as false, and a later health alert sends a new mail.
                    try { Due_SettingsUtils.SetConfigurationValueFromRegistry("ApplicationInstaller", "DiskHealthMailSent", false); } catch { }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Errore nella gestione invio mail monitoraggio dischi.", ex);
            }
        }

        /// <summary>
        /// Reads a registry flag more loosely than the bool properties above. bool.Parse is tried
        /// first, and "1" is accepted as true if that fails. Read errors, an empty value or
        /// anything else give false.
        /// </summary>
        private bool FlagBoolDaRegistro(string sezione, string key)
        {
            string v;
            try
            {
                v = Due_SettingsUtils.GetConfigurationValueFromRegistry(sezione, key);
            }
            catch { return false; }
            if (!Due_StringUtils.HasContent(v)) return false;
            try { return bool.Parse(v); }
            catch { return v == "1"; }
        }

        /// <summary>
        /// Builds the detail block of a disk alert mail: an optional alert-type line, the readable
        /// report, a separator, then the raw JSON from the monitor.
        /// </summary>
        private string BuildDettaglioDisco(DiskMonitorResult resultHdd, string nota)
        {
            StringBuilder sb = new StringBuilder();
            if (Due_StringUtils.HasContent(nota))
            {
                sb.AppendLine("Tipo avviso: " + nota);
                sb.AppendLine();
            }
            sb.AppendLine(resultHdd.ReadableText);
            sb.AppendLine();
            sb.AppendLine("=============================================");
            sb.AppendLine("Dettaglio tecnico (JSON):");
            sb.AppendLine(resultHdd.JsonData);
            return sb.ToString();
        }

        /// <summary>
        /// Composizione ed invio della mail di avviso all'assistenza,
        /// con le informazioni su licenza e cliente.
        /// </summary>
        private void InviaMailAvvisoAdAssistenza(string tagOggetto, string titolo, string dettaglio)
        {
            // Every failure while building or sending the mail is logged by the catch at the end.
            // Callers get no result and no exception.
            try
            {
                // --- Informazioni di licenza e cliente ---
                string encryptedKey = null;     // chiave cifrata
                string licenseKey = null;        // chiave in chiaro
                string licensedCompany = null;
                string licensedVatNumber = null;
                string resellerName = null;

                // License fields come from DueSoftwareInfo. The stored license key is decrypted
                // with the fixed crypto key, so the mail can show both the plain and the encrypted
                // form. A failed decryption only leaves the plain form empty.
                try
                {
                    Due_SoftwareInstanceInfo sii = this.DueSoftwareInfo;
                    if (sii != null)
                    {
                        encryptedKey = sii.LicenseKey;
                        licensedCompany = sii.CompanyName;
                        licensedVatNumber = sii.CompanyBusinessCode;
                        resellerName = sii.ResellerCompanyName;

                        if (Due_StringUtils.HasContent(encryptedKey))
                        {
                            try
                            {
                                licenseKey = this.CryptographyManager.Decrypt(encryptedKey, Due_CryptographyManager.CRYPTO_KEY);
                            }
                            catch (Exception exDec)
                            {
                                _log.Warn("Impossibile decifrare la chiave licenza per la mail di assistenza.", exDec);
                            }
                        }
                    }
                }
                catch (Exception exInfo)
                {
                    _log.Warn("Impossibile leggere le info licenza DUE per la mail di assistenza.", exInfo);
                }

                // Fields that could not be read are replaced by "(non disponibile)". The subject
                // and body then always contain text in every slot.
                if (!Due_StringUtils.HasContent(licenseKey)) licenseKey = "(non disponibile)";
                if (!Due_StringUtils.HasContent(encryptedKey)) encryptedKey = "(non disponibile)";
                if (!Due_StringUtils.HasContent(licensedCompany)) licensedCompany = "(non disponibile)";
                if (!Due_StringUtils.HasContent(licensedVatNumber)) licensedVatNumber = "(non disponibile)";
                if (!Due_StringUtils.HasContent(resellerName)) resellerName = "(non disponibile)";

                // Environment.MachineName identifies the PC in both subject and body.
                string pcName = Environment.MachineName;

                // --- Corpo del messaggio ---
                StringBuilder sbBody = new StringBuilder();
                if (Due_StringUtils.HasContent(titolo))
                {
                    sbBody.AppendLine(titolo);
                    sbBody.AppendLine();
                }
                sbBody.AppendLine("Ragione sociale cliente : " + licensedCompany);
                sbBody.AppendLine("Partita IVA             : " + licensedVatNumber);
                sbBody.AppendLine("Rivenditore             : " + resellerName);
                sbBody.AppendLine("Licenza DUE (in chiaro) : " + licenseKey);
                sbBody.AppendLine("Licenza DUE (cifrata)   : " + encryptedKey);
                sbBody.AppendLine("Computer                : " + pcName);
                sbBody.AppendLine("Data/ora                : " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                sbBody.AppendLine();
                if (Due_StringUtils.HasContent(dettaglio)) sbBody.AppendLine(dettaglio);

                // The SMTP user and password are stored encrypted and decrypted at send time with
                // the same fixed key. The following statement sets
                // ServicePointManager.SecurityProtocol, which applies to every later connection
                // opened by this process, not only this mail.
                string smtpUser = this.CryptographyManager.Decrypt("<ENCRYPTED_SMTP_USER>", Due_CryptographyManager.CRYPTO_KEY);
                string smtpPwd = this.CryptographyManager.Decrypt("<ENCRYPTED_SMTP_PASSWORD>", Due_CryptographyManager.CRYPTO_KEY);

                // Forza TLS 1.2
                try { ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; } catch { }

                using (System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage())
                {
                    message.From = new System.Net.Mail.MailAddress("info@vendor.example");
                    message.To.Add("assistenza@vendor.example");
                    // The subject reads "[tag] company - Lic key - pc". Missing values show as the
                    // placeholder set above.
                    message.Subject = string.Format("[{0}] {1} - Lic {2} - {3}", tagOggetto, licensedCompany, licenseKey, pcName);
                    message.Body = sbBody.ToString();

                    using (System.Net.Mail.SmtpClient smtpClient = new System.Net.Mail.SmtpClient("pro.eu.turbo-smtp.com", 587))
                    {
                        // With EnableSsl on the submission port, SmtpClient upgrades the
                        // connection with STARTTLS before it sends the credentials.
                        smtpClient.EnableSsl = true;
                        smtpClient.Credentials = new System.Net.NetworkCredential(smtpUser, smtpPwd);
                        smtpClient.Timeout = 30000; // evita di restare appesi se la rete e' caduta
                        smtpClient.Send(message);
                    }
                }
                _log.Info("Mail '" + tagOggetto + "' inviata a assistenza@vendor.example (cliente " + licensedCompany + ", licenza " + licenseKey + ").");
            }
            catch (Exception ex)
            {
                _log.Error("Errore durante l'invio della mail '" + tagOggetto + "' ad assistenza.", ex);
            }
        }

        /// <summary>
        /// Fails the environment check with InvalidOperationException if any of the four pooled
        /// managers is missing. Each getter caches what it finds, so the check also preloads those
        /// fields for later steps.
        /// </summary>
        protected override void InternalCheckEnvironment()
        {
            _log.Info("Checking ProductExecutableName...");
            

            _log.Info("Checking SoftwareInstanceInfoManager...");
            if (this.SoftwareInstanceInfoManager == null)
            {
                throw new InvalidOperationException("The Software Instance Info Manager was not found");
            }

            _log.Info("Checking CryptographyManager...");
            if (this.CryptographyManager == null)
            {
                throw new InvalidOperationException("The Cryptography Manager was not found");
            }

            _log.Info("Checking CompressionManager...");
            if (this.CompressionManager == null)
            {
                throw new InvalidOperationException("The Compression Manager was not found");
            }

            _log.Info("Checking SqlServerBackupRestoreManager...");
            if (this.SqlServerBackupRestoreManager == null)
            {
                throw new InvalidOperationException("The Sql Server Backup and Restore Manager was not found");
            }
        }

        /// <summary>
        /// Zips the product folder into the backup root folder, creating the root if needed. The
        /// archive is named after the fixed folder name plus the compact reverse date-time, for
        /// example "DUE_&lt;datetime&gt;.zip". Compression level 9 is used, and the directory and
        /// file exclusion regexes are applied.
        /// </summary>
        private void BackupCurrentFolder()
        {
            try
            {
                _log.InfoFormat("Starting folder backup...");
                if (!Directory.Exists(this.SoftwareInstanceInfoManager.ProductBackupsRootFolderPath))
                {
                    _log.Info("Creating backup directory " + this.SoftwareInstanceInfoManager.ProductBackupsRootFolderPath);
                    Directory.CreateDirectory(this.SoftwareInstanceInfoManager.ProductBackupsRootFolderPath);
                }
                string backupFileName = this.ProductExecutableFolderName + "_" + Due_DateUtils.GetCompactReverseDateTime(DateTime.Now) + ".zip";
                _log.Info("Creating backup on file name " + backupFileName);
                string backupFilePath = IOPath.Combine(this.SoftwareInstanceInfoManager.ProductBackupsRootFolderPath, backupFileName);
                _log.Info("Creating backup on file path " + backupFilePath);

                this.CompressionManager.CompressFolder(
                        this.ProductExecutableFolderPath,
                        new FileInfo(backupFilePath),
                        9, this.DirectoriesNotBackupedRegex, this.FilesNotBackupedRegex);
                _log.InfoFormat("Folder backup completed");
            }
            catch (Exception ex)
            {
                // The error is reported to the user here and then rethrown. SafeInstall's catch
                // then reports the failure again under code 10013.
                this.OnError(10006, "Errore di backup della cartella",
                    string.Format("Non è stato possibile eseguire il backup della cartella per il software {0}.", ProductExecutableFriendlyName), ex);
                throw ex;
            }
        }

        /// <summary>
        /// Opens a connection from the registry-based provider for the application key and asks the
        /// backup manager for full backups of every database that matches BackupDatabasesPattern.
        /// Errors are reported with code 10007 and rethrown, like the folder backup.
        /// </summary>
        private void BackupCurrentDB()
        {
            try
            {
                _log.Info("Starting DBs backup...");
                Due_SqlRegistryCurrentApplicationInstanceConnectionProvider connectionProvider = 
                    new Due_SqlRegistryCurrentApplicationInstanceConnectionProvider("DUE");
                SqlConnection conn = connectionProvider.GetNewConnection() as SqlConnection;
                _log.InfoFormat("Created connection to server '{0}'", conn.DataSource);
                this.SqlServerBackupRestoreManager.ExecuteFullBackupDatabases(
                    conn, this.BackupDatabasesPattern, null);
                _log.Info("DBs backup completed");
            }
            catch (Exception ex)
            {
                this.OnError(10007, "Errore di backup del DB",
                    string.Format("Non è stato possibile eseguire il backup dei database per il software {0}.", ProductExecutableFriendlyName), ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes the handler's downloaded upgrade and reports a failure with code 10008 without
        /// rethrowing. The error text reads AvailableUpgrade.VersionString, so it expects the
        /// handler to hold an available upgrade.
        /// </summary>
        private void SafeDeleteUpgradeDownload()
        {
            try
            {
                _log.Info("Starting deleting upgrade download...");
                this._handler.DeleteUpgradeDownload();
                _log.Info("Upgrade download deleted");
            }
            catch (Exception ex)
            {
                this.OnError(10008, "Errore",
                    string.Format("Non è stato possibile eliminare l'installer della versione {0} per il software {1}.\r\nSe possibile, eliminarlo manualmente utilizzando del informazioni presenti di seguito.", this._handler.AvailableUpgrade.VersionString, this.SoftwareInstanceInfoManager.CurrentProductName), ex);
            }
        }

        /// <summary>
        /// Downloads the upgrade installer through the shared handler. A failure is reported with
        /// code 10009 and not rethrown, so callers cannot tell success from failure by the return.
        /// </summary>
        private void SafeDownloadUpgradeInstaller()
        {
            try
            {
                _log.Info("Starting downloading upgrade installer...");
                this._handler.Download();
                _log.Info("Upgrade installer downloaded successfully");
            }
            catch (Exception ex)
            {
                this.OnError(10009, "Errore di download",
                    string.Format("Non è stato possibile scaricare l'installer della versione {0} per il software {1}.",
                    this._handler.AvailableUpgrade.VersionString,
                    this.SoftwareInstanceInfoManager.CurrentProductName), ex);
            }
        }

        /// <summary>
        /// Asks, in order, to back up the folder, back up the database and start the upgrade.
        /// Declining a backup leads to a second prompt: accepting cancellation launches the product
        /// and returns false, while refusing it continues without that backup. Declining the final
        /// prompt also launches the product. True is returned only after the installer process
        /// starts. Any exception is reported with code 10013 and gives false.
        /// </summary>
        private bool SafeInstall()
        {
            _log.InfoFormat("Running safe install...");
            try
            {
                _log.Debug("Asking user to backup folder...");
                // Format placeholders: {0} is the upgrade version and {1} the product's friendly
                // name. The same mapping holds for every prompt in this method.
                if (this.OnUserActionRequested(10010, "Backup cartella",
                            string.Format("Ora l'installer procederà con un backup della cartella del software {1}.\r\nSe si decide di non procedere con il backup della cartella, verrà data la possibilità di annullare la procedura di aggiornamento, ed il software {1} verrà avviato normalmente.\r\nSarà comunque possibile procedere con l'installazione dell'aggiornamento {0} in un secondo momento.\r\n\r\nProcedere con il backup della cartella del software {1} ?",
                                            _handler.AvailableUpgrade.VersionString, this.ProductExecutableFriendlyName)))
                {
                    _log.Debug("Starting backup...");
                    this.BackupCurrentFolder();
                }
                else
                {
                    _log.Debug("Backup not started. Asking user if procedure must exit");
                    if (this.OnUserActionRequested(10020, "Annullamento procedura",
                                string.Format("Il backup del software {1} non è stato eseguito.\r\n\r\nSi desidera annullare la procedura di aggiornamento alla versione {0}, ed avviare il software {1} normalmente ?",
                                _handler.AvailableUpgrade.VersionString, this.ProductExecutableFriendlyName)))
                    {
                        _log.Debug("Canceling upgrade procedure, running product...");
                        this.RunProduct();
                        return false;
                    }
                }

                _log.Debug("Asking user to backup database...");
                if (this.OnUserActionRequested(10011, "Backup database",
                            string.Format("Backup della cartella correttamente eseguito.\r\nOra l'installer procederà con un backup del database del software {1}.\r\nSe si decide di non procedere con il backup del database, verrà data la possibilità di annullare la procedura di aggiornamento, ed il software {1} verrà avviato normalmente.\r\nSarà comunque possibile procedere con l'installazione dell'aggiornamento {0} in un secondo momento.\r\n\r\nProcedere con il backup del database del software {1} ?", 
                                            _handler.AvailableUpgrade.VersionString, this.ProductExecutableFriendlyName)))
                {
                    _log.Debug("Starting database backup...");
                    this.BackupCurrentDB();
                }
                else
                {
                    _log.Debug("Database backup refused. Asking user if procedure must exit");
                    if(this.OnUserActionRequested(10030, "Annullamento procedura",
                                string.Format("Il backup dei database relativi al software {1} non è stato eseguito.\r\n\r\nSi desidera annullare la procedura di aggiornamento alla versione {0}, ed avviare il software {1} normalmente ?",
                                            _handler.AvailableUpgrade.VersionString, this.ProductExecutableFriendlyName)))
                    {
                        _log.Debug("Canceling upgrade procedure, running product...");
                        this.RunProduct();
                        return false;
                    }
                }

                _log.Debug("Ready to start upgrade installation");
                if (!this.OnUserActionRequested(10012, "Aggiornamento",
                            string.Format("Le operazioni preliminari sono state eseguite con successo.\r\nOra l'installer procederà con l'aggiornamento del database e della cartella del software {1}.\r\nSe si decide di non procedere con l'installazione della nuova versione {0}, la procedura di installazione verrà annullata, ed il software {1} verrà avviato normalmente.\r\nSarà comunque possibile procedere con l'installazione dell'aggiornamento {0} in un secondo momento.\r\n\r\nProcedere con l'aggiornamento del software {1} ?", 
                                        this._handler.AvailableUpgrade.VersionString, this.ProductExecutableFriendlyName)))
                {
                    _log.Debug("Upgrade installation skipped. Running product...");
                    this.RunProduct();
                    return false;
                }

                _log.InfoFormat("Executing installer from path " + this._handler.AvailableUpgradePackageFilePath);
                // The upgrade package is started as a separate process and not waited for. A true
                // return means only that it started.
                Process p = new Process();
                p.StartInfo.FileName = this._handler.AvailableUpgradePackageFilePath; 
                p.Start();
                _log.InfoFormat("Installer launched from path " + this._handler.AvailableUpgradePackageFilePath);
                return true;
            }
            catch(Exception ex)
            {
                this.OnError(10013, "Errore di installazione",
                    string.Format("Non è stato possibile eseguire l'installazione della versione {0} per il software {1}.\r\nSe possibile, inviare all'assistenza le informazioni presenti di seguito.", 
                    _handler.AvailableUpgrade.VersionString, ProductExecutableFriendlyName), ex);
            }
            return false;
        }

        /// <summary>
        /// Starts the product executable. When SendAuthorizationKeyToProduct is true, it passes the
        /// dated, encrypted key as a single /k=&lt;key&gt; argument. Start failures are reported
        /// with code 10014 and not rethrown.
        /// </summary>
        private void RunProduct()
        {
            _log.InfoFormat("Running product at '{0}' with key '{1}'", ProductExecutablePath, ProductExecutableKey);
            try
            {
                Process p = new Process();
                p.StartInfo.FileName = this.ProductExecutablePath;
                if(this.SendAuthorizationKeyToProduct)
                {
                    p.StartInfo.Arguments = "/k=" + ProductExecutableKey;
                }
                p.Start();
            }
            catch (Exception ex)
            {
                this.OnError(10014, "Errore di avvio",
                    string.Format("Non è stato possibile eliminare l'installer della versione {0} per il software {1}.\r\nSe possibile, eliminarlo manualmente utilizzando del informazioni presenti di seguito.",
                    this._handler.AvailableUpgrade.VersionString, this.SoftwareInstanceInfoManager.CurrentProductName), ex);
            }
        }

        /// <summary>
        /// Builds the shared installation context. Each manager is fetched fresh from the pool
        /// instead of through the cached properties. The database type is parsed only when dbUpd=1,
        /// so a missing or invalid dbType throws only in that case. IsCurrentPcHostingCompanyDb is
        /// evaluated once here and passed in as a fixed value.
        /// </summary>
        private void GetNewContext()
        {
            _log.Info("Setting up new Context...");

            Due_UpgradeHandler.DbType? typeOfDatabaseToUpdate = null;
            if (this.DbUpdateHasBeenRequested)
            {
                typeOfDatabaseToUpdate = this.TypeOfDatabaseToUpdate;
            }

            _log.Debug("Instantiating new Due_AI_Context instance...");
            this.Context = new Due_AI_Context(
                _handler,
                Due_ManagersPool.GetManager<Due_ConnectionManager>(),
                Due_ManagersPool.GetManager<Due_SqlServerBackupRestoreManager>(),
                Due_ManagersPool.GetManager<Due_SqlScriptsManager>(),
                Due_ManagersPool.GetManager<Due_CompressionManager>(),
                Due_ManagersPool.GetManager<Due_SoftwareInstanceInfoManager>(),
	            Due_ManagersPool.GetManager<AutoDiscoveringSoftwareInfoManager>(),
                this.IsCurrentPcHostingCompanyDb,
                this.DirectoriesNotBackupedRegex,
                this.FilesNotBackupedRegex,
                this.BackupDatabasesPattern,
                this.DbToUpdateConnStr,
                typeOfDatabaseToUpdate,
                Due_ManagersPool.GetManager<Due_SqlServerInfoManager>());

            _log.Debug("Setting events handlers");

            // The handlers are assigned with =, replacing whatever those context members held.
            // Every context built here therefore reports to exactly this workflow's relays.
            this.Context.UserActionRequested = Context_UserActionRequested;
            this.Context.Info = Context_Info;
            this.Context.Warning = Context_Warning;
            this.Context.Error = Context_Error;
            // eventi custom
            this.Context.StepStarted = Context_StepStarted;
            this.Context.StepCompleted = Context_StepCompleted;
            this.Context.NewMultiStepAction = Context_NewMultiStepAction;
            this.Context.ReportProgress = Context_ReportProgress;
            this.Context.MultiStepActionCompletion = Context_MultiStepActionCompletion;
            this.Context.ActiveStepProgressChanged = Context_ActiveStepProgressChanged;
            this.Context.FileSelectionRequested = Context_FileSelectionRequested;
        }

        /// <summary>
        /// Sequence: log the parameters, fix the installer location, clean old copies, build the
        /// context, run the health checks and the helper workflows, choose and run one main
        /// workflow, launch the news helper, clean up again. Any exception that is not caught
        /// locally goes to the final catch, which reports it and waits 10 seconds. After that
        /// catch, InstallationDate and Completed are always set, unless an early return or
        /// Environment.Exit happened first.
        /// </summary>
        protected override void InternalExecute()
        {
            this.Completed = false;
            try
            {
                // Values of the password and dbCnnStr keys (any case) are logged as ****. A
                // failure while logging is recorded and does not stop the run.
                foreach (string k in this.Parameters.Keys)
                {
                    bool isSensitive = k.Equals("password", StringComparison.OrdinalIgnoreCase) ||
                                       k.Equals("dbCnnStr", StringComparison.OrdinalIgnoreCase);
                    _log.InfoFormat("{0}: {1}", k, isSensitive ? "****" : this.Parameters[k]);
                }
            }
            catch (Exception logEx)
            {
                _log.Error(logEx);
            }

            try
            {
                // Waits while a process with the old bootstrapper's file name is running, then
                // deletes that file from the desktop. A delete failure goes to the outer catch.
                DeleteBootstrapperExecutableFromDesktopIfExists();

                // Location handling applies only to an installed product. The proper folder is the
                // parent of the product folder, as computed by
                // IsThisProcessExecutableInVelrovelDirectory.
                if (this.DueInfoManager.IsInstalled)
                {
                    _log.Info("Software is installed, checking Application Installer location...");
                    bool isThisProcessExecutableInVelrovelDirectory = this.IsThisProcessExecutableInVelrovelDirectory();
                    bool mustDeployExecutableInVelrovelDirectory = this.MustDeployExecutableInVelrovelDirectory();

                    // A copy is made only when this process runs elsewhere and the proper folder
                    // lacks an installer at least as new as this one.
                    if (!isThisProcessExecutableInVelrovelDirectory && mustDeployExecutableInVelrovelDirectory)
                    {
                        _log.Info("Deploy Application Installer in proper location");
                        DeployExecutableInVelrovelDirectory();
                    }

                    if (MustCreateShortcutInDesktop())
                    {
                        _log.Info("Creating shortcut in desktop");
                        CreateShortcutInDesktop();
                    }
                    if (IsUpdatingExistingApplicationInstaller())
                    {
                        _log.Info("IsUpdatingExistingApplicationInstaller");
                        UpdateAllApplicationInstallerExecutablesInVelrovelDirectory();
                    }
                    // The location is checked again after the copy. If this process still runs
                    // from elsewhere, the copy in the proper folder is started with the same
                    // parameters and this run returns at once, leaving Completed false and
                    // building no context.
                    if (!IsThisProcessExecutableInVelrovelDirectory())
                    {
                        _log.Info("Executing Application Installer from proper location");
                        StartExecutableInVelrovelDirectory();
                        return;
                    }
                }

                // Old installer executables and shortcuts are removed both here and again after
                // the main workflow.
                EliminaVecchiEseguibiliApplicationInstaller();
                EliminaCollegamentiAVecchiEseguibiliApplicationInstaller();

                // From here on, Context is non-null. The checks below call it directly.
                this.GetNewContext();

                Due_AI_AWokflow workflow = null;

                // Controllo dei progressivi (idsequences) in esaurimento
                try
                {
                    // Sequence check. Only NoConnectionException is caught here. Any other failure
                    // from the query, the message box or the mail goes to the outer catch and
                    // skips every later step of the run.
                    List<OutOfSpaceTable> lstTablesOutOfSpace = Context.AlertTableOutOfSpace();
                    if (lstTablesOutOfSpace.Count > 0)
                    {
                        string tablesmsg = string.Empty;
                        // Mail assistenza - dettaglio entità in esaurimento con valori effettivi
                        StringBuilder sbProgDettaglio = new StringBuilder();
                        foreach (OutOfSpaceTable objOutOfSpace in lstTablesOutOfSpace)
                        {
                            if (string.IsNullOrEmpty(tablesmsg))
                                tablesmsg = objOutOfSpace.TableName;
                            else
                            {
                                tablesmsg += ", " + objOutOfSpace.TableName;
                            }
                            // ActualDataValue is treated as a fraction of available numbers and
                            // multiplied by 100 for display. For example, 0.035 prints as "3.5%".
                            // InvariantCulture keeps the decimal point as a dot.
                            sbProgDettaglio.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Entita' {0}: {1:0.##}% progressivi ancora disponibili (valore massimo {2:0}).",
                                objOutOfSpace.TableName, objOutOfSpace.ActualDataValue * 100, objOutOfSpace.MaxDataValue));
                        }
                        MessageBox.Show(string.Format("Si stanno esaurendo i record disponibili per le seguenti entità: {0}. \n Contattare con URGENZA l'amministratore di sistema e l'assistenza selvario. ", tablesmsg), "selvaRioInstaller - ATTENZIONE",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        _log.Warn("Progressivi (idsequences) in esaurimento per: " + tablesmsg);

                        // Notifica all'assistenza al massimo una volta al giorno
                        DateTime nowProg = DateTime.Now;
                        string todayProgStr = nowProg.ToString("yyyy-MM-dd");
                        string lastProgMailDate = null;
                        try { lastProgMailDate = Due_SettingsUtils.GetConfigurationValueFromRegistry("ApplicationInstaller", "ProgressiviMailLastDate"); } catch { }
                        // Once a day at most, shared across runs. The stored
                        // ProgressiviMailLastDate is compared as text with today's yyyy-MM-dd, and
                        // the marker is written after the mail call returns.
                        if (!todayProgStr.Equals(lastProgMailDate))
                        {
                            InviaMailAvvisoAdAssistenza(
                                "PROGRESSIVI",
                                "Progressivi (idsequences) in esaurimento sul database del cliente (soglia <= 4% disponibile).",
                                "Entita' con progressivi vicini all'esaurimento:" + Environment.NewLine + Environment.NewLine + sbProgDettaglio.ToString());
                            try { Due_SettingsUtils.SetConfigurationValueFromRegistry("ApplicationInstaller", "ProgressiviMailLastDate", todayProgStr); } catch (Exception exReg) { _log.Warn("Data mail progressivi non salvata.", exReg); }
                        }
                        else
                        {
                            _log.Info("Alert progressivi gia' inviato oggi: email non re-inviata.");
                        }
                    }
                }
                catch (DueApplicationInstaller.Due.ApplicationInstaller.NoConnectionException)
                {
                    _log.Info("Parametri di connessione al database non corretti. Non ho potuto controllare lo spazio residuo sul database. Chiudere il DUE e riprovare.");
                }

                // Controllo spazio disponibile su ciascun database - ogni 10 giorni
                DateTime actualDate = DateTime.Now;
                // The remainder is zero only on the 10th, 20th and 30th of a month. The gap
                // between checks therefore varies: 11 days after the 30th of a 31-day month, and
                // February skips from the 20th to March 10th. This mail has no daily marker, so
                // every run on those days sends it again.
                if (actualDate.Day % 10 == 0)  // ogni 10 giorni
                {
                    try
                    {
                        List<OutOfSpaceDB> lstDbOutOfSpace = Context.AlertDBOutOfSpace();

                        if (lstDbOutOfSpace.Count > 0)
                        {
                            string dbsmsg = string.Empty;
                            foreach (OutOfSpaceDB objOutOfSpace in lstDbOutOfSpace)
                            {
                                if (string.IsNullOrEmpty(dbsmsg))
                                    dbsmsg = objOutOfSpace.DatabaseName;
                                else
                                {
                                    dbsmsg += ", " + objOutOfSpace.DatabaseName;
                                }
                            }
                            MessageBox.Show(string.Format("Sta finendo lo spazio per i seguenti database: {0}. Contattare l'amministratore di sistema. Per maggiori informazioni lanciare la stored procedure: [usp_get_db_files_near_maxsize]. ", dbsmsg), "selvaRioInstaller - ATTENZIONE", 
                                MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            _log.Warn("Spazio in esaurimento sui database: " + dbsmsg);
                            InviaMailAvvisoAdAssistenza(
                                "SPAZIO DB",
                                "Spazio in esaurimento sui database SQL del cliente.",
                                "Database vicini al limite di dimensione: " + dbsmsg + Environment.NewLine + Environment.NewLine + "Per il dettaglio dei file vicini al massimo, eseguire la stored procedure: usp_get_db_files_near_maxsize.");
                        }
                    }
                    catch (DueApplicationInstaller.Due.ApplicationInstaller.NoConnectionException)
                    {
                        _log.Info("Parametri di connessione al database non corretti. Non ho potuto controllare lo spazio residuo sul database. Chiudere il DUE e riprovare.");
                    }
                }

                // Controllo spazio disponibile su ciascun disco rigido - ogni 10 giorni
                DateTime actualDateDrive = DateTime.Now;
                if (actualDateDrive.Day % 10 == 0)  // ogni 10 giorni
                {
                    // Drive check on the same days. The percentage uses integer division: 40 GB
                    // free on a 1000 GB drive gives 4 and triggers the warning, and 5.9% truncates
                    // to 5 and also triggers. Only ready, fixed drives are tested.
                    DriveInfo[] allDrives = DriveInfo.GetDrives();
                    StringBuilder sbDischiInEsaurimento = new StringBuilder();
                    foreach (DriveInfo d in allDrives)
                    {
                        Console.WriteLine("Drive {0}", d.Name);
                        Console.WriteLine("  Drive type: {0}", d.DriveType);
                        if (d.IsReady == true && d.DriveType == DriveType.Fixed && (d.TotalFreeSpace * 100 / d.TotalSize) <= 5)
                        {
                            MessageBox.Show(string.Format("Attenzione lo spazio sull'unità {0}-{1} sta per esaurire.\n Contattare con URGENZA l'amministratore di sistema e l'assistenza selvario. ", d.Name, d.VolumeLabel), "selvaRioInstaller - ATTENZIONE",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            // 1073741824 is 1024³, so these are binary gigabytes, truncated. 1.9
                            // GB free shows as 1.
                            long libGb  = d.TotalFreeSpace / 1073741824;
                            long totGb  = d.TotalSize / 1073741824;
                            long pctLib = d.TotalFreeSpace * 100 / d.TotalSize;
                            sbDischiInEsaurimento.AppendLine(string.Format("Unita' {0} ({1}): libero {2} GB su {3} GB ({4}% libero)",
                                d.Name, d.VolumeLabel, libGb, totGb, pctLib));
                        }
                    }
                    // One mail lists all low drives together. Like the database space mail, it has
                    // no daily marker.
                    if (sbDischiInEsaurimento.Length > 0)
                    {
                        _log.Warn("Spazio in esaurimento su una o piu' unita':" + Environment.NewLine + sbDischiInEsaurimento.ToString());
                        InviaMailAvvisoAdAssistenza(
                            "SPAZIO DISCO",
                            "Spazio in esaurimento su una o piu' unita' del cliente (soglia <= 5% libero).",
                            sbDischiInEsaurimento.ToString());
                    }
                }

                // Controllo di integrità del disco locale
                DiskMonitorResult resultHdd = DiskMonitor.MonitoraDischi();
                // The disk monitor result is logged in full either way. Whether mail is sent is
                // decided separately from its HealthAlert and WriteAlert flags.
                if(resultHdd.Alert)
                {
                    _log.Warn("***** Utilizzo anomalo del disco *****" + Environment.NewLine + resultHdd.ReadableText);
                    _log.Info("Dettaglio JSON monitoraggio dischi: " + resultHdd.JsonData);
                }
                else
                {
                    _log.Info("Utilizzo normale del disco: " + resultHdd.JsonData);
                }

                // Invio mail ad assistenza quando viene rilevato un problema su SALUTE o SCRITTURA del disco
                InviaMailMonitoraggioDischiAdAssistenza(resultHdd);

                // These five helper workflows always run, in this order, all on the same Context,
                // before any main workflow is chosen. An exception from any of them skips the rest
                // of the run.
                Due_AI_AssistenzaSoftwareDownloadInstallWorkflow swAssist = new Due_AI_AssistenzaSoftwareDownloadInstallWorkflow(Context);
                swAssist.Execute();

                Due_AI_Framework48DownloadInstallWorkflow f48 = new Due_AI_Framework48DownloadInstallWorkflow(Context);
                f48.Execute();

                Due_AI_FEDownloadInstallWorkflow wfFE = new Due_AI_FEDownloadInstallWorkflow(Context);
                wfFE.Execute();
                Due_AI_selvarioNewsDownloadInstallWorkflow wfNews = new Due_AI_selvarioNewsDownloadInstallWorkflow(Context);
                wfNews.Execute();
                Due_AI_RustDeskDownloadInstallWorkflow wfRustDesk = new Due_AI_RustDeskDownloadInstallWorkflow(Context);
                wfRustDesk.Execute();

                // creating a new db...
                if (this.DbCheckEPOSDbHasBeenRequested)
                {
                    // Target server, database name and credentials for the new database come from
                    // the server, dbName, userName and password parameters and are stored on
                    // Context.
                    _log.Info("A new db creation has been requested...");

                    Context.TargetInstanceName = this.Parameters.SafeGet<string>("server", null);
                    Context.DbNameToCreate = this.Parameters.SafeGet<string>("dbName", null);
                    Context.UserNameToCreateDb = this.Parameters.SafeGet<string>("userName", null);
                    Context.PasswordToCreateDb = this.Parameters.SafeGet<string>("password", null);

                    // è già attivo un db
                    Due_SqlServerInfoManager.SQLServerInstance instance = new Due_SqlServerInfoManager.SQLServerInstance(
                        Context.TargetInstanceName,
                        Context.UserNameToCreateDb,
                        Context.PasswordToCreateDb,
                        Context.DbNameToCreate);

                    // The database is created only when the instance check says it is not running.
                    // A creation failure is logged and the run returns immediately, with Completed
                    // still false.
                    if (!instance.IsRunning())
                    {
                        try
                        {
                            Due_CreateNewDatabaseIfNeededCommand cmdNewDb = new Due_CreateNewDatabaseIfNeededCommand();
                            cmdNewDb.Execute(Context.TargetInstanceName, Context.DbNameToCreate, Context.UserNameToCreateDb, Context.PasswordToCreateDb);
                        }
                        catch (Exception ex)
                        {
                            _log.Error("EPOS db creation error: " + ex.Message);
                            return;
                        }

                        _log.Info("New EPOS db successfully created.");
                    }
                    else
                    {
                        _log.Info("EPOS db already exists.");
                    }
                }

                // checking actions to be executed
                if (this.DueReservedOperationHaveBeenRequested())
                {
                    // Reserved operations replace the install checks below. Within them, the
                    // auto-check path runs first. Then the delayed-installation prompt is handled,
                    // and finally one workflow is chosen by the fixed priority: delayed install,
                    // local prerequisites, local SQL Server, local product, demo management, local
                    // update package, database update, binary update, POS database check.
                    if (this.AutoCheck)
                    {
                        // If none of the four named processes is running, the process ends with
                        // exit code 0. Nothing after this point runs, including Completed = true.
                        if (!Due_ProcessUtils.IsRunning("avvioAutomaticoEasyPOS") &&
                            !Due_ProcessUtils.IsRunning("easyPOS_PuntoTavoli10") &&
                            !Due_ProcessUtils.IsRunning("selvario.main") &&
                            !Due_ProcessUtils.IsRunning("EasyposPrinterServer"))                            
                        {
		                    _log.Info ("selvario Apps are not running.");
                            Environment.Exit(0);
                        }
                        else
                        {
                            // Random.Next excludes its upper bound, so the wait is 1 to 30 whole
                            // minutes. For example, 7 gives 7 × 60 × 1000 = 420000 ms on this
                            // thread.
                            Random random = new Random();
                            int time = random.Next(1, 31);
                            int timeInMilliseconds = time * 60 * 1000;

                            OnInfo(20001, "Attesa check connessione ai server selvario", $"Attesa per {time} minuti...");
                            Console.WriteLine($"Attesa per {time} minuti...");
                            Thread.Sleep(timeInMilliseconds);

                            // Only a licensed installation runs the discovery workflow. It is
                            // executed right here, before the delayed-installation handling below.
                            if(Context.DueInfoManager.IsLicensed())
                            {
                                workflow = new Due_AI_DiscoverDownloadAndExtractWorkflow(Context, true);
                            }
                            else
                            {
                                OnInfo(614676, "Ricerca aggiornamenti", "Non è stata trovata una licenza valida");
                                Thread.Sleep(10000);
                            }

                            _log.InfoFormat("workflow != null = {0}", workflow != null);
                            if (workflow != null)
                            {
                                _log.InfoFormat("workflow = {0}", workflow.GetType().ToString());
                                workflow.Execute();
                            }
                        }
                    }

                    bool delayedInstallationOperationConfirmation = false;
                    // When the installed version already equals the pending update version, the
                    // stored installation date is deleted without asking. Otherwise the user
                    // chooses among Yes (install now), No (ask again on a later run) and Cancel.
                    if (this.InstallationDelayedRunNow)
                    {
                        string actualUpdateVersion = Context.UpgradeHandler.GetActualUpdateVersion();
                        string actualSwVersion = new Version(Context.GetCurrentSoftwareVersion()).ToString();
                        if(actualSwVersion == actualUpdateVersion)
                        {
                            string regKeyName = @"Software\SELVARIO\DUE\NSIS";
                            string regKeyParamName = "InstallationDate";
                            using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(regKeyName, true))
                            {
                                if (regKey != null)
                                {
                                    regKey.DeleteValue(regKeyParamName, false);
                                }
                            }

                            delayedInstallationOperationConfirmation = false;
                        }
                        else
                        {
                            DialogResult installConfirmation = TopMostAlert.Show(
                            "È disponibile un aggiornamento. Vuoi installarlo ora?",
                            "Aggiornamento disponibile", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button1);

                            if (installConfirmation == DialogResult.Yes)
                            {
                                delayedInstallationOperationConfirmation = true;
                                _log.Info("Installation was confirmed from customer operation...");
                            }
                            else
                            {
                                delayedInstallationOperationConfirmation = false;
                                _log.Info("Installation was delayed from customer operation...");
                            }

                            // Cancel asks for confirmation. Yes deletes the stored installation
                            // date, so the pending update is no longer offered. No leaves it
                            // stored.
                            if (installConfirmation == DialogResult.Cancel)
                            {
                                delayedInstallationOperationConfirmation = false;
                                DialogResult removeInstallConfirmation = TopMostAlert.Show(
                                "Attenzione, annullando questa procedura l'aggiornamento sarà revocato! Continuare?",
                                "Importante", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button1);

                                if (removeInstallConfirmation == DialogResult.Yes)
                                {
                                    _log.Info("Installation was removed from customer operation...");
                                    string regKeyName = @"Software\SELVARIO\DUE\NSIS";
                                    string regKeyParamName = "InstallationDate";
                                    using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(regKeyName, true))
                                    {
                                        if (regKey != null)
                                        {
                                            regKey.DeleteValue(regKeyParamName, false);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // InstallationDelayedRunNow reads the registry again here. After a deletion
                    // above it is false, but the confirmation flag is already false on those
                    // paths. A confirmed delayed install runs silently, always backs up and closes
                    // the running processes automatically.
                    if (this.InstallationDelayedRunNow && delayedInstallationOperationConfirmation == true)
                    {
                        _log.Info("Installation from a delayed installation have been requested...");
                        this.Context.SilentInstallation = true;
                        this.Context.IsAlwaysBackup = true;
                        this.Context.IsCloseAllProcessAutomatic = true;
                        _log.Info("Set SilentInstallation TRUE");
                        _log.Info("Set IsAlwaysBackup TRUE");
                        _log.Info("Set IsCloseAllProcessAutomatic TRUE");
                        workflow = new Due_AI_UpdateInstallWorkflow(Context);
                    }
                    else if (this.InstallPrerequisitesFromLocalPackageHasBeenRequested)
                    {
                        _log.Info("Prerequisites installation from local path have been requested...");
                        workflow = new Due_AI_PrerequisitesDownloadInstallWorkflow(Context, this.LocalPrerequisitesSetupPackagePath);
                    }
                    else if (this.InstallSQLServerFromLocalPackageHasBeenRequested)
                    {
                        _log.Info("SQL Server installation from local path have been requested...");
                        workflow = new Due_AI_SqlServerDownloadInstallWorkflow(Context, SqlServerOperation.Install, this.LocalSQLServerSetupPackagePath);
                    }
                    else if (this.InstallProductFromLocalPackageHasBeenRequested)
                    {
                        _log.Info("Product installation from local path have been requested...");
                        workflow = new Due_AI_ProductFullSetupDownloadInstallWorkflow(Context, this.LocalProductFullSetupPackagePath);
                    }
                    else if (this.DemoManagementHasBeenRequested)
                    {
                        _log.Info("Demo management have been requested...");
                        // Demo management and local update packages need an installed product.
                        // Otherwise only an information message is shown and no workflow is
                        // chosen.
                        if (this.DueInfoManager.IsInstalled)
                        {
                            workflow = new Due_AI_DemoManagementWorkflow(Context);
                        }
                        else
                        {
                            OnInfo(23416, "Gestione delle demo", "Prima di poter installare le demo è necessario installare il software");
                        }
                    }
                    else if (this.UpdateFromLocalPackageHasBeenRequested)
                    {
                        _log.Info("An update from a local update package have been requested...");
                        if (this.DueInfoManager.IsInstalled)
                        {

                            Context.UpgradeHandler.UpdateSource = Due_UpgradeHandler.UpdateSources.LocalPackage;
                            // Machines that host the company database, or that were asked to with
                            // sai/sei, simulate the update before installing. Other machines
                            // extract and install directly.
                            if (this.IsCurrentPcHostingCompanyDb || this.SimulateAndInstall)
                            {
                                workflow = new Due_AI_GetUpdateFromLocalDriveExtractSimulateAndInstallWorkflow(Context, this.LocalUpdatePackagePath);
                            }
                            else
                            {
                                workflow = new Due_AI_GetUpdateFromLocalDriveExtractAndInstallWorkflow(Context, this.LocalUpdatePackagePath);
                            }

                        }
                        else
                        {
                            OnInfo(371275, "Installazione aggiornamento Drag&Drop", "Il software non risulta installato, non è quindi possibile installare aggiornamenti.");
                        }
                    }
                    else if (this.DbUpdateHasBeenRequested)
                    {
                        _log.Info("A database update have been requested...");

                        // The connection string for the database update is built from separate
                        // parameters. Only the password is masked in the log.
                        string server = this.Parameters.SafeGet<string>("server", null);
                        _log.InfoFormat("server: {0}", server);

                        string database = this.Parameters.SafeGet<string>("dbName", null);
                        _log.InfoFormat("database: {0}", database);

                        string user = this.Parameters.SafeGet<string>("userName", null);
                        _log.InfoFormat("user: {0}", user);

                        string password = this.Parameters.SafeGet<string>("password", null);
                        _log.Info("password: ****");

                        Context.DatabaseToUpdateConnStr = Due_DbUtils.GetNewSqlConnectionString(server, database, user, password);
                        _log.Info("resulting connectionstring created");

                        Context.SilentInstallation = false;
                        _log.Info("Set SilentInstallation FALSE");

                        workflow = new Due_AI_DatabaseUpdateWorkflow(Context);
                    }
                    else if (this.BinUpdateHasBeenRequested && !IsCurrentPcHostingCompanyDb)
                    {
                        // The binary update runs only on machines that do not host the company
                        // database. It runs interactively: no silent mode, no forced backup, no
                        // automatic process closing.
                        this.Context.SilentInstallation = false;
                        this.Context.IsAlwaysBackup = false;
                        this.Context.IsCloseAllProcessAutomatic = false;
                        _log.Info("Set SilentInstallation FALSE");
                        _log.Info("Set IsAlwaysBackup FALSE");
                        _log.Info("Set IsCloseAllProcessAutomatic FALSE");
                        workflow = new Due_AI_UpdateInstallWorkflow(Context);
                    }
                    else if (CheckPosDbHasBeenRequested)
                    {
                        // The POS check reuses the database-creation fields of the context for its
                        // target, with the type forced to POS.
                        Context.TypeOfDatabaseToUpdate = Due_UpgradeHandler.DbType.POS;
                        Context.TargetInstanceName = this.Parameters.SafeGet<string>("server", null);
                        Context.DbNameToCreate = this.Parameters.SafeGet<string>("dbName", null);
                        Context.UserNameToCreateDb = this.Parameters.SafeGet<string>("userName", null);
                        Context.PasswordToCreateDb = this.Parameters.SafeGet<string>("password", null);
                        workflow = new Due_AI_CheckPosDb(Context);
                    }
                }
                // checking installation conditions
                else if (this.MustInstallPrerequisites())
                {
                    // Install checks, taken only when no reserved operation was requested. They
                    // are evaluated in order and stop at the first true one, so a later predicate,
                    // and any prompt it would show, is reached only when every earlier one is
                    // false.
                    _log.Info("Prerequisites are NOT installed");
                    workflow = new Due_AI_PrerequisitesDownloadInstallWorkflow(Context);
                }
                else if (this.MustInstallSqlServer())
                {
                    _log.Info("\"velrovel\" instance is NOT installed");
                    workflow = new Due_AI_SqlServerDownloadInstallWorkflow(Context, SqlServerOperation.Install);
                }
                else if (this.MustUpgradeSqlServer())
                {
                    _log.Info("\"velrovel\" instance has to be UPGRADED to 2008R2");
                    workflow = new Due_AI_SqlServerDownloadInstallWorkflow(Context, SqlServerOperation.Update);
                }
                else if (this.MustInstallProduct())
                {
                    // Even when installation is due, nothing is chosen unless the user confirms. A
                    // No leaves workflow null.
                    bool installAsFull = this.OnUserActionRequested(0, "Installazione del software",
                        "Sembra che il software non sia installato in questo pc.\nVuoi procedere con l'installazione?\n\nSe il software è già stato installato premi NO e contatta l'assistenza.");
                    if (installAsFull)
                    {
                        workflow = new Due_AI_ProductFullSetupDownloadInstallWorkflow(Context);
                    }
                }
                else if (this.IsCurrentPcHostingCompanyDb || this.SimulateAndInstall)
                {
                    // Simulated update for hosts of the company database or for sai/sei. Without a
                    // license, a message is shown and the thread waits 10 seconds before going on.
                    if(Context.DueInfoManager.IsLicensed())
                    {
                        workflow = new Due_AI_DiscoverDownloadExtractSimulateAndInstallWorkflow(Context);
                    }
                    else
                    {
                        OnInfo(614676, "Ricerca aggiornamenti", "Non è stata trovata la licenza del software");
                        Thread.Sleep(10000);
                    }
                 }
                else if(Context.DueInfoManager.IsLicensed()) 
                {
                    workflow = new Due_AI_DiscoverDownloadAndExtractWorkflow(Context, true);
                }
                else
                {
                    OnInfo(614676, "Ricerca aggiornamenti", "Non è stata trovata una licenza valida");
                    Thread.Sleep(10000);
                }
                
                // At most one main workflow runs here. It is executed on this thread after all the
                // selection above.
                _log.InfoFormat("workflow != null = {0}", workflow != null);
                if (workflow != null)
                {
                    _log.InfoFormat("workflow = {0}", workflow.GetType().ToString());
                    workflow.Execute();
                }

                // After the main workflow, an installed and licensed product also gets the news
                // helper started. It is launched from the news subfolder beside this executable
                // with the license key as its only argument, and it is not waited for.
                if (this.DueInfoManager.IsInstalled)
                {
                    if(Context.DueInfoManager.IsLicensed())
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        startInfo.FileName = IOPath.GetDirectoryName(Application.ExecutablePath) + "\\selvarioNews\\selvarioNews.exe";
                        startInfo.Arguments = this.CurrentSoftwareInstance.LicenseKey;
                        _log.InfoFormat("Executing {0} -- >{1}",startInfo.FileName, this.CurrentSoftwareInstance.LicenseKey);
                        Process.Start(startInfo);

                        workflow = new Due_AI_DiscoverDownloadAndExtractWorkflow(Context, true);
                    }
                    // The desktop copy of this installer is removed only when this process already
                    // runs from the proper folder, so a relaunch never deletes the file it was
                    // started from.
                    bool isThisProcessExecutableInVelrovelDirectory = this.IsThisProcessExecutableInVelrovelDirectory();
                    if (isThisProcessExecutableInVelrovelDirectory)
                    {
                        _log.Info("Deleting Application Installer executable from desktop");
                        DeleteApplicationInstallerFromDesktopIfExists();
                    }
                }

                EliminaVecchiEseguibiliApplicationInstaller();
                EliminaCollegamentiAVecchiEseguibiliApplicationInstaller();

            }
            catch (Exception ex)
            {
                _log.Error(ex);
                // Unexpected errors are reported with code 0 and the exception message. The
                // 10-second sleep keeps the process alive before the method finishes.
                string errMessage =
                                    string.Format("Si è verificato un errore imprevisto durante l'esecuzione del software." +
                                        "\n\nERRORE: {0}", ex.Message);
                this.OnError(0, "Errore imprevisto", errMessage, ex);
                Thread.Sleep(10000);
            }
            
            // Reached after normal completion or after the catch. Early returns and
            // Environment.Exit skip it.
            this.InstallationDate = this.Context != null ? this.Context.InstallationDate : null;
            this.Completed = true;
         }

        /// <summary>
        /// Looks for the bootstrapper under a fixed file name on the current user's desktop. While
        /// a process with that name is running, it polls once a second with no time limit, then
        /// deletes the file.
        /// </summary>
        private void DeleteBootstrapperExecutableFromDesktopIfExists()
        {
            string bootstrapperExecutableFileName = string.Empty;
            bootstrapperExecutableFileName = "selvaRio Bootstrapper.exe";
            string bootstrapperExecutableDesktopLookupPath =
                IOPath.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), bootstrapperExecutableFileName);

            if (File.Exists(bootstrapperExecutableDesktopLookupPath))
            {
                while (Due_ProcessUtils.IsRunning(bootstrapperExecutableFileName))
                {
                    Thread.Sleep(1000);
                }

                File.Delete(bootstrapperExecutableDesktopLookupPath);
            }
        }

        /// <summary>
        /// Removes a desktop file with the same name as this executable. It waits first for other
        /// processes with that name, excluding its own process id. Errors are logged and ignored.
        /// </summary>
        private void DeleteApplicationInstallerFromDesktopIfExists()
        {
            try
            {
                // Get Assembly And Loaction Of Running Exe or Dll
                Assembly asm = Assembly.GetEntryAssembly();
                if (asm != null)
                {
                    string currentExecutableFilePath = asm.Location;
                    _log.Debug("currentExecutableFilePath = " + currentExecutableFilePath);
                    string currentExecutableFileName = IOPath.GetFileName(currentExecutableFilePath);
                    _log.Debug("currentExecutableFileName = " + currentExecutableFileName);

                    string applicationInstallerExecutableDesktopLookupPath =
                        IOPath.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), currentExecutableFileName);
                    _log.Debug("applicationInstallerExecutableDesktopLookupPath = " + applicationInstallerExecutableDesktopLookupPath);
                    if (File.Exists(applicationInstallerExecutableDesktopLookupPath))
                    {
                        int processId = Process.GetCurrentProcess().Id;
                        while (Due_ProcessUtils.IsRunning(currentExecutableFileName, processId))
                        {
                            Thread.Sleep(1000);
                        }

                        File.Delete(applicationInstallerExecutableDesktopLookupPath);
                    }
                }
            }
            catch (Exception ex)
            { 
                _log.Error(ex);
            }
            
        }

        /// <summary>
        /// The proper folder is the parent of the product folder. For example, a product folder
        /// C:\Apps\Prod gives C:\Apps, and the method is true when this executable's path equals
        /// C:\Apps\&lt;own file name&gt;, ignoring case. A missing parent folder or no entry
        /// assembly gives false.
        /// </summary>
        private bool IsThisProcessExecutableInVelrovelDirectory()
        { 
            DirectoryInfo applicationInstallerDefaultDirectory = Directory.GetParent(DueInfoManager.ProductExecutableFolderPath);
            _log.Debug("IsThisProcessExecutableInVelrovelDirectory:applicationInstallerDefaultDirectory = " + applicationInstallerDefaultDirectory.FullName);
            if (applicationInstallerDefaultDirectory.Exists)
            { 
                // Get Assembly And Loaction Of Running Exe or Dll
                Assembly asm = Assembly.GetEntryAssembly();
                if(asm != null)
                {
                    string currentExecutableFilePath = asm.Location;
                    _log.Debug("IsThisProcessExecutableInVelrovelDirectory:currentExecutableFilePath = " + currentExecutableFilePath);
                    string currentExecutableFileName = IOPath.GetFileName(currentExecutableFilePath);
                    _log.Debug("IsThisProcessExecutableInVelrovelDirectory:currentExecutableFileName = " + currentExecutableFileName);

                    string preferredExecutableFilePath = IOPath.Combine(applicationInstallerDefaultDirectory.FullName, currentExecutableFileName);
                    _log.Debug("IsThisProcessExecutableInVelrovelDirectory:finalExecutableFilePath = " + preferredExecutableFilePath);
                    return preferredExecutableFilePath.Equals(currentExecutableFilePath, StringComparison.InvariantCultureIgnoreCase);
                }
            }

            return false;
        }

        private bool MustDeployExecutableInVelrovelDirectory()
        {
            DirectoryInfo applicationInstallerDefaultDirectory = Directory.GetParent(DueInfoManager.ProductExecutableFolderPath);
            _log.Debug("MustDeployExecutableInVelrovelDirectory:applicationInstallerDefaultDirectory = " + applicationInstallerDefaultDirectory.FullName);
            if (applicationInstallerDefaultDirectory.Exists)
            {
                // Get Assembly And Loaction Of Running Exe or Dll
                Assembly asm = Assembly.GetEntryAssembly();
                if (asm != null)
                {
                    string currentExecutableFilePath = asm.Location;
                    _log.Debug("MustDeployExecutableInVelrovelDirectory:currentExecutableFilePath = " + currentExecutableFilePath);
                    string currentExecutableFileName = IOPath.GetFileName(currentExecutableFilePath);
                    _log.Debug("MustDeployExecutableInVelrovelDirectory:currentExecutableFileName = " + currentExecutableFileName);

                    string preferredExecutableFilePath = IOPath.Combine(applicationInstallerDefaultDirectory.FullName, "selvaRio Installer.exe");
                    _log.Debug("MustDeployExecutableInVelrovelDirectory:finalExecutableFilePath = " + preferredExecutableFilePath);

                    bool preferredExecutableFileExists = File.Exists(preferredExecutableFilePath);
                    bool currentExecutableIsLastVersion = false;
                    if (preferredExecutableFileExists)
                    {
                        Version currentExecutableVersion = new Version(FileVersionInfo.GetVersionInfo(currentExecutableFilePath).FileVersion);
                        Version preferredExecutableVersion = new Version(FileVersionInfo.GetVersionInfo(preferredExecutableFilePath).FileVersion);
                        currentExecutableIsLastVersion = preferredExecutableVersion >= currentExecutableVersion;
                    }
                    if (preferredExecutableFileExists)
                    {
                        return !currentExecutableIsLastVersion;
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// ToUpper makes the accepted values 1, TRUE and VERO case-insensitive. The default "0"
        /// turns the update off.
        /// </summary>
        private bool IsUpdatingExistingApplicationInstaller()
        {
            string s = this.Parameters.SafeGet<string>("UPDATE_APPLICATION_INSTALLER", "0").ToUpper();
            _log.Info("*IsUpdatingExistingApplicationInstaller = " + s);
            return s.Equals("1") || s.Equals("TRUE") || s.Equals("VERO");
        }
        /// <summary>
        /// Overwrites each listed installer in the proper folder with this executable. Files that
        /// are missing are not created, and the running file itself is skipped.
        /// </summary>
        private void UpdateAllApplicationInstallerExecutablesInVelrovelDirectory()
        {
            DirectoryInfo applicationInstallerDefaultDirectory = Directory.GetParent(DueInfoManager.ProductExecutableFolderPath);
            _log.Info("*applicationInstallerDefaultDirectory = " + applicationInstallerDefaultDirectory.FullName);
            if (applicationInstallerDefaultDirectory.Exists)
            {
                // Get Assembly And Loaction Of Running Exe or Dll
                Assembly asm = Assembly.GetEntryAssembly();
                if (asm != null)
                {
                    string currentExecutableFilePath = asm.Location;
                    _log.Info("*currentExecutableFilePath = " + currentExecutableFilePath);

                    // Lista completa degli installer da aggiornare
                    List<string> targetFileNames = new List<string>();   //devo sovrascrivere tutti gli install...
                    targetFileNames.Add("selvaRio installer.exe");
                    targetFileNames.Add("Valritor installer.exe");
                    targetFileNames.Add("WebApp installer.exe");
                    targetFileNames.Add("Talridex installer.exe");
                    targetFileNames.Add("EllaVel installer.exe");
                    targetFileNames.Add("Due Update.exe");
                    targetFileNames.Add("EasyPos Update.exe");
                    targetFileNames.Add("Speedy Update.exe");
                    targetFileNames.Add("Genio Update.exe");
                    targetFileNames.Add("Gusto Update.exe");
                    targetFileNames.Add("Pronto Update.exe");
                    targetFileNames.Add("Rivenditori selvario Update.exe");
                    targetFileNames.Add("Rivenditori Quanovel Update.exe");
                    foreach (string targetFileName in targetFileNames)
                    {
                        string fullDestinationFilePath = IOPath.Combine(applicationInstallerDefaultDirectory.FullName, targetFileName);
                        _log.Info("fullDestinationFilePath = " + fullDestinationFilePath);
                        // The path is compared ignoring case, so the running copy is never
                        // overwritten even if its path differs only in letter case.
                        if (File.Exists(fullDestinationFilePath) && !fullDestinationFilePath.Equals(currentExecutableFilePath, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Nessuna sovrascrittura se la copia in destinazione è PIÙ RECENTE della sorgente (no-downgrade).
                            if (IsSourceVersionGreaterOrEqual(currentExecutableFilePath, fullDestinationFilePath))
                            {
                                File.Copy(currentExecutableFilePath, fullDestinationFilePath, true);
                            }
                            else
                            {
                                _log.InfoFormat("Skip overwrite di '{0}': la copia presente e' piu' recente di quella corrente (no-downgrade).", fullDestinationFilePath);
                            }
                        }
                    }

                }
            }
        }
        private bool IsSourceVersionGreaterOrEqual(string sourceFilePath, string destinationFilePath)
        {
            try
            {
                Version srcVersion = new Version(FileVersionInfo.GetVersionInfo(sourceFilePath).FileVersion);
                Version dstVersion = new Version(FileVersionInfo.GetVersionInfo(destinationFilePath).FileVersion);
                return srcVersion >= dstVersion;
            }
            catch (Exception ex)
            {
                _log.Warn(string.Format("Impossibile confrontare le versioni di '{0}' e '{1}': procedo con la sovrascrittura.", sourceFilePath, destinationFilePath), ex);
                return true;
            }
        }

        /// <summary>
        /// Copies this executable, and its .config file if present, to the fixed installer name in
        /// the proper folder, overwriting what is there. The path first built from the running file
        /// name is replaced by the fixed name before use. The 10-second pause always happens before
        /// the copy.
        /// </summary>
        private void DeployExecutableInVelrovelDirectory()
        {
            DirectoryInfo applicationInstallerDefaultDirectory = Directory.GetParent(DueInfoManager.ProductExecutableFolderPath);
            _log.Info("DeployExecutableInVelrovelDirectory:applicationInstallerDefaultDirectory = " + applicationInstallerDefaultDirectory.FullName);
            if (applicationInstallerDefaultDirectory.Exists)
            {
                // Get Assembly And Loaction Of Running Exe or Dll
                Assembly asm = Assembly.GetEntryAssembly();
                if (asm != null)
                {
                    string currentExecutableFilePath = asm.Location;
                    _log.Info("DeployExecutableInVelrovelDirectory:currentExecutableFilePath = " + currentExecutableFilePath);
                    string currentExecutableFileName = IOPath.GetFileName(currentExecutableFilePath);
                    _log.Info("DeployExecutableInVelrovelDirectory:currentExecutableFileName = " + currentExecutableFileName);

                    string preferredExecutableFilePath = IOPath.Combine(applicationInstallerDefaultDirectory.FullName, currentExecutableFileName);
                    _log.Info("DeployExecutableInVelrovelDirectory:finalExecutableFilePath = " + preferredExecutableFilePath);
                    System.Threading.Thread.Sleep(10000);
                        preferredExecutableFilePath = IOPath.Combine(applicationInstallerDefaultDirectory.FullName, "selvaRio Installer.exe");
                        _log.Info("DeployExecutableInVelrovelDirectory:finalExecutableFilePath " + preferredExecutableFilePath);
                        // Unlike IsThisProcessExecutableInVelrovelDirectory, this comparison is
                        // case-sensitive, so a path that differs only in letter case is copied
                        // onto itself.
                        if (!preferredExecutableFilePath.Equals(currentExecutableFilePath))
                        {
                            _log.Info("copying from " + currentExecutableFilePath + " to: " + preferredExecutableFilePath);
                            File.Copy(currentExecutableFilePath, preferredExecutableFilePath, true);
                            if (File.Exists(currentExecutableFilePath + ".config"))
                                File.Copy(currentExecutableFilePath + ".config", preferredExecutableFilePath + ".config", true);
                        }
                }
            }
        }

        /// <summary>
        /// The shortcut name comes from Program.UpdaterName. A shortcut is created only when none
        /// of that name exists on the desktop.
        /// </summary>
        private bool MustCreateShortcutInDesktop()
        {
            string shortcutName = Due.ApplicationInstaller.Program.UpdaterName;
            return !Due_FileSystemUtils.ExistShortcutInDesktop(shortcutName);
        }

        private bool MustCreateDemoManagementShortcutInDesktop()
        {
            string shortcutName = string.Format("{0} - Gestione Demo", Due.ApplicationInstaller.Program.UpdaterName);
            return !Due_FileSystemUtils.ExistShortcutInDesktop(shortcutName);
        }

        /// <summary>
        /// The shortcut points at the fixed installer name in the proper folder, not at the running
        /// file, so it stays valid after a relaunch from there.
        /// </summary>
        private void CreateShortcutInDesktop()
        {
            DirectoryInfo applicationInstallerDefaultDirectory = Directory.GetParent(DueInfoManager.ProductExecutableFolderPath);
            _log.Debug("CreateShortcutInDesktop:applicationInstallerDefaultDirectory = " + applicationInstallerDefaultDirectory.FullName);
            if (applicationInstallerDefaultDirectory.Exists)
            {
                // Get Assembly And Loaction Of Running Exe or Dll
                Assembly asm = Assembly.GetEntryAssembly();
                if (asm != null)
                {
                    string currentExecutableFilePath = asm.Location;
                    _log.Debug("CreateShortcutInDesktop:currentExecutableFilePath = " + currentExecutableFilePath);
                    string currentExecutableFileName = IOPath.GetFileName(currentExecutableFilePath);
                    _log.Debug("CreateShortcutInDesktop:currentExecutableFileName = " + currentExecutableFileName);

                    string preferredExecutableFilePath = IOPath.Combine(applicationInstallerDefaultDirectory.FullName, "selvaRio Installer.exe");
                    _log.Debug("CreateShortcutInDesktop:finalExecutableFilePath = " + preferredExecutableFilePath);

                    string shortcutName = Due.ApplicationInstaller.Program.UpdaterName;
                    Due_FileSystemUtils.CreateApplicationShortcutInDesktop(shortcutName, preferredExecutableFilePath);
                }
            }
        }

        /// <summary>
        /// Each legacy installer name is tried in both its spaced and unspaced spelling. The helper
        /// skips the running file, so running under one of these names does not delete it.
        /// </summary>
        private void EliminaVecchiEseguibiliApplicationInstaller()
        {
            string executableToRemove = "";
            // eliminazione eseguibili nel desktop
            executableToRemove = "Rivenditori selvario Update.exe";
            EliminaVecchiEseguibiliApplicationInstallerDaDesktop(executableToRemove);

            executableToRemove = "Rivenditori2bitUpdate.exe";
            EliminaVecchiEseguibiliApplicationInstallerDaDesktop(executableToRemove);

            executableToRemove = "Due Update.exe";
            EliminaVecchiEseguibiliApplicationInstallerDaDesktop(executableToRemove);

            executableToRemove = "DueUpdate.exe";
            EliminaVecchiEseguibiliApplicationInstallerDaDesktop(executableToRemove);

            executableToRemove = "EasyPos Update.exe";
            EliminaVecchiEseguibiliApplicationInstallerDaDesktop(executableToRemove);

            executableToRemove = "EasyPosUpdate.exe";
            EliminaVecchiEseguibiliApplicationInstallerDaDesktop(executableToRemove);

            executableToRemove = "Speedy Update.exe";
            EliminaVecchiEseguibiliApplicationInstallerDaDesktop(executableToRemove);

            executableToRemove = "SpeedyUpdate.exe";
            EliminaVecchiEseguibiliApplicationInstallerDaDesktop(executableToRemove);

            executableToRemove = "Rivenditori Quanovel Update.exe";
            EliminaVecchiEseguibiliApplicationInstallerDaDesktop(executableToRemove);

            executableToRemove = "RivenditoriQuanovelUpdate.exe";
            EliminaVecchiEseguibiliApplicationInstallerDaDesktop(executableToRemove);

            executableToRemove = "Genio Update.exe";
            EliminaVecchiEseguibiliApplicationInstallerDaDesktop(executableToRemove);

            executableToRemove = "GenioUpdate.exe";
            EliminaVecchiEseguibiliApplicationInstallerDaDesktop(executableToRemove);

            executableToRemove = "Gusto Update.exe";
            EliminaVecchiEseguibiliApplicationInstallerDaDesktop(executableToRemove);

            executableToRemove = "GustoUpdate.exe";
            EliminaVecchiEseguibiliApplicationInstallerDaDesktop(executableToRemove);

            executableToRemove = "Pronto Update.exe";
            EliminaVecchiEseguibiliApplicationInstallerDaDesktop(executableToRemove);

            executableToRemove = "ProntoUpdate.exe";
            EliminaVecchiEseguibiliApplicationInstallerDaDesktop(executableToRemove); 
        }

        /// <summary>
        /// Deletes the named file from the current user's desktop when it exists and is not this
        /// executable. The path comparison here is case-sensitive.
        /// </summary>
        private void EliminaVecchiEseguibiliApplicationInstallerDaDesktop(string executableName)
        {
            string desktopPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

            string oldExecutableFilePath = IOPath.Combine(desktopPath, executableName);
            Assembly asm = Assembly.GetEntryAssembly();
            string currentExecutableFilePath = asm.Location;
            if (File.Exists(oldExecutableFilePath) && !(currentExecutableFilePath.Equals(oldExecutableFilePath)))
            {
                File.Delete(oldExecutableFilePath);
            }
        }


        /// <summary>
        /// Each legacy shortcut is checked before it is deleted, so a missing shortcut is simply
        /// skipped.
        /// </summary>
        private void EliminaCollegamentiAVecchiEseguibiliApplicationInstaller()
        {
            //rivenditori selvario
            if (Due_FileSystemUtils.ExistShortcutInDesktop("Rivenditori selvario Update"))
            {
                Due_FileSystemUtils.DeleteShortcutFromDesktop("Rivenditori selvario Update");
            }
            //due
            if (Due_FileSystemUtils.ExistShortcutInDesktop("Due Update"))
            {
                Due_FileSystemUtils.DeleteShortcutFromDesktop("Due Update");
            }
            //rivenditori due  - gestione demo
            if (Due_FileSystemUtils.ExistShortcutInDesktop("Due - Gestione Demo"))
            {
                Due_FileSystemUtils.DeleteShortcutFromDesktop("Due - Gestione Demo");
            }
            //easypos
            if (Due_FileSystemUtils.ExistShortcutInDesktop("EasyPos Update"))
            {
                Due_FileSystemUtils.DeleteShortcutFromDesktop("EasyPos Update");
            }
            //rivenditori easypos  - gestione demo
            if (Due_FileSystemUtils.ExistShortcutInDesktop("EasyPos - Gestione Demo"))
            {
                Due_FileSystemUtils.DeleteShortcutFromDesktop("EasyPos - Gestione Demo");
            }
            //speedy
            if (Due_FileSystemUtils.ExistShortcutInDesktop("Speedy Update"))
            {
                Due_FileSystemUtils.DeleteShortcutFromDesktop("Speedy Update");
            }
            //rivenditori speedy  - gestione demo
            if (Due_FileSystemUtils.ExistShortcutInDesktop("Speedy - Gestione Demo"))
            {
                Due_FileSystemUtils.DeleteShortcutFromDesktop("Speedy - Gestione Demo");
            }
            //valritor
            if (Due_FileSystemUtils.ExistShortcutInDesktop("Rivenditori Quanovel Update"))
            {
                Due_FileSystemUtils.DeleteShortcutFromDesktop("Rivenditori Quanovel Update");
            }
            //genio
            if (Due_FileSystemUtils.ExistShortcutInDesktop("Genio Update"))
            {
                Due_FileSystemUtils.DeleteShortcutFromDesktop("Genio Update");
            }
            //genio - gestione demo
            if (Due_FileSystemUtils.ExistShortcutInDesktop("Genio - Gestione Demo"))
            {
                Due_FileSystemUtils.DeleteShortcutFromDesktop("Genio - Gestione Demo");
            }
            //gusto
            if (Due_FileSystemUtils.ExistShortcutInDesktop("Gusto Update"))
            {
                Due_FileSystemUtils.DeleteShortcutFromDesktop("Gusto Update");
            }
            //gusto - gestione demo
            if (Due_FileSystemUtils.ExistShortcutInDesktop("Gusto - Gestione Demo"))
            {
                Due_FileSystemUtils.DeleteShortcutFromDesktop("Gusto - Gestione Demo");
            }
            //pronto
            if (Due_FileSystemUtils.ExistShortcutInDesktop("Pronto Update"))
            {
                Due_FileSystemUtils.DeleteShortcutFromDesktop("Pronto Update");
            }
            //pronto - gestione demo
            if (Due_FileSystemUtils.ExistShortcutInDesktop("Pronto - Gestione Demo"))
            {
                Due_FileSystemUtils.DeleteShortcutFromDesktop("Pronto - Gestione Demo");
            }
        }

        /// <summary>
        /// Unlike CreateShortcutInDesktop, this targets this executable's own file name in the
        /// proper folder.
        /// </summary>
        private void CreateDemoManagementShortcupInDesktop()
        {
            DirectoryInfo applicationInstallerDefaultDirectory = Directory.GetParent(DueInfoManager.ProductExecutableFolderPath);
            _log.Debug("applicationInstallerDefaultDirectory = " + applicationInstallerDefaultDirectory.FullName);
            if (applicationInstallerDefaultDirectory.Exists)
            {
                // Get Assembly And Loaction Of Running Exe or Dll
                Assembly asm = Assembly.GetEntryAssembly();
                if (asm != null)
                {
                    string currentExecutableFilePath = asm.Location;
                    _log.Debug("currentExecutableFilePath = " + currentExecutableFilePath);
                    string currentExecutableFileName = IOPath.GetFileName(currentExecutableFilePath);
                    _log.Debug("currentExecutableFileName = " + currentExecutableFileName);

                    string preferredExecutableFilePath = IOPath.Combine(applicationInstallerDefaultDirectory.FullName, currentExecutableFileName);
                    _log.Debug("finalExecutableFilePath = " + preferredExecutableFilePath);

                    string shortcutName = string.Format("{0} - Gestione Demo", Due.ApplicationInstaller.Program.UpdaterName);
                    // The /demo=1 argument makes DemoManagementHasBeenRequested true when the
                    // shortcut is used, which selects the demo management workflow.
                    string shortcutTargetArguments = "/demo=1";
                    Due_FileSystemUtils.CreateApplicationShortcutInDesktop(shortcutName, preferredExecutableFilePath, shortcutTargetArguments);
                }
            }
        }

        /// <summary>
        /// Launches the fixed installer in the proper folder with this run's parameters and does
        /// not wait for it. InternalExecute returns right after calling this.
        /// </summary>
        private void StartExecutableInVelrovelDirectory()
        {
            DirectoryInfo applicationInstallerDefaultDirectory = Directory.GetParent(DueInfoManager.ProductExecutableFolderPath);
            _log.Debug("applicationInstallerDefaultDirectory = " + applicationInstallerDefaultDirectory.FullName);
            if (applicationInstallerDefaultDirectory.Exists)
            {
                // Get Assembly And Loaction Of Running Exe or Dll
                Assembly asm = Assembly.GetEntryAssembly();
                if (asm != null)
                {
                    string currentExecutableFilePath = asm.Location;
                    _log.Debug("currentExecutableFilePath = " + currentExecutableFilePath);
                    string currentExecutableFileName = IOPath.GetFileName(currentExecutableFilePath);
                    _log.Debug("currentExecutableFileName = " + currentExecutableFileName);

                    string preferredExecutableFilePath = IOPath.Combine(applicationInstallerDefaultDirectory.FullName, "selvaRio Installer.exe");
                    _log.Debug("finalExecutableFilePath = " + preferredExecutableFilePath);

                    Process p = new Process();
                    p.StartInfo.FileName = preferredExecutableFilePath;
                    p.StartInfo.Arguments = BuildArgumentsString();
                    p.Start();
                }
            }
        }

        /// <summary>
        /// Rebuilds the parameters in switch form, in the order Parameters.Keys yields them. For
        /// example, dbUpd=1 and server=SRV give /dbUpd="1" /server="SRV", with the trailing space
        /// trimmed.
        /// </summary>
        private string BuildArgumentsString()
        {            
            string arguments = string.Empty;
            foreach (string key  in this.Parameters.Keys)
            {
                arguments += string.Format("/{0}=\"{1}\" ", key, this.Parameters[key]);
            }
            return arguments.TrimEnd();
        }

        /// <summary>
        /// Points the pooled connection manager at a database. The registry-based connection is
        /// tested first. If a name is given, the server, user and password are reparsed and a
        /// connection string for that database is built; otherwise the string is kept as is. The
        /// pool's manager is created and registered, or just given the new provider, so every later
        /// pooled connection uses this database. A failed connection test is reported with code
        /// 20000 and gives false.
        /// </summary>
        private bool EnsureGlobalConnectionManager(string databaseName)
        {
            Due_SqlRegistryCurrentApplicationInstanceConnectionProvider provider = 
                new Due_SqlRegistryCurrentApplicationInstanceConnectionProvider("DUE");
            SqlConnection conn = provider.GetNewConnection() as SqlConnection;
            if (Due_DbUtils.CheckConnectionSafe(conn))
            {
                string newConnStr = string.Empty;
                if (Due_StringUtils.HasContent(databaseName))
                {
                    string server = string.Empty, user = string.Empty, password = string.Empty, catalog = string.Empty;
                    Due_DbUtils.TryParseSqlConnectionString(conn.ConnectionString, out server, out catalog, out user, out password);
                    newConnStr = Due_DbUtils.GetNewSqlConnectionString(server, databaseName, user, password);
                }
                else
                {
                    newConnStr = conn.ConnectionString;
                }

                Due_SqlConnectionProvider newprovider = new Due_SqlConnectionProvider();
                newprovider.ConnectionString = newConnStr;
                Due_ConnectionManager connMgr = Due_ManagersPool.GetManager<Due_ConnectionManager>();
                if (connMgr == null)
                {
                    connMgr = new Due_ConnectionManager(newprovider);
                    Due_ManagersPool.AddManager<Due_ConnectionManager>(connMgr);
                }
                else
                {
                    connMgr.SetConnectionProvider(newprovider);
                }

                return true;
            }
            _log.Error("Can not connect to Sql Server.");
            this.OnError(20000, "Impossibile collegarsi al server", "Si è verificato un problema durante la connessione al server, l'aggiornamento verrà interrotto.", null);
            return false;
        }

        /// <summary>
        /// Clones the company and POS databases, then runs the upgrade's SQL scripts on the clones.
        /// No clones, or a null list, gives false.
        /// </summary>
        private bool PerformDatabasesUpdateSimulation()
        {
            bool success = false;
            List<string> databasesToUpdate = this.CloneDatabases();
            if (databasesToUpdate != null && databasesToUpdate.Count > 0)
            {
                success = this.PerformDatabaseUpdate(databasesToUpdate, _handler.AvailableUpgradeDecompressedSqlScriptsFolder);
            }
            
            return success;
        }

        /// <summary>
        /// Once one database fails, the ternary stops calling the single-database update for the
        /// rest, though the loop still walks the list. An empty list gives true.
        /// </summary>
        private bool PerformDatabaseUpdate(List<string> databasesToUpdate, string updateScriptsPath)
        {
            bool success = true;
            
            foreach (string dbToUpdate in databasesToUpdate)
            {
                success = success ? this.PerformDatabaseUpdate(dbToUpdate, updateScriptsPath) : false;
            }

            return success;
        }
        /// <summary>
        /// Retargets the pooled connection manager to the named database, then runs each .sql file
        /// in the scripts folder. A missing folder throws DirectoryNotFoundException. A failing
        /// script is logged, sets the result to false and does not stop the remaining scripts.
        /// </summary>
        private bool PerformDatabaseUpdate(string databaseToUpdate, string updateScriptsPath)
        {
            if (!this.EnsureGlobalConnectionManager(databaseToUpdate))
            {
                return false;
            }
            
            DirectoryInfo updateScripts = new DirectoryInfo(updateScriptsPath);
            if (!updateScripts.Exists)
            {
                throw new DirectoryNotFoundException(string.Format("La directory {0} non esiste.", updateScriptsPath));
            }

            // Only the top folder is searched, and the files run in the order GetFiles returns
            // them.
            FileInfo[] scripts = updateScripts.GetFiles("*.sql");

            bool success = true;
            Due_SqlScriptsManager scriptsManager = Due_ManagersPool.GetManager<Due_SqlScriptsManager>();

            Due_TwoColumnMessageListSortedByTitle messageList = new Due_TwoColumnMessageListSortedByTitle();
            
            foreach (FileInfo script in scripts)
            {
                try
                {
                    messageList[script.Name].Description = "Esecuzione in corso...";
                    scriptsManager.Execute(script);
                }
                catch (Exception ex)
                {
                    success = false;
                    _log.Error(string.Format("An error occured during execution of script {0}", script.Name), ex);
                }
            }

            return success;
        }

        /// <summary>
        /// Backs up every database matching the DD_% and POS_% patterns through the pooled
        /// connection manager, then restores each backup under its name plus
        /// "_SIMULAZIONE_AGGIORNAMENTO". For example, DD_Shop is restored as
        /// DD_Shop_SIMULAZIONE_AGGIORNAMENTO. The new names are returned for the scripts to run on.
        /// </summary>
        private List<string> CloneDatabases()
        {
            List<Due_DbBackupInfo> dbBackups = new List<Due_DbBackupInfo>();
            Due_SqlServerBackupRestoreManager bckRestMgr = Due_ManagersPool.GetManager<Due_SqlServerBackupRestoreManager>();
            Due_ConnectionManager connMgr = Due_ManagersPool.GetManager<Due_ConnectionManager>();

            // Both backups use whatever provider the pooled manager holds at this point.
            // PerformDatabaseUpdate retargets that manager only after all cloning is done.
            dbBackups.AddRange(bckRestMgr.ExecuteFullBackupDatabases(connMgr.GetNewSqlConnection(), "DD_%", string.Empty));
            dbBackups.AddRange(bckRestMgr.ExecuteFullBackupDatabases(connMgr.GetNewSqlConnection(), "POS_%", string.Empty));

            List<string> restoredDbNames = new List<string>();
            foreach (Due_DbBackupInfo dbBackup in dbBackups)
            {
                _log.Info(string.Format("{0} has been backed up - file: {1}", dbBackup.DbName, dbBackup.BackupFileName));
                string dbBackupTargetName = dbBackup.DbName + "_SIMULAZIONE_AGGIORNAMENTO";
                bckRestMgr.ExecuteRestore(connMgr.GetNewSqlConnection(), dbBackupTargetName, dbBackup.BackupFileName);
                restoredDbNames.Add(dbBackupTargetName);
                _log.Info(string.Format("{0} backup has been restored - new db: {1}", dbBackup.DbName, dbBackupTargetName));
            }

            return restoredDbNames;
        }
    }
}
