/*
 * Writes values into XML under a parent node: each typed method takes the parent, the value, a tag
 * name and a MITEBEX_TypeSerializationMode, and returns an XmlNode. The object-based form with a
 * mode is obsolete, and three-argument forms exist only for object, String and Double.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Xml {
    [ComVisible(true)]
    public interface MITEBEX_IXmlSerializer {
        /// <summary>
        /// The typed writers cover string lists, byte arrays, strings, integers, booleans,
        /// floating-point and decimal numbers, versions, dates, chars, embedded XML documents and
        /// nested MITEBEX_IXmlSerializable objects.
        /// </summary>
        XmlNode SerializeIntoXmlNode_StringList(XmlNode parentNode, List<string> ogg, String tagName, MITEBEX_TypeSerializationMode typeSerializationMode);
        XmlNode SerializeIntoXmlNode_BytesArray(XmlNode parentNode, byte[] ogg, String tagName, MITEBEX_TypeSerializationMode typeSerializationMode);
        /// <summary>
        /// The tagName names the written element, and the mode argument sets how the value's type
        /// is recorded, DontSerialize being one of its values.
        /// </summary>
        XmlNode SerializeIntoXmlNode_String(XmlNode parentNode, String ogg, String tagName, MITEBEX_TypeSerializationMode typeSerializationMode);
        XmlNode SerializeIntoXmlNode_Int32(XmlNode parentNode, int ogg, String tagName, MITEBEX_TypeSerializationMode typeSerializationMode);
        XmlNode SerializeIntoXmlNode_Bool(XmlNode parentNode, bool ogg, String tagName, MITEBEX_TypeSerializationMode typeSerializationMode);
        XmlNode SerializeIntoXmlNode_Int64(XmlNode parentNode, long ogg, String tagName, MITEBEX_TypeSerializationMode typeSerializationMode);
        XmlNode SerializeIntoXmlNode_IXmlSerializable(XmlNode parentNode, MITEBEX_IXmlSerializable ogg, String tagName, MITEBEX_TypeSerializationMode typeSerializationMode);
        XmlNode SerializeIntoXmlNode_Double(XmlNode parentNode, double ogg, String tagName, MITEBEX_TypeSerializationMode typeSerializationMode);
        XmlNode SerializeIntoXmlNode_Float(XmlNode parentNode, float ogg, String tagName, MITEBEX_TypeSerializationMode typeSerializationMode);
        XmlNode SerializeIntoXmlNode_Decimal(XmlNode parentNode, decimal ogg, String tagName, MITEBEX_TypeSerializationMode typeSerializationMode);
        XmlNode SerializeIntoXmlNode_Version(XmlNode parentNode, Version ogg, String tagName, MITEBEX_TypeSerializationMode typeSerializationMode);
        XmlNode SerializeIntoXmlNode_DateTime(XmlNode parentNode, DateTime ogg, String tagName, MITEBEX_TypeSerializationMode typeSerializationMode);
        XmlNode SerializeIntoXmlNode_Char(XmlNode parentNode, char ogg, String tagName, MITEBEX_TypeSerializationMode typeSerializationMode);
        XmlNode SerializeIntoXmlNode_EmbeddedXmlDocumentRoot(XmlNode parentNode, XmlDocument ogg, String tagName, MITEBEX_TypeSerializationMode typeSerializationMode);
        /// <summary>
        /// Legacy&lt;T&gt; accepts any type and has a reader of the same name in
        /// MITEBEX_IXmlDeserializer.
        /// </summary>
        XmlNode SerializeIntoXmlNode_Legacy<T>(XmlNode parentNode, T ogg, String tagName, MITEBEX_TypeSerializationMode typeSerializationMode);

        /// <summary>
        /// Calls to this overload compile with a warning; the typed writers above replace it.
        /// </summary>
        [Obsolete("This method is obsolete. Use a strong-typed alternative instead")]
        XmlNode SerializeIntoXmlNode(XmlNode parentNode, object ogg, String tagName, MITEBEX_TypeSerializationMode typeSerializationMode);

        /// <summary>
        /// Three-argument forms: the type is not recorded (DontSerialize).
        /// </summary>
        XmlNode SerializeIntoXmlNode(XmlNode parentNode, object ogg, String tagName);
        XmlNode SerializeIntoXmlNode_String(XmlNode parentNode, String ogg, String tagName);
        XmlNode SerializeIntoXmlNode_Double(XmlNode parentNode, double ogg, String tagName);
	}
}
