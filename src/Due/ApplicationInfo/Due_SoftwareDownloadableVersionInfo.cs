using System;
using System.Collections.Generic;

namespace Due.ApplicationInfo
{
    /// <summary>
    /// The upgrade server's answer about the version available to an instance; written as info.xml beside the download.
    /// </summary>
    public class Due_SoftwareDownloadableVersionInfo : Due_SoftwareVersionInfo
    {
        public bool IsUpgradeAvailable { get; set; }

        public bool IsLicenseBlocked { get; set; }

        /// <summary>
        /// Not-for-resale licence: its licence data and modules are not aligned.
        /// </summary>
        public bool IsNFR { get; set; }

        /// <summary>
        /// When the installation is scheduled; null to install at once.
        /// </summary>
        public DateTime? InstallationDate { get; set; }

        /// <summary>
        /// MD5 of the package, as hex.
        /// </summary>
        public string PackageChecksum { get; set; }

        /// <summary>
        /// The SQL commands the server asks to run to fix the databases.
        /// </summary>
        public List<UpgradeCommand> SqlCommands { get; set; }

        public override string ToString()
        {
            return string.Format("versione {0} (checksum {1})", VersionString, PackageChecksum);
        }
    }
}
