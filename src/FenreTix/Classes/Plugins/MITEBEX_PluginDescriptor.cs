/*
 * Describes one plugin as an assembly qualified type name plus a code string, and writes both as
 * child elements of a plugin node through SerializationProcessor and reads them back. Equality and
 * hashing use those same two strings.
 */
using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Plugins
{
    /// <summary>
    /// Names a plugin to load: its class (assembly qualified name) and its product order code.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_PluginDescriptor : MITEBEX_XmlSerializableDeserializable
    {
        #region Constants
        private const string _assemblyQualifiedNameTagName = "assemblyQualifiedName";
        private const string _codeStringTagName = "codeString";
        #endregion

        public MITEBEX_PluginDescriptor()
        {
            // Both start as empty strings, which is also what FromXmlNode yields for a missing
            // element.
            AssemblyQualifiedName = string.Empty;
            CodeString = string.Empty;
        }

        public string AssemblyQualifiedName { get; set; }

        public string CodeString { get; set; }

        public override string XmlNodeTagName
        {
            get { return "plugin"; }
        }

        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, AssemblyQualifiedName, _assemblyQualifiedNameTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, CodeString, _codeStringTagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }

        public override void FromXmlNode(XmlNode nodo)
        {
            if (nodo == null)
            {
                throw new MITEBEX_ArgumentNullException(751L, "nodo", "Unable to deserialize a plugin descriptor from a null xml node");
            }
            // A missing child element reads back as an empty string, so a partly filled node still
            // loads.
            AssemblyQualifiedName = SerializationProcessor.FromParentXmlNode_String(nodo, _assemblyQualifiedNameTagName, string.Empty);
            CodeString = SerializationProcessor.FromParentXmlNode_String(nodo, _codeStringTagName, string.Empty);
        }

        public override bool Equals(object obj)
        {
            MITEBEX_PluginDescriptor other = obj as MITEBEX_PluginDescriptor;
            // Equality compares both strings ordinally and with case, so type names that differ
            // only in case make different descriptors.
            return other != null && other.AssemblyQualifiedName == AssemblyQualifiedName && other.CodeString == CodeString;
        }

        public override int GetHashCode()
        {
            // Joins the same two fields that Equals compares, so equal descriptors hash alike; a
            // null field concatenates as empty.
            return (AssemblyQualifiedName + "|" + CodeString).GetHashCode();
        }
    }
}
