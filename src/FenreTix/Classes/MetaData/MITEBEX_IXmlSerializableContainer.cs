using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.MetaData
{
    /// <summary>
    /// A container that writes itself, and the XML of the object it holds, to XML.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IXmlSerializableContainer : MITEBEX_IXmlSerializableDeserializable, ISerializable, IXmlSerializable
    {
        string SerializationXml { get; }
        string GetObjectXml();
        bool IsDeserialized { get; }
    }
}
