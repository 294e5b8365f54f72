/*
 * Reads values back from XML: each typed method takes a parent node, a child tag name and a
 * default of the result type. The generic forms that take an existing object are marked obsolete
 * in favor of the typed ones.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Xml;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Xml {
    [ComVisible(true)]
	public interface MITEBEX_IXmlDeserializer {

        /// <summary>
        /// Obsolete members still compile but raise a warning at every call site; the typed methods
        /// below are the stated replacement.
        /// </summary>
        [Obsolete("This method is obsolete. Use a strong-typed alternative instead")]
        T FromParentXmlNode<T>(XmlNode nodoPadre, T ogg, string nomeTag);
        [Obsolete("This method is obsolete. Use a strong-typed alternative instead")]
        T FromParentXmlNode<T>(XmlNode nodoPadre, T ogg, string nomeTag, T defval);
        [Obsolete("This method is obsolete. Use a strong-typed alternative instead")]
        T FromXmlNode<T>(XmlNode nodo, T ogg);

        /// <summary>
        /// The typed readers pair by name with the writers in MITEBEX_IXmlSerializer; Int64 and
        /// Decimal have writers there but no typed reader here.
        /// </summary>
        byte[] FromParentXmlNode_BytesArray(XmlNode parentNode, String tagName, byte[] defVal);
        List<string> FromParentXmlNode_StringList(XmlNode parentNode, String tagName, List<string> defVal);
        String FromParentXmlNode_String(XmlNode parentNode, String tagName, String defVal);
        int FromParentXmlNode_Int32(XmlNode parentNode, String tagName, int defVal);
        double FromParentXmlNode_Double(XmlNode parentNode, String tagName, double defVal);
        Char FromParentXmlNode_Char(XmlNode parentNode, String tagName, char defVal);
        float FromParentXmlNode_Float(XmlNode parentNode, String tagName, float defVal);
        bool FromParentXmlNode_Bool(XmlNode parentNode, String tagName, Boolean defVal);
        DateTime FromParentXmlNode_DateTime(XmlNode parentNode, String tagName, DateTime defVal);
        Version FromParentXmlNode_Version(XmlNode parentNode, String tagName, Version defVal);
        XmlDocument FromParentXmlNode_EmbeddedXmlDocumentRoot(XmlNode parentNode, String tagName, XmlDocument defVal);
        T FromParentXmlNode_Legacy<T>(XmlNode parentNode, String tagName, T defVal);
        /// <summary>
        /// The constraint guarantees T offers FromXmlNode and the other MITEBEX_IXmlDeserializable
        /// members, so the reader can call them on T.
        /// </summary>
        T FromParentXmlNode_IXmlDeserializable<T>(XmlNode parentNode, String tagName, T defVal) where T : MITEBEX_IXmlDeserializable;       
	}
}
