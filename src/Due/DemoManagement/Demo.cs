using System.Xml.Serialization;

namespace Due.DemoManagement
{
    /// <summary>
    /// A demo offered in the remote catalogue: a zip package holding the backup of its database.
    /// </summary>
    public class Demo
    {
        public int Id { get; set; }

        /// <summary>The product the demo is for.</summary>
        public int ApplicationId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>The reseller the demo is reserved to; empty for every reseller.</summary>
        public string Reseller { get; set; }

        /// <summary>Name of the package in the catalogue folder.</summary>
        public string FileName { get; set; }

        /// <summary>The database the demo installs or restores.</summary>
        public string DatabaseName { get; set; }

        /// <summary>Where the package has been unpacked on this PC.</summary>
        [XmlIgnore]
        public string LocalFolderPath { get; set; }
    }
}
