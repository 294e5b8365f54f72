using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using Due.ApplicationInfo;
using Due.Compression;
using Due.Crypto;
using Due.Net;
using Due.Sys;
using Due.UpgradeServer.Proxy;
using Due.Utils;
using log4net;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using DownloadProgressChangedEventHandler = Due.Net.DownloadProgressChangedEventHandler;

namespace Due.BootStrapper
{
    /// <summary>
    /// Drives discovery, download, checksum, extraction and script lookup for upgrades and manual
    /// packages. Each step reads state set by earlier ones (AvailableUpgrade, UpdateSource, the
    /// manual package paths and the Downloaded*FileName values), so call order matters.
    /// </summary>
    public class Due_UpgradeHandler
    {
        #region CONST 

        private const string UPDATE_DECOMPRESS_FOLDER = "update";
        private const string UPDATE_SCRIPT_FOLDER = "scripts";

        private const string PREREQUISITES_FOLDER = "prerequisites";

        private const string UPDATE_INSTALLER_FILE_NAME = "setup.exe";
        private const string UPDATE_ZIP_FILE_NAME = "update.zip";

        private const string TEMP_PREREQUISITES_DOWNLOAD_FILE_NAME = "prerequisites.zip";

        private const string PREREQUISITES_DECOMPRESS_FOLDER = "prerequisites";

        private const string TEMP_SQL_SERVER_SETUP_DOWNLOAD_FILE_NAME = "sql_server.zip";

        private const string TEMP_PRODUCT_FULL_SETUP_DOWNLOAD_FILE_NAME = "full_setup.zip";

        private const string MANUAL_UPDATE_PACKAGE_TEMP_README_FILE_NAME = "ReadMe.txt";

