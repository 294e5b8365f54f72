/*
 * Exposes the XML tag name shared by the serializable and deserializable contracts, which both
 * extend this interface.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Xml {
	[ComVisible(true)]
	public interface MITEBEX_IHasXmlNodeTagName {
		string XmlNodeTagName { get; }
	}
}
