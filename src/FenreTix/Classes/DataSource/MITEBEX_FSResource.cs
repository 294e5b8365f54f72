/*
 * Pairs a string code value with a file path and carries both through XML serialization.
 * SerializeIntoXmlNode lets the base class write its own content first and then adds the path as a
 * "filePath" element; FromXmlNode reads in the same order. The serialization constructor rebuilds
 * the object from an XML string stored in the SerializationInfo.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using FenreTix.Classes.Xml;
using System.IO;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.DataSource
{
    [Serializable()]
    [ComVisible(true)]
    public class MITEBEX_FSResource : MITEBEX_StringCode
    {
        private const string _filePathTagName = "filePath";

        private FileInfo _filePath;
        public FileInfo FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                _filePath = value;
            }
        }

        public MITEBEX_FSResource()
            : base()
        {
        }

        public MITEBEX_FSResource(FileInfo filePath, string value) : base()
        {
            _filePath = filePath;
            Value = value;
        }

        protected MITEBEX_FSResource(SerializationInfo info, StreamingContext context) : base()
        {
            // This constructor calls base() rather than base(info, context) and restores the whole
            // state from the XML string stored under the inherited key, parsed with the UTF-8
            // encoding option.
            string xml = info.GetString(XML_NODE_STRING_SERIALIZATION_KEY);
            FromXmlString(xml, MITEBEX_EncodingXml.UTF8);
        }

        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);
            // A null path is written as an empty string, so a resource without a file still
            // produces the "filePath" element.
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, _filePath == null ? string.Empty : _filePath.FullName, _filePathTagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }

        public override void FromXmlNode(XmlNode nodo)
        {
            base.FromXmlNode(nodo);
            _filePath = SerializationProcessor.FromParentXmlNode<FileInfo>(nodo, _filePath, _filePathTagName);
        }
    }
}