        #endregion CONST

        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_UpgradeHandler));

        #region LAZY MANAGERS 

        private Due_UpgradeServerProxyManager _lazyProxy;

        public Due_SoftwareInstanceInfoManager SoftwareInstanceInfoManager
        {
            get
            {
                // Cached after the first non-null result. A null from the pool is retried on the
                // next access.
                if (_lazySoftwareInstanceInfoManager == null)
                {
                    _lazySoftwareInstanceInfoManager = Due_ManagersPool.GetManager<Due_SoftwareInstanceInfoManager>();
                }

                return _lazySoftwareInstanceInfoManager;
            }
        }

        private Due_SoftwareInstanceInfoManager _lazySoftwareInstanceInfoManager;

        public AutoDiscoveringSoftwareInfoManager DueInfoManager
        {
            get
            {
                // Cached after the first non-null result. A null from the pool is retried on the
                // next access.
                if (_lazyDUEInfoManager == null)
                {
                    _lazyDUEInfoManager = Due_ManagersPool.GetManager<AutoDiscoveringSoftwareInfoManager>();
                }

                return _lazyDUEInfoManager;
            }
        }

        private AutoDiscoveringSoftwareInfoManager _lazyDUEInfoManager;

        /// <summary>
        /// The pool is queried on every access, and the result is not reused. A null manager throws
        /// instead of being retried.
        /// </summary>
        public Due_UpgradeServerProxyManager Proxy
        {
            get
            {
                _lazyProxy = Due_ManagersPool.GetManager<Due_UpgradeServerProxyManager>();
                if (_lazyProxy == null)
                {
                    throw new InvalidOperationException("Cannot work without a valid UpgradeServer Proxy Manager");
                }

                return _lazyProxy;
            }
        }

        #endregion LAZY MANAGERS

        #region UPGRADE INFO PROPERTIES

        /// <summary>
        /// Set by Discover and by DiscoverSetFixingSqlCommandKnowledge. While it is null, every
        /// property built on AvailableUpgradeDownloadFolderPath throws.
        /// </summary>
        public Due_SoftwareDownloadableVersionInfo AvailableUpgrade { get; private set; }

        /// <summary>
        /// True only when the resolved package file exists in the download folder. Patch files
        /// moved elsewhere are not seen.
        /// </summary>
        public bool IsUpgradeDownloadedAndReadyForInstallation
        {
            get
            {
                if (AvailableUpgrade == null)
                {
                    return false;
                }

                if (!Due_StringUtils.HasContent(AvailableUpgradePackageFilePath))
                {
                    return false;
                }

                return File.Exists(AvailableUpgradePackageFilePath);
            }
        }

        /// <summary>
        /// Resolution order: the server file name from the last Download, then setup.exe, then
        /// update.zip. Returns null when none exists. Throws through
        /// AvailableUpgradeDownloadFolderPath when AvailableUpgrade is null.
        /// </summary>
        public string AvailableUpgradePackageFilePath
        {
            get
            {
                if (Due_StringUtils.HasContent(DownloadedUpdateFileName))
                {
                    if (File.Exists(Path.Combine(AvailableUpgradeDownloadFolderPath, DownloadedUpdateFileName)))
                    {
                        return Path.Combine(AvailableUpgradeDownloadFolderPath, DownloadedUpdateFileName);
                    }
                }

                if (File.Exists(AvailableInstallerFilePath))
                {
                    return AvailableInstallerFilePath;
                }

                if (File.Exists(AvailableZipFilePath))
                {
                    return AvailableZipFilePath;
                }

                return null;
            }
        }

        #endregion UPGRADE INFO PROPERTIES

        #region MANUAL UPDATES

        public string ManualUpdatePackageTempFilePath { get; set; }

        public string ManualUpdatePackageTempContentFolderPath { get; set; }

        public string ManualUpdatePackageTempReadMePath
        {
            get
            {
                return Path.Combine(ManualUpdatePackageTempContentFolderPath, MANUAL_UPDATE_PACKAGE_TEMP_README_FILE_NAME);
            }
        }

        public string ManualUpdatePackageDestinationVersion { get; private set; }

        #endregion MANUAL UPDATES

        #region FILE DOWNLOAD FOLDERS

        #region AVAILABLE UPGRADE

        public string AvailableInstallerFilePath
        {
            get
            {
                return Path.Combine(AvailableUpgradeDownloadFolderPath, UPDATE_INSTALLER_FILE_NAME);
            }
        }

        public string AvailableZipFilePath
        {
            get
            {
                return Path.Combine(AvailableUpgradeDownloadFolderPath, UPDATE_ZIP_FILE_NAME);
            }
        }

        public string DownloadedUpdateFileName { get; private set; }

        public string DownloadedPrerequisitesFileName { get; private set; }

        public string DownloadedSqlServerSetupFileName { get; private set; }

        public string DownloadedProductFullSetupFileName { get; private set; }

        public string AvailableUpgradeDescriptorFilePath
        {
            get
            {
                return Path.Combine(AvailableUpgradeDownloadFolderPath, "info.xml");
            }
        }

        public string UpgradeResultDescriptorFilePath
        {
            get
            {
                return Path.Combine(AvailableUpgradeDownloadFolderPath, "upgradeResult.xml");
            }
        }

        public string AvailableUpgradeInstallerTemporaryFilePath
        {
            get
            {
                return Path.Combine(AvailableUpgradeDownloadFolderPath, "installer.exe.tmp");
            }
        }

        public string TempPrerequisiteDownloadFilePath
        {
            get
            {
                return Path.Combine(PrerequisiteDownloadFolderPath, TEMP_PREREQUISITES_DOWNLOAD_FILE_NAME);
            }
        }

        public string TempSqlServerSetupDownloadFilePath
        {
            get
            {
                return Path.Combine(SqlServerSetupDownloadFolderPath, TEMP_SQL_SERVER_SETUP_DOWNLOAD_FILE_NAME);
            }
        }

        public string TempProductFullSetupDownloadFilePath
        {
            get
            {
                return Path.Combine(ProductFullSetupDownloadFolderPath, TEMP_PRODUCT_FULL_SETUP_DOWNLOAD_FILE_NAME);
            }
        }

        #endregion AVAILABLE UPGRADE

        /// <summary>
        /// One folder per upgrade, named after VersionString, under ProductUpgradesRootFolderPath.
        /// </summary>
        public string AvailableUpgradeDownloadFolderPath
        {
            get
            {
                if (AvailableUpgrade == null)
                {
                    throw new InvalidOperationException("No upgrade is available");
                }

                return Path.Combine(DueInfoManager.ProductUpgradesRootFolderPath, this.AvailableUpgrade.VersionString);
            }
        }

        public string ActualUpdateFolder
        {
            get
            {
                if (UpdateSource == UpdateSources.DownloadedPackage)
                {
                    return AvailableUpgradeDownloadFolderPath;
                }

                // For local packages the folder is named after
                // ManualUpdatePackageDestinationVersion, so
                // ReadManualProductUpdatePackageDestinationVersion must run first. While that
                // value is null, Path.Combine throws ArgumentNullException.
                return Path.Combine(DueInfoManager.ProductUpgradesRootFolderPath, ManualUpdatePackageDestinationVersion);
            }
        }

        public string PrerequisiteDownloadFolderPath
        {
            get
            {
                return DueInfoManager.PrerequisitesFolderPath;
            }
        }

        public string SqlServerSetupDownloadFolderPath
        {
            get
            {
                return DueInfoManager.SqlServerSetupFolderPath;
            }
        }

        public string ProductFullSetupDownloadFolderPath
        {
            get
            {
                return DueInfoManager.DueFullSetupFolderPath;
            }
        }

        #endregion FILE DOWNLOAD FOLDERS

        #region AVAILABLE VERSION INFO

        public string AvailableUpgradePackageExtension
        {
            get
            {
                if (AvailableUpgrade == null)
                {
                    throw new InvalidOperationException("No upgrade is available");
                }

                // With no package file the path is null and FileInfo throws, so this does not
                // return an empty extension. Upper-casing lets ".Exe" or ".zip" match the switch
                // below.
                return Due_StringUtils.ToString(new FileInfo(AvailableUpgradePackageFilePath).Extension, string.Empty).ToUpper();
            }
        }

        public UpdatePackageType AvailableUpgradePackageType
        {
            get
            {
                if (AvailableUpgrade == null)
                {
                    throw new InvalidOperationException("No upgrade is available");
                }

                switch (AvailableUpgradePackageExtension)
                {
                    case ".EXE":
                        return UpdatePackageType.EXE;

                    case ".ZIP":
                        return UpdatePackageType.ZIP;

                    default:
                        throw new InvalidOperationException("Update package is of unknown type");
                }
            }
        }

        #endregion AVAILABLE VERSION INFO

        #region DECOMPRESSED FOLDERS

        public string AvailableUpgradeDecompressedFolder
        {
            get
            {
                return Path.Combine(AvailableUpgradeDownloadFolderPath, UPDATE_DECOMPRESS_FOLDER);
            }
        }

        public string ActualUpdateDecompressedFolder
        {
            get
            {
                if (UpdateSource == UpdateSources.DownloadedPackage)
                {
                    return AvailableUpgradeDecompressedFolder;
                }

                return Path.Combine(ActualUpdateFolder, UPDATE_DECOMPRESS_FOLDER);
            }
        }

        public string PrerequisitesDecompressedFolder
        {
            get
            {
                // The folder is the package name without its last extension, next to the package.
                // For example, "prereq_2.zip" maps to "prereq_2" and "a.b.zip" maps to "a.b". It
                // throws while DownloadedPrerequisitesFileName is unset, because Path.Combine
                // rejects null.
                var info = new FileInfo(DownloadedPrerequisitesFilePath);

                string fileName = info.Name;
                string extension = info.Extension;
                string fileNameWithoutExtension = fileName.Substring(0, fileName.Length - extension.Length);

                return Path.Combine(PrerequisiteDownloadFolderPath, fileNameWithoutExtension);
            }
        }

        public string SqlServerSetupDecompressedFolder
        {
            get
            {
                // Same derivation as PrerequisitesDecompressedFolder, from the SQL Server setup
                // file name.
                var info = new FileInfo(DownloadedSqlServerSetupFilePath);

                string fileName = info.Name;
                string extension = info.Extension;
                string fileNameWithoutExtension = fileName.Substring(0, fileName.Length - extension.Length);

                return Path.Combine(SqlServerSetupDownloadFolderPath, fileNameWithoutExtension);
            }
        }

        public string ProductFullSetupDecompressedFolder
        {
            get
            {
                // Same derivation as PrerequisitesDecompressedFolder, from the product full setup
                // file name.
                var info = new FileInfo(DownloadedProductFullSetupFilePath);

                string fileName = info.Name;
                string extension = info.Extension;
                string fileNameWithoutExtension = fileName.Substring(0, fileName.Length - extension.Length);

                return Path.Combine(ProductFullSetupDownloadFolderPath, fileNameWithoutExtension);
            }
        }


        public bool HasPrerequisitesPackageBeenDecompressed
        {
            get { return Directory.Exists(PrerequisitesDecompressedFolder); }
        }

        public bool HasSqlServerPackageBeenDecompressed
        {
            get { return Directory.Exists(SqlServerSetupDecompressedFolder); }
        }

        public bool HasProductFullSetupPackageBeenDecompressed
        {
            get { return Directory.Exists(ProductFullSetupDecompressedFolder); }
        }

        #endregion DECOMPRESSED FOLDERS

        #region DOWNLOADED FILE PATHS

        /// <summary>
        /// Path.Combine throws ArgumentNullException while the file name is unset.
        /// HasPrerequisitesPackageBeenDownloaded then throws instead of returning false.
        /// </summary>
        public string DownloadedPrerequisitesFilePath
        {
            get { return Path.Combine(PrerequisiteDownloadFolderPath, DownloadedPrerequisitesFileName); }
        }

        public string DownloadedSqlServerSetupFilePath
        {
            get { return Path.Combine(SqlServerSetupDownloadFolderPath, DownloadedSqlServerSetupFileName); }
        }

        public string DownloadedProductFullSetupFilePath
        {
            get { return Path.Combine(ProductFullSetupDownloadFolderPath, DownloadedProductFullSetupFileName); }
        }

        #endregion DOWNLOADED FILE PATHS

        #region HAS BEEN DOWNLOADED

        public bool HasPrerequisitesPackageBeenDownloaded
        {
            get { return File.Exists(DownloadedPrerequisitesFilePath); }
        }

        public bool HasSqlServerSetupPackageBeenDownloaded
        {
            get { return File.Exists(DownloadedSqlServerSetupFilePath); }
        }

        public bool HasProductFullSetupPackageBeenDownloaded
        {
            get { return File.Exists(DownloadedProductFullSetupFilePath); }
        }

        #endregion HAS BEEN DOWNLOADED

        public string AvailableUpgradeDecompressedSqlScriptsFolder
        {
            get { return Path.Combine(AvailableUpgradeDecompressedFolder, UPDATE_SCRIPT_FOLDER); }
        }

        public string ActualUpdateDecompressedSqlScriptsFolder
        {
            get
            {
                if (UpdateSource == UpdateSources.DownloadedPackage)
                {
                    return AvailableUpgradeDecompressedSqlScriptsFolder;
                }

                return Path.Combine(ActualUpdateDecompressedFolder, UPDATE_SCRIPT_FOLDER);
            }
        }

        public bool AvailableUpgradeHasBeenDecompressed
        {
            get
            {
                // An EXE package throws here rather than returning false, so callers must check
                // the package type first.
                if (AvailableUpgradePackageType == UpdatePackageType.EXE)
                {
                    throw new InvalidOperationException("Update package of exe type can not be decompressed");
                }
                else
                {
                    return Directory.Exists(AvailableUpgradeDecompressedFolder);
                }
            }
        }

        public string AvailableUpgradeInstallerPath
        {
            get
            {
                if (AvailableUpgrade == null)
                {
                    throw new InvalidOperationException("No upgrade is available");
                }

                string installerPath = string.Empty;
                switch (AvailableUpgradePackageType)
                {
                    case UpdatePackageType.EXE:
                        installerPath = AvailableUpgradePackageFilePath;
                        break;

                    case UpdatePackageType.ZIP:
                        // Takes the first *.exe in the extracted folder. GetFiles gives no
                        // guaranteed order, so with several executables the pick depends on the
                        // file system. With none, files[0] throws IndexOutOfRangeException.
                        string[] files = Directory.GetFiles(AvailableUpgradeDecompressedFolder, "*.exe");
                        installerPath = files[0];
                        break;

                    default:
                        throw new InvalidOperationException("Update package type not supported.");
                }

                return installerPath;
            }
        }

        

        #region UPGRADE SOURCES

        public enum UpdateSources
        {
            DownloadedPackage,
            LocalPackage,
        }

        /// <summary>
        /// Defaults to DownloadedPackage because that is the first enum member.
        /// </summary>
        public UpdateSources UpdateSource { get; set; }

        #endregion UPGRADE SOURCES

        public enum UpdatePackageType
        {
            EXE,
            ZIP,
        }

        #region PUBLIC METHODS

        #region DISCOVER

        /// <summary>
        /// Refreshes AvailableUpgrade from the server, and it may become null. Every
        /// download-folder property depends on it. When the server is offline, AvailableUpgrade
        /// keeps its previous value.
        /// </summary>
        public DiscoverResponse Discover()
        {
            _log.Info("Discovering upgrade server...");
            var response = new DiscoverResponse();

            if (Proxy.IsUpgradeServerOnline())
            {
                _log.Info("Upgrade server found. Getting upgrade info for currente instance");
                AvailableUpgrade = Proxy.GetUpgradeInfoForCurrentInstance();
                response.due_SoftwareDownloadableVersionInfo = AvailableUpgrade;
                // A license-blocked reply removes the license database and returns early, so the
                // alignment below is skipped.
                if (AvailableUpgrade != null && AvailableUpgrade.IsLicenseBlocked)
                {
                    Proxy.RemoveLicenseDB();
                    _log.Info("Found error license. please contact administrator");
                    response.IsAvailableUpgrade = false;
                    return response;
                }
                // License data is aligned for non-NFR replies even when no upgrade is available.
                if (AvailableUpgrade != null && !AvailableUpgrade.IsNFR)
                {
                    Proxy.AlignDatiEModuliLicenza(AvailableUpgrade);                    
                }
                if (AvailableUpgrade != null && AvailableUpgrade.IsUpgradeAvailable)
                {
                    _log.Info("Available upgrade found: " + AvailableUpgrade);

                    if(AvailableUpgrade.InstallationDate != null)
                    {
                        _log.Info("Installation schedulated to: " + AvailableUpgrade.InstallationDate);
                    }

                    response.IsAvailableUpgrade = true;
                    return response;
                }
                else
                {
                    _log.Info("No upgrade found");
                    response.IsAvailableUpgrade = false;
                    return response;
                }
            }
            else
            {
                _log.Warn("Upgrade server NOT found.");
                response.IsAvailableUpgrade = false;
                return response;
            }
        }

        public void  DiscoverSetFixingSqlCommandKnowledge(UpgradeCommand upgradeCommand,bool IsStart, bool IsEnd)
        {
            _log.Info("Discovering upgrade server for SetFixingSqlCommandKnowledge...");
            var response = new DiscoverResponse();
            
            if (Proxy.IsUpgradeServerOnline())
            {
                _log.Info("Upgrade server found. Getting upgrade info for SetFixingSqlCommandKnowledge");
                // AvailableUpgrade is overwritten with the server reply, and the response object
                // is discarded.
                AvailableUpgrade = Proxy.SetFixingSqlCommandKnowledge( upgradeCommand,IsStart,IsEnd);
                response.due_SoftwareDownloadableVersionInfo = AvailableUpgrade;
            }
            else
            {
                _log.Warn("Upgrade server NOT found for SetFixingSqlCommandKnowledge.");
            }
        }
        #endregion DISCOVER

        #region NOTIFY 

        /// <summary>
        /// Returns false when the server is offline. No retry is made.
        /// </summary>
        public bool NotifyUpgradeCompletion()
        {
            _log.Debug("Notifying server of upgrade completion");
            if (Proxy.IsUpgradeServerOnline())
            {
                _log.Debug("Upgrade server is online. Notifying...");
                Proxy.NotifyUpgradeCompletion();
                _log.Debug("Upgrade server notified");
                return true;
            }
            else
            {
                _log.Debug("Upgrade server NOT found.");
                return false;
            }
        }

        #endregion NOTIFY 

        #region MANUAL UPDATES

        /// <summary>
        /// Each call copies to a new temp path and overwrites any file already there.
        /// </summary>
        public void CopyManualUpdatePackageToTempFile(string updatePackagePath)
        {
            _log.Info("Copying update package path to temp folder...");

            if (!File.Exists(updatePackagePath))
            {
                throw new InvalidOperationException("Il file specificato non esiste");
            }

            ManualUpdatePackageTempFilePath = DueInfoManager.GetNewTempFilePathForManualProductUpdatePackage();

            _log.InfoFormat("Source '{0}'", updatePackagePath);
            _log.InfoFormat("Destination '{0}'", ManualUpdatePackageTempFilePath);

            File.Copy(updatePackagePath, ManualUpdatePackageTempFilePath, true);
        }

        public bool ManualProductUpdatePackageHasBeenDecompressedToTempFolder { get; set; }

        public void DecompressManualProductUpdatePackageToTempFolder()
        {
            // The flag is cleared before work and set only after a successful Deflate. Analyze and
            // Read re-run extraction while it is false, so a failure is retried into a fresh temp
            // folder.
            ManualProductUpdatePackageHasBeenDecompressedToTempFolder = false;

            // Each call gets a new folder. Earlier temp folders are not removed here.
            ManualUpdatePackageTempContentFolderPath = DueInfoManager.GetNewTempFolderPath();

            _log.InfoFormat("Decompressing manual update package to '{0}'...", ManualUpdatePackageTempContentFolderPath);

            var cm = Due_ManagersPool.GetManager<Due_CompressionManager>();

            cm.Deflate(new FileInfo(ManualUpdatePackageTempFilePath), new DirectoryInfo(ManualUpdatePackageTempContentFolderPath));

            _log.Info("Manual update package has been decompressed");

            ManualProductUpdatePackageHasBeenDecompressedToTempFolder = true;
        }

        /// <summary>
        /// Performs basic checks on the content of update package content in order to detect invalid package in advance.
        /// </summary>
        public void AnalyzeManualProductUpdatePackageValidity()
        {
            if (!Due_StringUtils.HasContent(ManualUpdatePackageTempFilePath))
            {
                throw new InvalidOperationException("No manual update package has been provided...");
            }

            // Extraction runs here only if no earlier call succeeded, so Analyze and Read share
            // one decompressed copy.
            if (!ManualProductUpdatePackageHasBeenDecompressedToTempFolder)
            {
                try
                {
                    DecompressManualProductUpdatePackageToTempFolder();
                }
                catch (Exception exc)
                {
                    // Any extraction error is reported with a user-facing message, and the
                    // original exception is kept as InnerException.
                    throw new InvalidOperationException("Non è stato possibile decomprimere il pacchetto di installazione dell'aggiornamento.\n\nÈ possibile che il file non sia un pacchetto di installazione valido.", exc);
                }
            }

            if (!Directory.Exists(ManualUpdatePackageTempContentFolderPath))
            {
                throw new InvalidOperationException("Si è verificato un errore durante la decompressione del pacchetto di installazione.");
            }

            if (!File.Exists(ManualUpdatePackageTempReadMePath))
            {
                throw new InvalidOperationException(string.Format("L'archivio specificato non contiene il file {0}", MANUAL_UPDATE_PACKAGE_TEMP_README_FILE_NAME));
            }

            var readMeLines = File.ReadAllLines(ManualUpdatePackageTempReadMePath);

            // At least two lines are required because the second line carries the version that
            // ReadManualProductUpdatePackageDestinationVersion parses.
            if (readMeLines.Length < 2)
            {
                throw new InvalidOperationException(string.Format("Il formato del file {0} contenuto nel pacchetto di aggiornamento non è corretto.", MANUAL_UPDATE_PACKAGE_TEMP_README_FILE_NAME));
            }
        }

        public void ReadManualProductUpdatePackageDestinationVersion()
        {
            if (!Due_StringUtils.HasContent(ManualUpdatePackageTempFilePath))
            {
                throw new InvalidOperationException("No manual update package has been provided...");
            }

            _log.InfoFormat("Update package temp file path: '{0}'", ManualUpdatePackageTempFilePath);

            if (!ManualProductUpdatePackageHasBeenDecompressedToTempFolder)
            {
                try
                {
                    DecompressManualProductUpdatePackageToTempFolder();
                }
                catch (Exception exc)
                {
                    throw new InvalidOperationException("Non è stato possibile decomprimere il pacchetto di installazione dell'aggiornamento.\n\nÈ possibile che il file non sia un pacchetto di installazione valido.", exc);
                }
            }

            if (!Directory.Exists(ManualUpdatePackageTempContentFolderPath))
            {
                throw new InvalidOperationException("Si è verificato un errore durante la decompressione del pacchetto di installazione.");
            }

            _log.InfoFormat("Update package temp content folder path: '{0}'", ManualUpdatePackageTempContentFolderPath);

            if (!File.Exists(ManualUpdatePackageTempReadMePath))
            {
                throw new InvalidOperationException(string.Format("Il pacchetto di aggiornamento specificato non contiene il file {0}", MANUAL_UPDATE_PACKAGE_TEMP_README_FILE_NAME));
            }

            _log.InfoFormat("Update package temp readme file path: '{0}'", ManualUpdatePackageTempReadMePath);

            var readMeLines = File.ReadAllLines(ManualUpdatePackageTempReadMePath);

            if (readMeLines.Length < 2)
            {
                throw new InvalidOperationException(string.Format("Il formato del file {0} contenuto nel pacchetto di aggiornamento non è corretto.", MANUAL_UPDATE_PACKAGE_TEMP_README_FILE_NAME));
            }

            // The version is taken from the last space of the second readme line onward, and the
            // leading space stays. int.Parse accepts leading white space, so "Version 4.2.15"
            // gives " 4.2.15". A line with no space makes LastIndexOf return -1, and Substring
            // then throws ArgumentOutOfRangeException.
            var versionFieldString = readMeLines[1].Substring(readMeLines[1].LastIndexOf(' '));

            _log.InfoFormat("Update package readme file raw version string: '{0}'", versionFieldString);

            var versionFields = versionFieldString.Split('.');

            if (versionFields.Length != 3)
            {
                throw new InvalidOperationException("Non è possibile determinare la versione del pacchetto di aggiornamento.");
            }

            ManualUpdatePackageDestinationVersion = new Version(int.Parse(versionFields[0]), int.Parse(versionFields[1]), 0, int.Parse(versionFields[2])).ToString();
        }

        public bool ManualProductUpdatePackageHasBeenDecompressedToUpdateFolder { get; set; }

        public void DecompressManualUpdatePackageContentToDefaultUpdatesLocation()
        {
            // An earlier extraction for the same version is removed so its files do not mix with
            // the new content.
            if (Directory.Exists(ActualUpdateDecompressedFolder))
            {
                Directory.Delete(ActualUpdateDecompressedFolder, true);
            }

            Directory.CreateDirectory(ActualUpdateDecompressedFolder);

            // The flag stays false until Deflate returns, so a failed extraction leaves it false.
            ManualProductUpdatePackageHasBeenDecompressedToUpdateFolder = false;

            _log.Info("Decompressing manual update package...");

            var cm = Due_ManagersPool.GetManager<Due_CompressionManager>();

            cm.Deflate(new FileInfo(ManualUpdatePackageTempFilePath), new DirectoryInfo(ActualUpdateDecompressedFolder));

            _log.Info("Manual update package has been decompressed");

            ManualProductUpdatePackageHasBeenDecompressedToUpdateFolder = true;
        }

        /// <summary>
        /// This needs ManualUpdatePackageTempFilePath from CopyManualUpdatePackageToTempFile and
        /// the destination version from ReadManualProductUpdatePackageDestinationVersion. The
        /// target folder follows UpdateSource.
        /// </summary>
        public void PrepareUpgradeHandlerForLocalUpdateInstallation()
        {
            DecompressManualUpdatePackageContentToDefaultUpdatesLocation();
        }

        #endregion MANUAL UPDATES

        #region DOWNLOAD

        public void Download()
        {
            Download(null);
        }

        public void Download(DownloadProgressChangedEventHandler downloadProgressChangedEventHandler)
        {
            _log.Debug("Downloading upgrade...");

            if (AvailableUpgrade == null)
            {
                throw new InvalidOperationException("Cannot download an upgrade, since no upgrade is available");
            }

            EnsureAvailableUpgradeDownloadFolder();

            // The folder must exist before cleanup and before the descriptor is written. Cleanup
            // runs before the write so the fresh info.xml is not deleted.
            CleanupAvailableUpgradeDownloadFolder();

            WriteAvailableUpgradeDownloadDescriptor();

            // The download lands under a fixed temporary name and gets its final name only after
            // the checksum step. A partial or corrupt file therefore never carries the package
            // name.
            var availableUpgradeInstallerFileInfo = new FileInfo(AvailableUpgradeInstallerTemporaryFilePath);

            _log.Info("Started downloading upgrade installer to " + availableUpgradeInstallerFileInfo);

            var package = Proxy.DownloadUpgradeForCurrentInstance(availableUpgradeInstallerFileInfo, downloadProgressChangedEventHandler);
            // From here on AvailableUpgradePackageFilePath resolves to this server name before
            // setup.exe or update.zip.
            this.DownloadedUpdateFileName = package.FileName;
            _log.Info("Upgrade installer successfully completed to " + availableUpgradeInstallerFileInfo);

            // An empty or missing declared checksum skips verification, and the download is
            // accepted as is.
            if (Due_StringUtils.HasContent(AvailableUpgrade.PackageChecksum))
            {
                _log.InfoFormat("Verifing installer checksum for local file '{0}'", AvailableUpgradeInstallerTemporaryFilePath);

                string localInstallerChecksum = Due_Md5Utils.Md5HashForFile(AvailableUpgradeInstallerTemporaryFilePath);

                _log.InfoFormat("Calculated checksum '{0}' for local file '{1}'", localInstallerChecksum, AvailableUpgradeInstallerTemporaryFilePath);

                _log.Info("Declared checksum from the server = " + AvailableUpgrade.PackageChecksum);

                // Both sides are MD5 hex strings, compared ignoring case because either side may
                // use upper or lower case hex letters.
                if (string.Equals(localInstallerChecksum, AvailableUpgrade.PackageChecksum, StringComparison.OrdinalIgnoreCase))
                {
                    _log.Info("Installer checksum successfully verified");
                }
                else
                {
                    _log.Info("Installer checksum failed verification. The download will be deleted");
                    if (File.Exists(AvailableUpgradeInstallerTemporaryFilePath))
                    {
                        // The rejected file is removed before throwing, so a later run does not
                        // find it.
                        File.Delete(AvailableUpgradeInstallerTemporaryFilePath);
                    }
                    _log.Info("Installer download deleted");
                    throw new InvalidOperationException("Downloaded upgrade installer checksum does not match the declared checksum");
                }
            }
            else
            {
                _log.Info("No checksum available");
            }

            //handling old installer
            if (AvailableUpgradePackageFilePath != null)
            {
                // DownloadedUpdateFileName is already set from the server reply, so this resolves
                // to the rename target first. Removing it keeps the File.Move below from failing
                // on an existing file.
                if (File.Exists(AvailableUpgradePackageFilePath))
                {
                    _log.Info("Deleting old installer: " + AvailableUpgradePackageFilePath);
                    File.Delete(AvailableUpgradePackageFilePath);
                    _log.Info("Old installer deleted: " + AvailableUpgradePackageFilePath);
                }
            }

            // In the Patch branch the file leaves the download folder.
            // AvailableUpgradePackageFilePath, and with it
            // IsUpgradeDownloadedAndReadyForInstallation, only sees what stays in that folder.
            _log.Info("Renaming installer to " + AvailableUpgradePackageFilePath);
            if (AvailableUpgrade.VersionRevision != 1)
            {

                // GetDirectoryName gives the Patch folder whether or not ".0." was replaced. It is
                // created here because File.Move does not create missing folders.
                Directory.CreateDirectory(Path.GetDirectoryName(AvailableUpgradeDownloadFolderPath.Replace("_Upgrades", "\\Patch") + ".exe"));
                // File.Move throws when the target exists, so an earlier patch file with the same
                // name is removed first.
                if (File.Exists(AvailableUpgradeDownloadFolderPath.Replace("_Upgrades", "\\Patch").Replace(".0.", ".0") + ".exe"))
                {
                    File.Delete(AvailableUpgradeDownloadFolderPath.Replace("_Upgrades", "\\Patch").Replace(".0.", ".0") + ".exe");
                }
                File.Move(availableUpgradeInstallerFileInfo.FullName, AvailableUpgradeDownloadFolderPath.Replace("_Upgrades", "\\Patch").Replace(".0.", ".0") + ".exe");
            }
            else
            {
                // Revision 1 keeps the server-supplied file name inside the download folder.
                // AvailableUpgradePackageFilePath looks for that name first.
                File.Move(availableUpgradeInstallerFileInfo.FullName, Path.Combine(AvailableUpgradeDownloadFolderPath, DownloadedUpdateFileName));
            }
            _log.Info("Renamed installer to " + AvailableUpgradePackageFilePath);

            // The server is told only after the file is in its final place. Any exception above
            // skips this call.
            Proxy.NotifyInstallerDownloadCompletion(AvailableUpgrade.Version);
        }

        /// <summary>
        /// The file name is set before building the target path. Any existing copy is deleted first
        /// because File.Copy here does not overwrite.
        /// </summary>
        public void PrepareLocalPrerequisitesSetupPackage(string path)
        {
            if (!File.Exists(path))
            {
                throw new System.IO.FileNotFoundException();
            }

            Directory.CreateDirectory(PrerequisiteDownloadFolderPath);
            DownloadedPrerequisitesFileName = Path.GetFileName(path);
            if (File.Exists(DownloadedPrerequisitesFilePath))
            {
                File.Delete(DownloadedPrerequisitesFilePath);
            }
            File.Copy(path, DownloadedPrerequisitesFilePath);
        }

        public void PrepareLocalSqlServerSetupPackage(string path)
        {
            DownloadedSqlServerSetupFileName = CopyLocalPackage(path, SqlServerSetupDownloadFolderPath);
        }

        public void PrepareLocalProductFullSetupPackage(string path)
        {
            DownloadedProductFullSetupFileName = CopyLocalPackage(path, ProductFullSetupDownloadFolderPath);
        }

        /// <summary>
        /// Only the file name is returned, and the caller stores it so the Downloaded*FilePath
        /// properties can be rebuilt.
        /// </summary>
        private static string CopyLocalPackage(string path, string folder)
        {
            if (!File.Exists(path))
            {
                throw new System.IO.FileNotFoundException();
            }

            Directory.CreateDirectory(folder);
            File.Copy(path, Path.Combine(folder, Path.GetFileName(path)), true);
            return Path.GetFileName(path);
        }

        public void DownloadPrerequisites(DownloadProgressChangedEventHandler downloadProgressChangedEventHandler)
        {
            if(!Directory.Exists(PrerequisiteDownloadFolderPath))
            {
                Directory.CreateDirectory(PrerequisiteDownloadFolderPath);
            }

            // A temp file left by an interrupted run is removed, so the new download does not
            // start on top of it.
            if (File.Exists(TempPrerequisiteDownloadFilePath))
            {
                File.Delete(TempPrerequisiteDownloadFilePath);
            }

            Due_SoftwarePrerequisites result = Proxy.GetPrerequisitesDownloadUrl();

            if (result == null)
            {
                _log.Info("There was no prerequisite to download.");
                return;
            }

            if (!Due_StringUtils.HasContent(result.DownloadUri))
            {
                throw new InvalidOperationException("Lookup service returned blank DownloadUri for prerequisites.");
            }

            if (!Due_StringUtils.HasContent(result.FileName))
            {
                throw new InvalidOperationException("Lookup service returned blank FileName for prerequisites.");
            }

            // The name must be set before the check below, because the "downloaded" test builds
            // its path from it.
            DownloadedPrerequisitesFileName = result.FileName;

            // An existing file is reported by exception, not by return value, and it is left
            // untouched.
            if(HasPrerequisitesPackageBeenDownloaded)
            {
                _log.InfoFormat("Prerequisite file was already downloaded. File: '{0}'", result.FileName);
                throw new PackageAlreadyDownloadedException(DownloadedPrerequisitesFilePath, new FileInfo(DownloadedPrerequisitesFilePath).CreationTime);
            }

            var downLoader = new Due_Downloader();
            if (downloadProgressChangedEventHandler != null) downLoader.DownloadProgressChanged += downloadProgressChangedEventHandler;
            downLoader.Download(result.DownloadUri, TempPrerequisiteDownloadFilePath);
            if (downloadProgressChangedEventHandler != null) downLoader.DownloadProgressChanged -= downloadProgressChangedEventHandler;

            // The file gets its final name only after a complete download, so
            // HasPrerequisitesPackageBeenDownloaded never sees a partial file.
            File.Move(TempPrerequisiteDownloadFilePath, DownloadedPrerequisitesFilePath);
        }

        public string DownloadFEFiles(DownloadProgressChangedEventHandler downloadProgressChangedEventHandler, string VersioneSoftware, string nomeFileAttuale)
        {


            // The install folder comes from the NSIS registry value, and the archives go under
            // Lib\Net\DueFatturaElettronica inside it.
            DirectoryInfo directoryInfo = new DirectoryInfo(Due_SettingsUtils.GetNSISValueFromRegistry("DUE", "Install_Directory"));
            var percFE = directoryInfo.FullName + "\\Lib\\Net\\DueFatturaElettronica";
            if (!Directory.Exists(percFE))
            {
                Directory.CreateDirectory(percFE);

            }
            // Create a new 'WebRequest' object with the specified url. 
            string url = Proxy.RepositoryUrl + "FE/" + VersioneSoftware + "/";

            WebRequest myWebRequest = WebRequest.Create(url);

            // The response object of 'WebRequest' is created. 
            WebResponse myWebResponse = myWebRequest.GetResponse();


            // File names are scraped from the HTML directory listing returned for url.
            // VersioneSoftware is escaped so its dots match literally. A name may appear several
            // times in the listing, which does not matter because only the last one after sorting
            // is used.
            Regex reDataFile = new Regex(@"FatturaElettronica" + Regex.Escape(VersioneSoftware) + @"_v[\w.]*\.zip");
            string resultURl = string.Empty;
            using (StreamReader reHTML = new StreamReader(myWebResponse.GetResponseStream()))
            {
                string risultatoTesto = reHTML.ReadToEnd();

                MatchCollection risultato = reDataFile.Matches(risultatoTesto);
                Match[] matches = new Match[risultato.Count];
                risultato.CopyTo(matches, 0);
                if (matches.Length > 0)
                {
                    // The last match in string order wins. This uses culture-aware string
                    // CompareTo, not numeric comparison, so "_v1.9.zip" sorts after "_v1.10.zip".
                    Array.Sort(matches, delegate(Match match, Match match1)
                    {
                        return match.Groups[0].Value.CompareTo(match1.Groups[0].Value);
                    });
                    resultURl = matches[matches.Length - 1].Groups[0].Value;
                }
            }

            var result = new Due_SoftwarePrerequisites();
            result.FileName = resultURl;
            result.DownloadUri = url + resultURl;

            // No match in the listing returns null before anything is created or downloaded.
            if (!Due_StringUtils.HasContent(resultURl))
            {
                _log.Info("There was no file to download.");
                return null;
            }

            
            // The downloaded zip stays after extraction and serves as the marker for this check. A
            // different name on the server is downloaded again.
            if (File.Exists(Path.Combine(percFE,resultURl)))
            {
                _log.InfoFormat("Files FE were already downloaded. File: '{0}'", result.FileName);
                throw new PackageAlreadyDownloadedException(percFE, new FileInfo(percFE).CreationTime);
            }

            var downLoader = new Due_Downloader();
            if (downloadProgressChangedEventHandler != null) downLoader.DownloadProgressChanged += downloadProgressChangedEventHandler;
            downLoader.Download(result.DownloadUri, Path.Combine(percFE,resultURl));
            if (downloadProgressChangedEventHandler != null) 
            {
                downLoader.DownloadProgressChanged -= downloadProgressChangedEventHandler;
            }
            var cm = Due_ManagersPool.GetManager<Due_CompressionManager>();
            // The archive is extracted into the same folder that holds it.
            cm.Deflate(new FileInfo(percFE+"\\"+resultURl), new DirectoryInfo(percFE));

            return result.FileName;
        }

        public string Download2bitNewsFiles(DownloadProgressChangedEventHandler downloadProgressChangedEventHandler, string nomeFileAttuale)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(Due_SettingsUtils.GetNSISValueFromRegistry("DUE", "Install_Directory"));
            var percDestinazione = directoryInfo.FullName + @".\..\selvarioNews";
            if (!Directory.Exists(percDestinazione))
            {
                Directory.CreateDirectory(percDestinazione);
            }
            // Create a new 'WebRequest' object with the specified url. 
            string url = Proxy.RepositoryUrl + "selvarioNews/";

            WebRequest myWebRequest = WebRequest.Create(url);

            // The response object of 'WebRequest' is created. 
            WebResponse myWebResponse = myWebRequest.GetResponse();


            // Same listing scrape and last-in-string-order selection as in DownloadFEFiles.
            Regex reDataFile = new Regex(@"selvarioNews_v[\w.]*\.zip");
            string resultURl = string.Empty;
            using (StreamReader reHTML = new StreamReader(myWebResponse.GetResponseStream()))
            {
                string risultatoTesto = reHTML.ReadToEnd();

                MatchCollection risultato = reDataFile.Matches(risultatoTesto);
                Match[] matches = new Match[risultato.Count];
                risultato.CopyTo(matches, 0);
                if (matches.Length > 0)
                {
                    Array.Sort(matches, delegate (Match match, Match match1)
                    {
                        return match.Groups[0].Value.CompareTo(match1.Groups[0].Value);
                    });
                    resultURl = matches[matches.Length - 1].Groups[0].Value;
                }
            }

            var result = new Due_SoftwarePrerequisites();
            result.FileName = resultURl;
            result.DownloadUri = url + resultURl;

            if (!Due_StringUtils.HasContent(resultURl))
            {
                _log.Info("There was no file to download.");
                return null;
            }


            // The zip kept after extraction is the marker for an earlier download.
            if (File.Exists(Path.Combine(percDestinazione, resultURl)))
            {
                _log.InfoFormat("Files selvarioNews were already downloaded. File: '{0}'", result.FileName);
                throw new PackageAlreadyDownloadedException(percDestinazione, new FileInfo(percDestinazione).CreationTime);
            }

            var downLoader = new Due_Downloader();
            if (downloadProgressChangedEventHandler != null) downLoader.DownloadProgressChanged += downloadProgressChangedEventHandler;
            downLoader.Download(result.DownloadUri, Path.Combine(percDestinazione, resultURl));
            if (downloadProgressChangedEventHandler != null)
            {
                downLoader.DownloadProgressChanged -= downloadProgressChangedEventHandler;
            }
            var cm = Due_ManagersPool.GetManager<Due_CompressionManager>();
            cm.Deflate(new FileInfo(percDestinazione + "\\" + resultURl), new DirectoryInfo(percDestinazione));

            return result.FileName;
        }
        public string DownloadRustDeskFiles(DownloadProgressChangedEventHandler downloadProgressChangedEventHandler, string nomeFileAttuale)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(Due_SettingsUtils.GetNSISValueFromRegistry("DUE", "Install_Directory"));
            var percDestinazione = directoryInfo.FullName + @".\..\RustDesk";
            if (!Directory.Exists(percDestinazione))
            {
                Directory.CreateDirectory(percDestinazione);
            }
            // Create a new 'WebRequest' object with the specified url. 
            string url = Proxy.RepositoryUrl + "RustDesk/";

            WebRequest myWebRequest = WebRequest.Create(url);

            // The response object of 'WebRequest' is created. 
            WebResponse myWebResponse = myWebRequest.GetResponse();


            // Same listing scrape and selection as in DownloadFEFiles.
            Regex reDataFile = new Regex(@"rustdesk_v[\w.]*\.zip");
            string resultURl = string.Empty;
            using (StreamReader reHTML = new StreamReader(myWebResponse.GetResponseStream()))
            {
                string risultatoTesto = reHTML.ReadToEnd();

                MatchCollection risultato = reDataFile.Matches(risultatoTesto);
                Match[] matches = new Match[risultato.Count];
                risultato.CopyTo(matches, 0);
                if (matches.Length > 0)
                {
                    Array.Sort(matches, delegate (Match match, Match match1)
                    {
                        return match.Groups[0].Value.CompareTo(match1.Groups[0].Value);
                    });
                    resultURl = matches[matches.Length - 1].Groups[0].Value;
                }
            }

            var result = new Due_SoftwarePrerequisites();
            result.FileName = resultURl;
            result.DownloadUri = url + resultURl;

            if (!Due_StringUtils.HasContent(resultURl))
            {
                _log.Info("There was no file to download.");
                return null;
            }


            if (File.Exists(Path.Combine(percDestinazione, resultURl)))
            {
                _log.InfoFormat("Files RustDesk were already downloaded. File: '{0}'", result.FileName);
                throw new PackageAlreadyDownloadedException(percDestinazione, new FileInfo(percDestinazione).CreationTime);
            }

            var downLoader = new Due_Downloader();
            if (downloadProgressChangedEventHandler != null) downLoader.DownloadProgressChanged += downloadProgressChangedEventHandler;
            downLoader.Download(result.DownloadUri, Path.Combine(percDestinazione, resultURl));
            if (downloadProgressChangedEventHandler != null)
            {
                downLoader.DownloadProgressChanged -= downloadProgressChangedEventHandler;
            }
            var cm = Due_ManagersPool.GetManager<Due_CompressionManager>();
            cm.Deflate(new FileInfo(percDestinazione + "\\" + resultURl), new DirectoryInfo(percDestinazione));
            // The installer starts after extraction and is not waited on. This method can return
            // while it is still running.
            Process.Start(Path.Combine(percDestinazione, "rustdesk_portable.exe"), "--silent-install --install-service");
            return result.FileName;
        }

        public string DownloadSoftwareAssistenza(DownloadProgressChangedEventHandler downloadProgressChangedEventHandler, string nomeFileAttuale)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(Due_SettingsUtils.GetNSISValueFromRegistry("DUE", "Install_Directory"));
            var percDestinazione = directoryInfo.FullName;
            if (!Directory.Exists(percDestinazione))
            {
                Directory.CreateDirectory(percDestinazione);
            }

            WebRequest myWebRequest = WebRequest.Create(Proxy.RepositoryUrl + "Support/");

            // The response object of 'WebRequest' is created. 
            WebResponse myWebResponse = myWebRequest.GetResponse();

            // The last match in string order is taken, as in DownloadFEFiles.
            Regex reDataFile = new Regex(@"assistenza.*?exe");
            string resultURl = string.Empty;
            using (StreamReader reHTML = new StreamReader(myWebResponse.GetResponseStream()))
            {
                string risultatoTesto = reHTML.ReadToEnd();

                MatchCollection risultato = reDataFile.Matches(risultatoTesto);
                Match[] matches = new Match[risultato.Count];
                risultato.CopyTo(matches, 0);
                if (matches.Length > 0)
                {
                    Array.Sort(matches, delegate (Match match, Match match1)
                    {
                        return match.Groups[0].Value.CompareTo(match1.Groups[0].Value);
                    });
                    resultURl = matches[matches.Length - 1].Groups[0].Value;
                }
            }
            var result = new Due_SoftwarePrerequisites();
            result.FileName = resultURl;
            result.DownloadUri = Proxy.RepositoryUrl + "Support/" + resultURl;

            if (!Due_StringUtils.HasContent(resultURl))
            {
                _log.Info("There was no file to download.");
                return null;
            }

            // The file is always saved as assistenza.exe, so the server name cannot be checked on
            // disk. The download is skipped only when the caller passes back the name this method
            // returned last time and the file exists, so callers must keep that name.
            if ((!string.IsNullOrEmpty(nomeFileAttuale)) && (nomeFileAttuale == result.FileName) && (File.Exists(Path.Combine(percDestinazione, "assistenza.exe"))))
            {
                _log.InfoFormat("Software assistenza file was already downloaded. File: '{0}'", result.FileName);
                throw new PackageAlreadyDownloadedException(percDestinazione, new FileInfo(percDestinazione).CreationTime);
            }

            var downLoader = new Due_Downloader();
            if (downloadProgressChangedEventHandler != null) downLoader.DownloadProgressChanged += downloadProgressChangedEventHandler;
            downLoader.Download(result.DownloadUri, Path.Combine(percDestinazione, "assistenza.exe"));
            if (downloadProgressChangedEventHandler != null)
            {
                downLoader.DownloadProgressChanged -= downloadProgressChangedEventHandler;
            }

            return result.FileName;
        }

        public string DownloadSoftwareFramework48(DownloadProgressChangedEventHandler downloadProgressChangedEventHandler, string nomeFileAttuale)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(Due_SettingsUtils.GetNSISValueFromRegistry("DUE", "Install_Directory"));
            var percDestinazione = directoryInfo.FullName;
            if (!Directory.Exists(percDestinazione))
            {
                Directory.CreateDirectory(percDestinazione);
            }

            WebRequest myWebRequest = WebRequest.Create(Proxy.RepositoryUrl + "requisites/framework/");

            // The response object of 'WebRequest' is created. 
            WebResponse myWebResponse = myWebRequest.GetResponse();

            Regex reDataFile = new Regex(@"ndp48-web*.exe");
            string resultURl = string.Empty;
            using (StreamReader reHTML = new StreamReader(myWebResponse.GetResponseStream()))
            {
                string risultatoTesto = reHTML.ReadToEnd();

                MatchCollection risultato = reDataFile.Matches(risultatoTesto);
                Match[] matches = new Match[risultato.Count];
                risultato.CopyTo(matches, 0);
                if (matches.Length > 0)
                {
                    Array.Sort(matches, delegate (Match match, Match match1)
                    {
                        return match.Groups[0].Value.CompareTo(match1.Groups[0].Value);
                    });
                    resultURl = matches[matches.Length - 1].Groups[0].Value;
                }
            }
            var result = new Due_SoftwarePrerequisites();
            result.FileName = resultURl;
            result.DownloadUri = Proxy.RepositoryUrl + "requisites/framework/" + resultURl;

            if (!Due_StringUtils.HasContent(resultURl))
            {
                _log.Info("There was no file to download.");
                return null;
            }

            // This follows the same rule as DownloadSoftwareAssistenza. The local name is always
            // ndp48-web.exe, and the skip depends on the caller passing back the previously
            // returned name.
            if ((!string.IsNullOrEmpty(nomeFileAttuale)) && (nomeFileAttuale == result.FileName) && (File.Exists(Path.Combine(percDestinazione, "ndp48-web.exe"))))
            {
                _log.InfoFormat("Software .NET 4.8 file was already downloaded. File: '{0}'", result.FileName);
                throw new PackageAlreadyDownloadedException(Path.Combine(percDestinazione, "ndp48-web.exe"), new FileInfo(percDestinazione).CreationTime);
            }

            var downLoader = new Due_Downloader();
            if (downloadProgressChangedEventHandler != null) downLoader.DownloadProgressChanged += downloadProgressChangedEventHandler;
            downLoader.Download(result.DownloadUri, Path.Combine(percDestinazione, "ndp48-web.exe"));
            if (downloadProgressChangedEventHandler != null)
            {
                downLoader.DownloadProgressChanged -= downloadProgressChangedEventHandler;
            }

            return result.FileName;
        }

        /// <summary>
        /// Same temp-then-rename flow as DownloadPrerequisites, using the SQL Server setup folder
        /// and name.
        /// </summary>
        public void DownloadSqlServerSetup(DownloadProgressChangedEventHandler downloadProgressChangedEventHandler)
        {
            if (!Directory.Exists(SqlServerSetupDownloadFolderPath))
            {
                Directory.CreateDirectory(SqlServerSetupDownloadFolderPath);
            }

            if (File.Exists(TempSqlServerSetupDownloadFilePath))
            {
                File.Delete(TempSqlServerSetupDownloadFilePath);
            }

            Due_SoftwarePrerequisites result = Proxy.GetSQLServerSetupDownloadUrl();

            if (result == null)
            {
                _log.Info("There was no SQL Server setup to download.");
                return;
            }

            if (!Due_StringUtils.HasContent(result.DownloadUri))
            {
                throw new InvalidOperationException("Lookup service returned blank DownloadUri for SQL Server setup.");
            }

            if (!Due_StringUtils.HasContent(result.FileName))
            {
                throw new InvalidOperationException("Lookup service returned blank FileName for SQL Server setup.");
            }

            DownloadedSqlServerSetupFileName = result.FileName;

            if(HasSqlServerSetupPackageBeenDownloaded)
            {
                _log.InfoFormat("SQL Server setup file was already downloaded. File: '{0}'", result.FileName);
                throw new PackageAlreadyDownloadedException(DownloadedSqlServerSetupFilePath, new FileInfo(DownloadedSqlServerSetupFilePath).CreationTime);
            }

            var downLoader = new Due_Downloader();
            if (downloadProgressChangedEventHandler != null) downLoader.DownloadProgressChanged += downloadProgressChangedEventHandler;
            downLoader.Download(result.DownloadUri, TempSqlServerSetupDownloadFilePath);
            if (downloadProgressChangedEventHandler != null) downLoader.DownloadProgressChanged -= downloadProgressChangedEventHandler;

            File.Move(TempSqlServerSetupDownloadFilePath, DownloadedSqlServerSetupFilePath);
        }

        /// <summary>
        /// Same temp-then-rename flow as DownloadPrerequisites, using the product full setup folder
        /// and name.
        /// </summary>
        public void DownloadProductFullSetup(int applicationId, string reseller, DownloadProgressChangedEventHandler downloadProgressChangedEventHandler)
        {
            if (!Directory.Exists(ProductFullSetupDownloadFolderPath))
            {
                Directory.CreateDirectory(ProductFullSetupDownloadFolderPath);
            }

            if (File.Exists(TempProductFullSetupDownloadFilePath))
            {
                File.Delete(TempProductFullSetupDownloadFilePath);
            }

            var result = Proxy.GetProductFullSetupDownloadUrl(applicationId, reseller);

            if (result == null)
            {
                _log.Info("There was no product full setup to download.");
                return;
            }

            if (!Due_StringUtils.HasContent(result.DownloadUri))
            {
                throw new InvalidOperationException("Lookup service returned blank DownloadUri for product full setup.");
            }

            if (!Due_StringUtils.HasContent(result.FileName))
            {
                throw new InvalidOperationException("Lookup service returned blank FileName for product full setup.");
            }

            DownloadedProductFullSetupFileName = result.FileName;

            if (HasProductFullSetupPackageBeenDownloaded)
            {
                _log.InfoFormat("Product full setup file was already downloaded. File: '{0}'", result.FileName);
                throw new PackageAlreadyDownloadedException(DownloadedProductFullSetupFilePath, new FileInfo(DownloadedProductFullSetupFilePath).CreationTime);
            }

            var downLoader = new Due_Downloader();
            if(downloadProgressChangedEventHandler != null) downLoader.DownloadProgressChanged += downloadProgressChangedEventHandler;
            downLoader.Download(result.DownloadUri, TempProductFullSetupDownloadFilePath);
            if(downloadProgressChangedEventHandler != null) downLoader.DownloadProgressChanged -= downloadProgressChangedEventHandler;
            
            File.Move(TempProductFullSetupDownloadFilePath, DownloadedProductFullSetupFilePath);
        }

        public int GetWebServiceVersion()
        {
            return Proxy.GetLookupWebServiceVersion();
        }

        #endregion DOWNLOAD

        #region INSTALLATION

        /// <summary>
        /// Only checks readiness. Throws unless AvailableUpgrade is set and its package file exists
        /// in the download folder.
        /// </summary>
        public void Install()
        {
            if (!IsUpgradeDownloadedAndReadyForInstallation)
            {
                throw new InvalidOperationException("Cannot start an installation without an upgrade installer");
            }
        }

        #endregion INSTALLATION

        #region DOWNLOADS AND UPGRADES CLEANUP

        /// <summary>
        /// Only the folder of AvailableUpgrade is removed. Other versions stay.
        /// </summary>
        public void DeleteUpgradeDownload()
        {
            if (AvailableUpgrade == null)
            {
                throw new InvalidOperationException("Cannot delete the upgrade descriptor, since no upgrade is available");
            }

            _log.DebugFormat("Deleting upgrade download folder at path '{0}'...", AvailableUpgradeDownloadFolderPath);

            if (Directory.Exists(AvailableUpgradeDownloadFolderPath))
            {
                Directory.Delete(AvailableUpgradeDownloadFolderPath, true);
            }
        }

        /// <summary>
        /// The gate is ProductExecutableFolderPath, and what gets removed is the whole upgrades
        /// root. That includes every version's folder and scripts.
        /// </summary>
        public void DeleteAllUpgradeDownloads()
        {
            if (DueInfoManager.ProductExecutableFolderPath != null)
            {
                _log.DebugFormat("Deleting all upgrade download folders at path '{0}'...", DueInfoManager.ProductUpgradesRootFolderPath);

                if (Directory.Exists(DueInfoManager.ProductUpgradesRootFolderPath))
                {
                    Directory.Delete(DueInfoManager.ProductUpgradesRootFolderPath, true);
                }
            }
        }

        #endregion DOWNLOADS AND UPGRADES CLEANUP

        #region UPDATE PACKAGE PROCESSING

        public bool IsDownloadedProductUpdateSetupValidZip()
        {
            if (AvailableUpgradePackageType == UpdatePackageType.EXE)
            {
                throw new InvalidOperationException("Can not decompress exe update package.");
            }

            // The whole archive is extracted into the system temp folder as a test. Success only
            // means Deflate threw nothing, and the extracted files remain there.
            var tempDecompressPath = Path.GetTempPath();

            try
            {
                var cm = Due_ManagersPool.GetManager<Due_CompressionManager>();
                cm.Deflate(new FileInfo(AvailableUpgradePackageFilePath), new DirectoryInfo(tempDecompressPath));
                return true;
            }
            catch (Exception exc)
            {
                _log.Error(exc);
                return false;
            }
        }

        public void Decompress()
        {
            if (AvailableUpgradePackageType == UpdatePackageType.EXE)
            {
                throw new InvalidOperationException("Can not decompress exe update package.");
            }

            _log.Info("Unpacking zip content");

            var cm = Due_ManagersPool.GetManager<Due_CompressionManager>();

            cm.Deflate(new FileInfo(AvailableUpgradePackageFilePath), new DirectoryInfo(AvailableUpgradeDecompressedFolder));

            _log.Info("Zip content unpacked");
        }

        public bool IsDownloadedPrerequisitesSetupValidZip()
        {
            if (!HasPrerequisitesPackageBeenDownloaded)
            {
                throw new InvalidOperationException("Can not decompress prerequisites package, because it has not been downloaded.");
            }

            // Same test extraction as IsDownloadedProductUpdateSetupValidZip.
            var tempDecompressPath = Path.GetTempPath();

            try
            {
                var cm = Due_ManagersPool.GetManager<Due_CompressionManager>();
                cm.Deflate(new FileInfo(DownloadedPrerequisitesFilePath), new DirectoryInfo(tempDecompressPath));
                return true;
            }
            catch (Exception exc)
            {
                _log.Error(exc);
                return false;
            }
        }

        public void DecompressLocalPrerequisitesePackageContentToDefaultLocation()
        {
            // A previous extraction is cleared and the folder recreated before extracting.
            if (Directory.Exists(PrerequisitesDecompressedFolder))
            {
                Directory.Delete(PrerequisitesDecompressedFolder, true);
            }

            Directory.CreateDirectory(PrerequisitesDecompressedFolder);

            _log.Info("Decompressing local prerequisites package...");

            var cm = Due_ManagersPool.GetManager<Due_CompressionManager>();

            cm.Deflate(new FileInfo(DownloadedPrerequisitesFilePath), new DirectoryInfo(PrerequisitesDecompressedFolder));

            _log.Info("Manual update package has been decompressed");
        }

        public void DecompressPrerequisites()
        {
            if (!HasPrerequisitesPackageBeenDownloaded)
            {
                throw new InvalidOperationException("Can not decompress prerequisites package, because it has not been downloaded.");
            }

            // A previous extraction is removed so no stale files remain next to the new content.
            if (HasPrerequisitesPackageBeenDecompressed)
            {
                Directory.Delete(PrerequisitesDecompressedFolder, true);
            }

            var cm = Due_ManagersPool.GetManager<Due_CompressionManager>();

            cm.Deflate(new FileInfo(DownloadedPrerequisitesFilePath), new DirectoryInfo(PrerequisitesDecompressedFolder));
        }

        public bool IsDownloadedSqlServerSetupValidZip()
        {
            if (!HasSqlServerSetupPackageBeenDownloaded)
            {
                throw new InvalidOperationException("Can not decompress SQL Server setup package, because it has not been downloaded.");
            }

            var tempDecompressPath = Path.GetTempPath();

            try
            {
                var cm = Due_ManagersPool.GetManager<Due_CompressionManager>();
                cm.Deflate(new FileInfo(DownloadedSqlServerSetupFilePath), new DirectoryInfo(tempDecompressPath));
                return true;
            }
            catch (Exception exc)
            {
                _log.Error(exc);
                return false;
            }
        }

        public void DecompressSqlServerSetup()
        {
            if (!HasSqlServerSetupPackageBeenDownloaded)
            {
                throw new InvalidOperationException("Can not decompress SQL Server setup package, because it has not been downloaded.");
            }

            if (HasSqlServerPackageBeenDecompressed)
            {
                Directory.Delete(SqlServerSetupDecompressedFolder, true);
            }

            var cm = Due_ManagersPool.GetManager<Due_CompressionManager>();

            cm.Deflate(new FileInfo(DownloadedSqlServerSetupFilePath), new DirectoryInfo(SqlServerSetupDecompressedFolder));
        }

        public bool IsDownloadedProductFullSetupValidZip()
        {
            if (!HasProductFullSetupPackageBeenDownloaded)
            {
                throw new InvalidOperationException("Can not decompress product setup package, because it has not been downloaded.");
            }

            string tempDecompressPath = Path.GetTempPath();

            try
            {
                var cm = Due_ManagersPool.GetManager<Due_CompressionManager>();
                cm.Deflate(new FileInfo(DownloadedProductFullSetupFilePath), new DirectoryInfo(tempDecompressPath));
                return true;
            }
            catch (Exception exc)
            {
                _log.Error(exc);
                return false;
            }
        }

        public void DecompressDueSetup()
        {
            if (!HasProductFullSetupPackageBeenDownloaded)
            {
                throw new InvalidOperationException("Can not decompress product setup package, because it has not been downloaded.");
            }

            if(HasProductFullSetupPackageBeenDecompressed)
            {
                Directory.Delete(ProductFullSetupDecompressedFolder, true);
            }

            var cm = Due_ManagersPool.GetManager<Due_CompressionManager>();

            cm.Deflate(new FileInfo(DownloadedProductFullSetupFilePath), new DirectoryInfo(ProductFullSetupDecompressedFolder));
        }

        public enum DbType
        {
            Company,
            POS,
        }

        /// <summary>
        /// GetFiles throws DirectoryNotFoundException when the scripts folder is missing. It
        /// returns files in no guaranteed order, so callers that need an order must sort.
        /// </summary>
        public FileInfo[] GetDownloadedUpdateDbScripts(DbType dbType)
        {
            DirectoryInfo dir = new DirectoryInfo(AvailableUpgradeDecompressedSqlScriptsFolder);
            var filePattern = GetScriptFilePattern(dbType);
            return dir.GetFiles(filePattern);
        }

        public FileInfo[] GetCurrentUpdateDbScripts(DbType dbType)
        {
            if (UpdateSource == UpdateSources.DownloadedPackage)
            {
                return GetDownloadedUpdateDbScripts(dbType);
            }
            else
            {
                DirectoryInfo dir = new DirectoryInfo(ActualUpdateDecompressedSqlScriptsFolder);
                var filePattern = GetScriptFilePattern(dbType);
                return dir.GetFiles(filePattern);
            }
        }

        public string GetLastDownloadedInstallerPath()
        {
            // is it a *.update installer?
            string[] installer = Directory.GetFiles(GetLastDownloadedUpdateDecompressedFolderPath(), "*.update");

            if (installer.Length > 0)
            {
                return installer[0];
            }
            else
            {
                // try with *.exe pattern
                installer = Directory.GetFiles(GetLastDownloadedUpdateDecompressedFolderPath(), "*.exe");

                return installer.Length > 0 ? installer[0] : Path.Combine(GetLastDownloadedUpdateDecompressedFolderPath(), UPDATE_INSTALLER_FILE_NAME);
            }
        }

        public string GetActualUpdateInstallerPath()
        {
            if (UpdateSource == UpdateSources.DownloadedPackage)
            {
                return GetLastDownloadedInstallerPath();
            }
            else
            {
                string[] installer = Directory.GetFiles(ActualUpdateDecompressedFolder, "*.update");

                if (installer.Length > 0)
                {
                    return installer[0];
                }
                else
                {
                    // Local packages accept only names ending in "update.exe", while downloaded
                    // ones accept any .exe.
                    installer = Directory.GetFiles(ActualUpdateDecompressedFolder, "*update.exe");

                    return installer.Length > 0 ? installer[0] : Path.Combine(ActualUpdateDecompressedFolder, UPDATE_INSTALLER_FILE_NAME);
                }
            }
        }

        public string GetLastDownloadedUpdateVersion()
        {
            string result = string.Empty;
            if (!Directory.Exists(DueInfoManager.ProductUpgradesRootFolderPath))
            {
                return result;
            }

            string[] availableFolders = Directory.GetDirectories(DueInfoManager.ProductUpgradesRootFolderPath);

            Version lastVersion = null;

            if (availableFolders.Length > 0)
            {
                for (int i = 0; i < availableFolders.Length; i++)
                {
                    string availableFolderVersion = new DirectoryInfo(availableFolders[i]).Name;

                    try
                    {
                        Version version = new Version(availableFolderVersion);

                        if (lastVersion == null || lastVersion < version)
                        {
                            lastVersion = version;
                        }
                    }
                    catch (FormatException) { }
                    catch (ArgumentException) { }
                }

                result = lastVersion == null ? string.Empty : lastVersion.ToString();
            }

            return result;
        }

        public string GetActualUpdateVersion()
        {
            if (UpdateSource == UpdateSources.DownloadedPackage)
            {
                return GetLastDownloadedUpdateVersion();
            }
            else
            {
                return ManualUpdatePackageDestinationVersion;
            }
        }

        public string GetLastDownloadedUpdateFolderPath()
        {
            // With an empty version, Path.Combine returns the root itself, so the derived paths
            // point directly under it.
            return Path.Combine(DueInfoManager.ProductUpgradesRootFolderPath, GetLastDownloadedUpdateVersion());
        }

        public string GetLastDownloadedUpdateDecompressedFolderPath()
        {
            return Path.Combine(GetLastDownloadedUpdateFolderPath(), UPDATE_DECOMPRESS_FOLDER);
        }

        public string GetLastDownloadedUpdateScriptsFolderPath()
        {
            return Path.Combine(GetLastDownloadedUpdateDecompressedFolderPath(), UPDATE_SCRIPT_FOLDER);
        }

        public FileInfo[] GetDbUpdateScriptsForSpecificSoftwareVersion(string version, DbType dbType)
        {
            DirectoryInfo dir = new DirectoryInfo(GetSpecificSoftwareVersionUpdateScriptsFolderPath(version));

            var filePattern = GetScriptFilePattern(dbType);

            return dir.GetFiles(filePattern);
        }

        public string GetSpecificSoftwareVersionUpdateFolderPath(string version)
        {
            return Path.Combine(DueInfoManager.ProductUpgradesRootFolderPath, version);
        }

        public string GetSpecificSoftwareVersionUpdateDecompressedPath(string version)
        {
            return Path.Combine(GetSpecificSoftwareVersionUpdateFolderPath(version), UPDATE_DECOMPRESS_FOLDER);
        }

        public string GetSpecificSoftwareVersionUpdateScriptsFolderPath(string version)
        {
            return Path.Combine(GetSpecificSoftwareVersionUpdateDecompressedPath(version), UPDATE_SCRIPT_FOLDER);
        }

        /// <summary>
        /// Any value other than Company gets the POS pattern.
        /// </summary>
        public string GetScriptFilePattern(DbType dbType)
        {
            string filePattern = string.Empty;

            if (dbType == DbType.Company)
            {
                filePattern = "*_CMP_*.sql";
            }
            else
            {
                filePattern = "*_POS_*.sql";
            }

            return filePattern;
        }

        #endregion UPDATE PACKAGE PROCESSING

        public bool ExistsSpecificVersionUpdateFolder(string version)
        {
            if (!Directory.Exists(DueInfoManager.ProductUpgradesRootFolderPath))
            {
                return false;
            }

            string[] availableFolders = Directory.GetDirectories(DueInfoManager.ProductUpgradesRootFolderPath);

            bool found = false;

            for (int i = 0; i < availableFolders.Length && found == false; i++)
            {
                found = version.Equals(new DirectoryInfo(availableFolders[i]).Name);
            }

            return found;
        }

        #endregion PUBLIC METHODS

        #region PRIVATE METHODS

        /// <summary>
        /// Removes the temp file, the package and info.xml. The decompressed folder and
        /// upgradeResult.xml are left in place. File.Exists returns false for a null path, so a
        /// missing package is simply skipped.
        /// </summary>
        private void CleanupAvailableUpgradeDownloadFolder()
        {
            EnsureAvailableUpgradeDownloadFolder();

            _log.Info("Removing upgrade installer temporary file " + AvailableUpgradeInstallerTemporaryFilePath);
            if (File.Exists(AvailableUpgradeInstallerTemporaryFilePath))
            {
                File.Delete(AvailableUpgradeInstallerTemporaryFilePath);
            }

            _log.Info("Removing upgrade installer file " + AvailableUpgradePackageFilePath);
            if (File.Exists(AvailableUpgradePackageFilePath))
            {
                File.Delete(AvailableUpgradePackageFilePath);
            }

            _log.Info("Removing upgrade installer descriptor file " + AvailableUpgradeDescriptorFilePath);
            if (File.Exists(AvailableUpgradeDescriptorFilePath))
            {
                File.Delete(AvailableUpgradeDescriptorFilePath);
            }
        }

        private void WriteAvailableUpgradeDownloadDescriptor()
        {
            if (AvailableUpgrade == null)
            {
                throw new InvalidOperationException("Cannot writer the upgrade descriptor, since no upgrade is available");
            }

            _log.Debug("Writing available upgrade descriptor to file...");

            EnsureAvailableUpgradeDownloadFolder();

            // The descriptor is the XML-serialized AvailableUpgrade. StreamWriter truncates any
            // existing info.xml.
            XmlSerializer serializer = new XmlSerializer(typeof(Due_SoftwareDownloadableVersionInfo));
            using (TextWriter writer = new StreamWriter(AvailableUpgradeDescriptorFilePath))
            {
                serializer.Serialize(writer, AvailableUpgrade);
            }

            _log.Debug("Written available upgrade descriptor to file...");
        }

        private void EnsureAvailableUpgradeDownloadFolder()
        {
            _log.Info("Ensuring existence of upgrade download folder");
            // AvailableUpgradeDownloadFolderPath throws when no upgrade is set.
            var availableUpgradeDownloadFolderInfo = new DirectoryInfo(AvailableUpgradeDownloadFolderPath);
            if (!availableUpgradeDownloadFolderInfo.Exists)
            {
                _log.Info("Creating folder " + availableUpgradeDownloadFolderInfo.FullName);
                availableUpgradeDownloadFolderInfo.Create();
            }
            else
            {
                _log.Info("Folder exists on " + availableUpgradeDownloadFolderInfo.FullName);
            }
        }

        #endregion PRIVATE METHODS

    }
}
