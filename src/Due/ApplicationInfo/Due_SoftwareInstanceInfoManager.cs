using System;
using System.IO;
using System.Reflection;
using Due.Sys;
using Due.Utils;

namespace Due.ApplicationInfo
{
    /// <summary>
    /// Describes the running software and its licence, and where the installer keeps its own files.
    /// The licence is read as the product stores it, in the "DUE" settings of the registry; it is never made here.
    /// </summary>
    public class Due_SoftwareInstanceInfoManager : Due_BaseManager
    {
        protected const string LICENSE_SETTINGS_SECTION = "DUE";
        protected const string LICENSE_KEY_SETTING = "LicenseKey";
        protected const string LICENSED_COMPANY_SETTING = "LicensedCompany";
        protected const string LICENSED_VAT_NUMBER_SETTING = "LicensedVatNumber";
        protected const string RESELLER_SETTING = "Reseller";

        public Due_SoftwareInstanceInfoManager()
        {
            WorkFolderPath = GetAbsoluteSetting("ApplicationInstallerWorkFolder",
                Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "SELVARIO", "ApplicationInstaller"));
        }

        /// <summary>
        /// The folder where the installer keeps its downloads and backups.
        /// </summary>
        public string WorkFolderPath { get; set; }

        public string ProductBackupsRootFolderPath
        {
            get { return Path.Combine(WorkFolderPath, "Backups"); }
        }

        public string CurrentProductName
        {
            get
            {
                var product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(ExecutingAssembly, typeof(AssemblyProductAttribute));
                return product != null && Due_StringUtils.HasContent(product.Product) ? product.Product : ExecutingAssembly.GetName().Name;
            }
        }

        public Due_SoftwareInstanceInfo GetSoftwareInfoFromExecutingAssembly()
        {
            return GetLicensedInstanceInfo(CurrentProductName, ExecutingAssembly.GetName().Version);
        }

        protected Due_SoftwareInstanceInfo GetLicensedInstanceInfo(string name, Version version)
        {
            return new Due_SoftwareInstanceInfo
            {
                Name = name,
                Version = version,
                ClientMachineName = System.Environment.MachineName,
                LicenseKey = Due_SettingsUtils.GetConfigurationValueFromRegistry(LICENSE_SETTINGS_SECTION, LICENSE_KEY_SETTING),
                CompanyName = Due_SettingsUtils.GetConfigurationValueFromRegistry(LICENSE_SETTINGS_SECTION, LICENSED_COMPANY_SETTING),
                CompanyBusinessCode = Due_SettingsUtils.GetConfigurationValueFromRegistry(LICENSE_SETTINGS_SECTION, LICENSED_VAT_NUMBER_SETTING),
                ResellerCompanyName = Due_SettingsUtils.GetConfigurationValueFromRegistry(LICENSE_SETTINGS_SECTION, RESELLER_SETTING),
            };
        }

        /// <summary>
        /// Stores the licence data the upgrade server sent back (the key stays as it is).
        /// </summary>
        public void StoreLicenseData(Due_SoftwareInstanceInfo licensed)
        {
            Due_SettingsUtils.SetConfigurationValueFromRegistry(LICENSE_SETTINGS_SECTION, LICENSED_COMPANY_SETTING, licensed.CompanyName ?? string.Empty);
            Due_SettingsUtils.SetConfigurationValueFromRegistry(LICENSE_SETTINGS_SECTION, LICENSED_VAT_NUMBER_SETTING, licensed.CompanyBusinessCode ?? string.Empty);
            Due_SettingsUtils.SetConfigurationValueFromRegistry(LICENSE_SETTINGS_SECTION, RESELLER_SETTING, licensed.ResellerCompanyName ?? string.Empty);
        }

        /// <summary>
        /// Removes the stored licence key, e.g. when the server reports the licence blocked.
        /// </summary>
        public void RemoveLicenseKey()
        {
            Due_SettingsUtils.SetConfigurationValueFromRegistry(LICENSE_SETTINGS_SECTION, LICENSE_KEY_SETTING, string.Empty);
        }

        private Assembly ExecutingAssembly
        {
            get { return Assembly.GetEntryAssembly() ?? GetType().Assembly; }
        }
    }
}
