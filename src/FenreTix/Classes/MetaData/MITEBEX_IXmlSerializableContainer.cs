using System.Runtime.InteropServices;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.MetaData
{
    /// <summary>
    /// A container that keeps its object's XML form
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IXmlSerializableContainer : MITEBEX_IXmlSerializable, MITEBEX_IXmlDeserializable
    {
        string SerializationXml { get; }

        string GetObjectXml();

        bool IsDeserialized { get; }
    }
}
