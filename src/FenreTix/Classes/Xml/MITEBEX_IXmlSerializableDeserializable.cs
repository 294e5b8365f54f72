using System.Runtime.InteropServices;

namespace FenreTix.Classes.Xml
{
    /// <summary>
    /// An object that writes itself to XML and reads itself back.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IXmlSerializableDeserializable : MITEBEX_IXmlSerializable, MITEBEX_IXmlDeserializable, MITEBEX_IHasSerializationProcessor
    {
    }
}
