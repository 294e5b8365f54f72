using System;

namespace Due.ApplicationInfo
{
    /// <summary>
    /// A software version as the upgrade server names it, "a.b.0.c": also the name of its upgrade folder.
    /// </summary>
    public class Due_SoftwareVersionInfo
    {
        public string VersionString { get; set; }

        /// <summary>
        /// The parsed <see cref="VersionString"/>; null when it is missing or not a version.
        /// </summary>
        public Version Version
        {
            get
            {
                Version version;
                return Version.TryParse(VersionString, out version) ? version : null;
            }
        }

        /// <summary>
        /// The last field of the version: 1 for a release, any other for a patch; -1 without a version.
        /// </summary>
        public int VersionRevision
        {
            get { return Version == null ? -1 : Version.Revision; }
        }
    }
}
