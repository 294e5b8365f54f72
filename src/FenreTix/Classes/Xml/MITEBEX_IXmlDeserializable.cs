/*
 * Loads an object's state from XML given as a whole document, a single node, a string in a stated
 * encoding, or a file path.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace FenreTix.Classes.Xml {
	[ComVisible(true)]
	public interface MITEBEX_IXmlDeserializable : MITEBEX_IHasXmlNodeTagName {
		void FromXmlDom(XmlDocument dom);
        void FromXmlNode(XmlNode nodo);
        void FromXmlString(String xml, MITEBEX_EncodingXml e);
		void FromXmlFile(String nomeFile);
	}
}
