using System.Runtime.InteropServices;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.MetaData
{
    /// <summary>
    /// Carries a bag of free name/value properties
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IHasExtendedProperties
    {
        MITEBEX_IXmlSerializablePropertyBag ExtendedProperties { get; }
    }
}
