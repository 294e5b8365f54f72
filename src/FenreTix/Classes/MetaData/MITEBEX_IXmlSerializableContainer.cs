using System.Runtime.InteropServices;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.MetaData
{
    /// <summary>
    /// A container that writes itself, and the XML of the object it holds, to XML.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IXmlSerializableContainer : MITEBEX_IXmlSerializableDeserializable
    {
        string SerializationXml { get; }
        string GetObjectXml();
        bool IsDeserialized { get; }
    }
}
