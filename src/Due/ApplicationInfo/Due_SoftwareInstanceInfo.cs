using System;
using System.Xml.Serialization;

namespace Due.ApplicationInfo
{
    /// <summary>
    /// A software installed on this PC and its licence, as sent to the upgrade server.
    /// </summary>
    public class Due_SoftwareInstanceInfo
    {
        public string Name { get; set; }

        public string Description { get; set; }

        [XmlIgnore]
        public Version Version { get; set; }

        [XmlElement("Version")]
        public string VersionText
        {
            get { return Version == null ? null : Version.ToString(); }
            set { Version = value == null ? null : new Version(value); }
        }

        public string ClientMachineName { get; set; }

        /// <summary>
        /// The licence key, encrypted as the product stores it.
        /// </summary>
        public string LicenseKey { get; set; }

        public string CompanyName { get; set; }

        public string CompanyBusinessCode { get; set; }

        public string ResellerCompanyName { get; set; }
    }
}
