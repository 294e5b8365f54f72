using System.Runtime.InteropServices;
using FenreTix.Classes.GenericInterfaces;

namespace FenreTix.Classes.Xml
{
    /// <summary>
    /// A list of XML objects that can be searched into a DataSet.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IXmlSerializableDeserializableList<T> : MITEBEX_IXmlWeakTypedSerializableDeserializableList<T>,
        MITEBEX_IXmlSerializableDeserializable, MITEBEX_IFindAsDataSetBySearchString
        where T : MITEBEX_IXmlSerializableDeserializable
    {
    }
}
