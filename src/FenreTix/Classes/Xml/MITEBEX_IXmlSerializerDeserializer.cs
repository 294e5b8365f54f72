/*
 * Joins the writer and reader contracts in one object and adds a read-only TypeTagName.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Xml {
    [ComVisible(true)]
    public interface MITEBEX_IXmlSerializerDeserializer
		: MITEBEX_IXmlSerializer, MITEBEX_IXmlDeserializer {
		string TypeTagName { get; }
    }
}
