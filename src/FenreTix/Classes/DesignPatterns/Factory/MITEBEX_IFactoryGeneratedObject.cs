/*
 * Describes an object made by an abstract factory that moves itself to and from a data store as
 * XML. It carries its code, the factory that created it and a parent item handler, and it is
 * filled by one of the Initialize overloads. Save and delete come in two forms: one takes the
 * store as an argument, the other takes none and works only from the object and the identity
 * passed in.
 */
using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.DesignPatterns.Provider;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Security;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.DesignPatterns.Factory
{
    /// <summary>
    /// A product of an abstract factory, able to save, load and delete itself through a data source
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IFactoryGeneratedObject : MITEBEX_IXmlSerializableDeserializable, MITEBEX_IHasExtendedProperties, MITEBEX_IHasExtendedMetadata
    {
        MITEBEX_ICode Code { get; set; }

        string CodeString { get; set; }

        MITEBEX_IItemHandler ParentItemHandler { get; set; }

        MITEBEX_IAbstractFactory CreatorFactory { get; }

        /// <summary>
        /// A separate read-only flag, so a caller can test it before calling SaveData or
        /// SaveToDataSource.
        /// </summary>
        bool CanSave { get; }

        void SaveToDataSource(MITEBEX_IDAL ds, MITEBEX_DataSourceSaveMode saveMode, MITEBEX_IIdentityProfile identity);

        /// <summary>
        /// The three Initialize overloads differ in where the content comes from: a store read
        /// under the identity, XML already in hand, or nothing beyond the key.
        /// </summary>
        void Initialize(MITEBEX_ICode k, MITEBEX_IDAL ds, MITEBEX_IIdentityProfile identity);

        void Initialize(MITEBEX_ICode k, XmlNode data, MITEBEX_IIdentityProfile identity);

        void Initialize(MITEBEX_ICode k, MITEBEX_IIdentityProfile identity);

        void DeleteOnDataSource(MITEBEX_IDAL ds, MITEBEX_IIdentityProfile identity);

        void SaveData(MITEBEX_DataSourceSaveMode saveMode, MITEBEX_IIdentityProfile identity);

        void Delete(MITEBEX_IIdentityProfile identity);
    }
}
