/*
 * XML plumbing for the serializer: it parses markup from strings and files into XmlDocument,
 * copies a node into a document of its own, re-emits markup with a chosen declaration or as
 * base64, reads attributes with a fallback, and saves a node to disk. GetEncodedXmlDom and
 * GetDocumentElement are the two directions of the same encoding choice, where BASE64 means base64
 * over the UTF-8 bytes of the markup.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Runtime.InteropServices;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Xml
{
    [ComVisible(true)]
    public static class MITEBEX_UtilsXml
    {
        /// <summary>
        /// Copies the node into a new document, of which it becomes the root.
        /// </summary>
        public static XmlDocument WrapNodeIntoDom(XmlNode node)
        {
            if (node == null) { throw new MITEBEX_ArgumentNullException(5901L, "node", "Cannot wrap a null node into a DOM"); }
            XmlDocument dom = new XmlDocument();
            // A whole document is first reduced to its root element, because a document node
            // cannot be imported. ImportNode with deep set to true copies the full subtree, and
            // the copy becomes the root of the new document.
            XmlNode root = node is XmlDocument ? ((XmlDocument)node).DocumentElement : node;
            dom.AppendChild(dom.ImportNode(root, true));
            return dom;
        }

        /// <summary>
        /// Gives the markup in the requested encoding: a string with the matching declaration, or
        /// for BASE64 the base64 of its UTF-8 bytes.
        /// </summary>
        public static string GetEncodedXmlDom(string xml, bool writeXmlDeclaration, MITEBEX_EncodingXml encoding)
        {
            XmlDocument dom = GetDOMFromString(xml);
            XmlDeclaration declaration = dom.FirstChild as XmlDeclaration;
            // Any existing declaration is removed first, so the output never carries two
            // declarations or one naming a different encoding.
            if (declaration != null) { dom.RemoveChild(declaration); }
            if (writeXmlDeclaration)
            {
                // Only the declaration names the encoding; the returned string itself is not
                // transcoded. For BASE64 the fallback case names utf-8, which matches the bytes
                // that are then base64-encoded.
                dom.InsertBefore(dom.CreateXmlDeclaration("1.0", GetEncoding(encoding).WebName, null), dom.DocumentElement);
            }
            string result = dom.OuterXml;
            return encoding == MITEBEX_EncodingXml.BASE64 ? Convert.ToBase64String(Encoding.UTF8.GetBytes(result)) : result;
        }

        public static XmlNode GetDocumentElement(string xml, MITEBEX_EncodingXml encoding)
        {
            if (encoding == MITEBEX_EncodingXml.BASE64)
            {
                // This reverses the BASE64 branch of GetEncodedXmlDom. Any other encoding is taken
                // as plain markup.
                xml = Encoding.UTF8.GetString(Convert.FromBase64String(xml));
            }
            return GetDocumentElementFromXmlString(xml);
        }

        public static XmlNode GetDocumentElementFromXmlString(string xml)
        {
            return GetDOMFromString(xml).DocumentElement;
        }

        public static XmlNode GetDocumentElementFromFile(string fileName)
        {
            return GetDomFromFile(fileName).DocumentElement;
        }

        public static XmlDocument GetDOMFromString(string xml)
        {
            XmlDocument dom = new XmlDocument();
            dom.LoadXml(xml);
            return dom;
        }

        public static XmlDocument GetDomFromFile(string fileName)
        {
            XmlDocument dom = new XmlDocument();
            dom.Load(fileName);
            return dom;
        }

        public static string SafeAttributeGet(XmlNode node, string attributeName, string defaultValue)
        {
            // A null node, a node kind without attributes, or an absent attribute all give
            // defaultValue. An attribute that is present but empty gives "".
            if (node == null || node.Attributes == null) { return defaultValue; }
            XmlAttribute attribute = node.Attributes[attributeName];
            return attribute == null ? defaultValue : attribute.Value;
        }

        public static void ToXmlFile(XmlNode node, string fileName)
        {
            // The folder is created first because XmlDocument.Save does not create missing
            // directories.
            MITEBEX_Utils.EnsureFolderForFile(fileName);
            WrapNodeIntoDom(node).Save(fileName);
        }

        private static Encoding GetEncoding(MITEBEX_EncodingXml encoding)
        {
            switch (encoding)
            {
                case MITEBEX_EncodingXml.UTF16: return Encoding.Unicode;
                case MITEBEX_EncodingXml.ISO88591: return Encoding.GetEncoding("ISO-8859-1");
                // Any other value, BASE64 included, maps to UTF-8.
                default: return Encoding.UTF8;
            }
        }
    }
}
