/*
 * Locates the installed product through the install folder recorded in the registry, and derives
 * from it the executable path, installed state, display name and file version. These feed the
 * licensed instance description that the base class builds. Every path property rereads the
 * registry on each access, so results follow the registry and nothing is cached. The licence check
 * reads the stored key and tries to decrypt it through the pooled cryptography manager. The
 * remaining members derive setup, upgrade and temporary locations, several from the base class's
 * WorkFolderPath, which the base constructor sets before this one runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using Due.Crypto;
using Due.Sys;
using Due.Utils;

namespace Due.ApplicationInfo
{
    /// <summary>
    /// Finds the installed product from the folder its installer writes in the registry (NSIS value
    /// DUE/Install_Directory): its executable, version, licence and the folders of its upgrades and setups.
    /// </summary>
    public class AutoDiscoveringSoftwareInfoManager : Due_SoftwareInstanceInfoManager
    {
        /// <summary>
        /// Returned by GetProductVersion when nothing is installed; GetSoftwareInfo parses it back
        /// into a Version, so it must stay a valid four-part version string.
        /// </summary>
        private const string NO_VERSION = "0.0.0.0";

        public AutoDiscoveringSoftwareInfoManager()
        {
            // Only the file name comes from the ProductExecutableName setting, with the literal as
            // its default; the folder always comes from the registry.
            ProductExecutableName = GetAbsoluteSetting("ProductExecutableName", "selvario.main.exe");
        }

        public string ProductExecutableName { get; private set; }

        public string ProductExecutableNameWithoutExtension
        {
            get { return Path.GetFileNameWithoutExtension(ProductExecutableName); }
        }

        /// <summary>
        /// The product's folder; null when its installer never ran on this PC.
        /// </summary>
        public string ProductExecutableFolderPath
        {
            get
            {
                string folder = Due_SettingsUtils.GetNSISValueFromRegistry("DUE", "Install_Directory");
                // An empty value is turned into null, so callers below only need to test for null.
                return Due_StringUtils.HasContent(folder) ? folder : null;
            }
        }

        public string ProductExecutablePath
        {
            get { return ProductExecutableFolderPath == null ? null : Path.Combine(ProductExecutableFolderPath, ProductExecutableName); }
        }

        public bool IsInstalled
        {
            // A folder that is still recorded but whose executable was removed counts as not
            // installed.
            get { return ProductExecutablePath != null && File.Exists(ProductExecutablePath); }
        }

        public string PublicName
        {
            get
            {
                // Falls back to the executable name without its extension when the product is not
                // installed or when the file carries no product name.
                string productName = IsInstalled ? FileVersionInfo.GetVersionInfo(ProductExecutablePath).ProductName : null;
                return Due_StringUtils.HasContent(productName) ? productName : ProductExecutableNameWithoutExtension;
            }
        }

        public string Reseller
        {
            get { return Due_SettingsUtils.GetConfigurationValueFromRegistry(LICENSE_SETTINGS_SECTION, RESELLER_SETTING); }
        }

        /// <summary>
        /// The file version of the product's executable; "0.0.0.0" when it is not installed.
        /// </summary>
        public string GetProductVersion()
        {
            if (!IsInstalled)
            {
                return NO_VERSION;
            }

            FileVersionInfo info = FileVersionInfo.GetVersionInfo(ProductExecutablePath);
            return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart).ToString();
        }

        public Due_SoftwareInstanceInfo GetSoftwareInfo()
        {
            return GetLicensedInstanceInfo(PublicName, new Version(GetProductVersion()));
        }

        /// <summary>
        /// True when the product holds a licence key that decrypts to a value.
        /// </summary>
        public bool IsLicensed()
        {
            string licenseKey = Due_SettingsUtils.GetConfigurationValueFromRegistry(LICENSE_SETTINGS_SECTION, LICENSE_KEY_SETTING);
            if (!Due_StringUtils.HasContent(licenseKey))
            {
                return false;
            }

            try
            {
                // Any failure, whether in getting the manager or in decrypting, is caught below
                // and reads as unlicensed.
                var cryptographyManager = Due_ManagersPool.GetManager<Due_CryptographyManager>();
                return Due_StringUtils.HasContent(cryptographyManager.Decrypt(licenseKey, Due_CryptographyManager.CRYPTO_KEY));
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsDueCoreInstalled()
        {
            // Checks for a second executable with a fixed name in the same folder, independent of
            // ProductExecutableName.
            return ProductExecutableFolderPath != null && File.Exists(Path.Combine(ProductExecutableFolderPath, "DueCoreWpf.exe"));
        }

        /// <summary>
        /// Beside the product's folder: "&lt;folder&gt;_Upgrades" (a patch goes to "&lt;folder&gt;\Patch").
        /// </summary>
        public string ProductUpgradesRootFolderPath
        {
            // Trailing separators are trimmed so the suffix joins the folder's own name: "C:\App\"
            // gives "C:\App_Upgrades". With no install recorded, the result is
            // "<WorkFolderPath>\DUE_Upgrades".
            get { return (ProductExecutableFolderPath ?? Path.Combine(WorkFolderPath, "DUE")).TrimEnd('\\', '/') + "_Upgrades"; }
        }

        public string PrerequisitesFolderPath
        {
            get { return Path.Combine(WorkFolderPath, "Prerequisites"); }
        }

        public string SqlServerSetupFolderPath
        {
            get { return Path.Combine(WorkFolderPath, "SqlServerSetup"); }
        }

        public string DueFullSetupFolderPath
        {
            get { return Path.Combine(WorkFolderPath, "FullSetup"); }
        }

        public string GetNewTempFilePathForManualProductUpdatePackage()
        {
            // Only a unique name is produced and no file is created; "N" formats the GUID as 32
            // hex digits without hyphens.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
        }

        public string GetNewTempFolderPath()
        {
            // Unlike the file path above, this creates the folder and returns its full path.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        }
    }
}
