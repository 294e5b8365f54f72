/*
 * Installer package: version data plus file name, raw bytes and alternative content URI.
 */
namespace Due.ApplicationInfo
{
    public class Due_SoftwareInstallerPackage : Due_SoftwareVersionInfo
    {
        public string FileName { get; set; }

        public string AlternativeContentUri { get; set; }

        public byte[] Content { get; set; }
    }
}
