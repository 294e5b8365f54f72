/*
 * Holds a file's name, short name, extension, short description and raw bytes, and maps them to
 * and from XML elements. GetNewFileDescriptor fills one from a path on disk. SerializeIntoXmlNode
 * writes every field plus a computed "length" element. SerializeIntoXmlNodeNoValue and
 * ToXmlDomNoValue write the same metadata without the bytes. FromXmlNode reads back the five
 * stored fields but not "length", since ValueLength is always derived from Value.
 */
using System;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Xml;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Web;

namespace FenreTix.Classes.IO
{
    /// <summary>
    /// Descrittore di file
    /// </summary>
  [Serializable()]
  [ComVisible(true)]
    public class MITEBEX_FileDescriptor : MITEBEX_XmlSerializableDeserializable, MITEBEX_IHasName, MITEBEX_IHasShortName, MITEBEX_IHasShortDescription, MITEBEX_IHasValueGetSet<byte[]>
    {
        /// <summary>
        /// These element names are used both for writing and for reading, so existing XML depends
        /// on them exactly as spelled, including "shorDescription".
        /// </summary>
        private const string _nameTagName = "name";
        private const string _shortNameTagName = "shortName";
        private const string _extensionTagName = "extension";
        private const string _shorDescriptionTagName = "shorDescription";
        private const string _valueTagName = "value";

        public MITEBEX_FileDescriptor()
        {
        }

        protected MITEBEX_FileDescriptor(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public string Name { get; set; }

        public string ShortName { get; set; }

        public string Extension { get; set; }

        public string ShortDescription { get; set; }

        public byte[] Value { get; set; }

        /// <summary>
        /// Returns 0 when Value is null; otherwise it uses LongLength, so the size stays correct
        /// for arrays longer than the int range.
        /// </summary>
        public long ValueLength
        {
            get
            {
                if (Value != null)
                {
                    return Value.LongLength;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// False both for a null Value and for an empty array, so a descriptor read from XML
        /// without bytes reports no value.
        /// </summary>
        public bool HasValue
        {
            get
            {
                if (Value != null)
                {
                    return ValueLength > 0;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a new file descriptor for the given file path, if and only if the file exixst
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static MITEBEX_FileDescriptor GetNewFileDescriptor(string filePath)
        {
            // The descriptor is built only when File.Exists is true. A missing file, a directory
            // path, or a null or invalid path all give null instead.
            if (File.Exists(filePath))
            {
                MITEBEX_FileDescriptor ret = new MITEBEX_FileDescriptor();
                FileInfo fInfo = new FileInfo(filePath);
                // FileInfo.Extension keeps the leading dot: for "report.pdf", Extension is ".pdf"
                // and both Name and ShortName are "report.pdf".
                ret.Extension = fInfo.Extension;
                ret.Name = fInfo.Name;
                ret.ShortName = fInfo.Name;
                ret.ShortDescription = string.Empty;
                ret.Value = MITEBEX_UtilsWeb.GetContentBytes(fInfo.FullName);
                return ret;
            }

            return null;
        }

        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);

            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, Name, _nameTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, ShortName, _shortNameTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, Extension, _extensionTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, ShortDescription, _shorDescriptionTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            // The bytes go under "value", followed by "length" taken from ValueLength, which is 0
            // when there are no bytes.
            SerializationProcessor.SerializeIntoXmlNode_BytesArray(parentNode, Value, _valueTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_Int64(parentNode, ValueLength, "length", MITEBEX_TypeSerializationMode.DontSerialize);
        }

        /// <summary>
        /// Writes the same elements in the same order as SerializeIntoXmlNode but omits "value".
        /// "length" still reports the byte count, so a reader learns the size without receiving the
        /// content.
        /// </summary>
        public void SerializeIntoXmlNodeNoValue(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);

            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, Name, _nameTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, ShortName, _shortNameTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, Extension, _extensionTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, ShortDescription, _shorDescriptionTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_Int64(parentNode, ValueLength, "length", MITEBEX_TypeSerializationMode.DontSerialize);
        }

        public override void FromXmlNode(XmlNode nodo)
        {
          // A null node is rejected before any property is assigned, so the descriptor keeps its
          // previous state.
          if (nodo == null)
          {
            throw new MITEBEX_ArgumentNullException(22222476, "nodo", "Unable to deserialize because the given xml node is null");
          }

            Name = SerializationProcessor.FromParentXmlNode_String(nodo, _nameTagName, null);
            ShortName = SerializationProcessor.FromParentXmlNode_String(nodo, _shortNameTagName, null);
            Extension = SerializationProcessor.FromParentXmlNode_String(nodo, _extensionTagName, null);
            ShortDescription = SerializationProcessor.FromParentXmlNode_String(nodo, _shorDescriptionTagName, null);
            // The default passed here is null. "length" is not read back, because ValueLength is
            // computed from whatever Value becomes.
            Value = SerializationProcessor.FromParentXmlNode_BytesArray(nodo, _valueTagName, null);
        }

        public XmlDocument ToXmlDomNoValue()
        {
            XmlDocument ret = new XmlDocument();
            // SerializeIntoXmlNodeNoValue writes into an existing parent node, so the root element
            // named XmlNodeTagName must be appended to the document first.
            ret.AppendChild(ret.CreateElement(XmlNodeTagName));
            SerializeIntoXmlNodeNoValue(ret.DocumentElement);
            return ret;
        }

        public override string ToString()
        {
            string ret = MITEBEX_Utils.GetFirstNotEmptyAndNotNullString(Name, ShortName, ShortDescription);
            // ShortDescription is appended in parentheses only when it was not itself the chosen
            // display string and it has readable content, so it is never shown twice.
            if (ret != ShortDescription && MITEBEX_Utils.HasReadableContent(ShortDescription))
                ret += " (" + ShortDescription + ")";

            return ret;
        }
    }
}
