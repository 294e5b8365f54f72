/*
 * Writes an object's state out as an XmlDocument, as an XmlNode, into a given parent node, to a
 * file, or as a string in a chosen MITEBEX_EncodingXml.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace FenreTix.Classes.Xml {
	[ComVisible(true)]
	public interface MITEBEX_IXmlSerializable : MITEBEX_IHasXmlNodeTagName {
		XmlDocument ToXmlDom();
        XmlNode ToXmlNode();
        void SerializeIntoXmlNode(XmlNode parentNode);
        void ToXmlFile(String nomeFile);		
        string ToXmlString(MITEBEX_EncodingXml encoding);
	}
}
