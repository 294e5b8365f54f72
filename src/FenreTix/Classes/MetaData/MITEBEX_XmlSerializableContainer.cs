using System;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FenreTix.Classes.MetaData
{
    /// <summary>
    /// Represents a serializable container
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    public sealed class MITEBEX_XmlSerializableContainer : MITEBEX_Container<Object>, MITEBEX_IXmlSerializableContainer
    {
        #region Constants

        /// <summary>
        /// These tag names are written by SerializeIntoXmlNode and looked up by FromXmlNode. Both
        /// sides, and any XML already stored, must use the same names.
        /// </summary>
        private const string instatiationDateTimeTagName = "insDT";
        private const string lastSettingDateTimeTagName = "lsDT";
        private const string assignmentsCounterTagName = "asgCount";
        private const string requestesNumberTagName = "reqCount";
        private const string instXmlTagName = "instXml";

        #endregion

        /// <summary>
        /// Set only by FromXmlNode.
        /// </summary>
        private bool _isDeserialized;
        /// <summary>
        /// Holds the contained object's XML after deserialization. It starts empty, so GetObjectXml
        /// returns an empty string when nothing has been loaded and no object is set.
        /// </summary>
        private string _serializationXml = string.Empty;

        /// <summary>
        /// Initializes a new instance of <see cref="MITEBEX_XmlSerializableContainer"/> class
        /// </summary>
        public MITEBEX_XmlSerializableContainer()
        { }


        /// <summary>
        /// Deserializes an object of <see cref="MITEBEX_XmlSerializableContainer"/> from serialization data.
        /// </summary>
        /// <param name="info">A <see cref="System.Runtime.Serialization.SerializationInfo"/> object</param>
        /// <param name="context">A <see cref="System.Runtime.Serialization.StreamingContext"/> object</param>
        public MITEBEX_XmlSerializableContainer(SerializationInfo info, StreamingContext context)
        {
            // Pairs with GetObjectData, which stores the whole node under the "xmlNodeString" key.
            string nodeString = info.GetString("xmlNodeString");
            FromXmlString(nodeString, MITEBEX_EncodingXml.UTF8);
        }
        #region MITEBEX_IXmlSerializableContainer Members

        #region MITEBEX_IXmlSerializableContainer Members

        /// <summary>
        /// Gets a string representation of the completely serialized object
        /// </summary>
        public string SerializationXml
        {
            get { return GetObjectXml(); }
        }

        /// <summary>
        /// Gets the xml serialization of the contained object
        /// </summary>
        /// <returns>An Xml string representing the contained object instance</returns>
        public string GetObjectXml()
        {
            // Deserialization restores only XML text, not a live object, so this falls back to the
            // stored string. A contained object must implement MITEBEX_IXmlSerializable, or the
            // cast throws.
            if (_objectInstance == null)
            {
                return _serializationXml;
            }
            else
            {
                return ((MITEBEX_IXmlSerializable)_objectInstance).ToXmlNode().OuterXml;
            }
        }

        #endregion

        /// <summary>
        /// Gets a string representation of an instance of this class
        /// </summary>
        /// <param name="encoding">The encoding of the xml code</param>
        /// <returns>A string containing a serialized version of the object in xml</returns>
        public string ToXmlString(
            MITEBEX_EncodingXml encoding)
        {
            string xml = MITEBEX_UtilsXml.WrapNodeIntoDom(this.ToXmlNode()).OuterXml;
            return MITEBEX_UtilsXml.GetEncodedXmlDom(xml, true, encoding);
        }

        #endregion

        #region Specialistic members

        /// <summary>
        /// Gets the object to use for serialization and deserialization
        /// </summary>
        public MITEBEX_IXmlSerializerDeserializer SerializationProcessor
        {
            get { return MITEBEX_XmlSerializerDeserializer.Instance; }
        }

        #region MITEBEX_IXmlSerializable Members

        /// <summary>
        /// Returns a reference to the Xml representation of the current instance
        /// </summary>
        /// <returns>An instance of <see cref="XmlDocument"/> representing the string Xml of the current instance</returns>
        public XmlDocument ToXmlDom() { return MITEBEX_UtilsXml.WrapNodeIntoDom(this.ToXmlNode()); }

        /// <summary>
        /// Returns a reversible string representation of the current instance
        /// </summary>
        /// <returns>A string representing the Xml serialization of the current instance</returns>
        public XmlNode ToXmlNode() 
        {
            XmlDocument doc = new XmlDocument();
            // The element is named after the full type name, so renaming or moving the class
            // changes the root tag.
            XmlNode node = doc.CreateNode(XmlNodeType.Element, this.XmlNodeTagName, string.Empty);
            SerializeIntoXmlNode(node);
            return node;
        }
        /// <summary>
        /// Gets the unique tag name to use when serializing
        /// </summary>
        public string XmlNodeTagName { get { return GetType().FullName; ; } }

        /// <summary>
        /// Returns a reversible string representation of the <see cref="MITEBEX_XmlSerializableContainer"/> instance
        /// </summary>
        /// <returns>A string representing the Xml serialization of the current <see cref="MITEBEX_IXmlSerializable"/></returns>
        public void SerializeIntoXmlNode(XmlNode parentNode)
        {
            // Four metadata values are written first, then the instance. FromXmlNode finds each
            // value by tag name, not by position.
            SerializationProcessor.SerializeIntoXmlNode(parentNode, this.AllocationDateTime, instatiationDateTimeTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, this.LastAssignmentDateTime, lastSettingDateTimeTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, this.AssignmentsCounter, assignmentsCounterTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, this.RequestsCounter, requestesNumberTagName, MITEBEX_TypeSerializationMode.DontSerialize);

            // An instXml element is always written. When no object is held, a new Object is
            // written in its place. The object goes in as its XML text, which FromXmlNode reads
            // back as text.
            if (this.GetObject() != null)
            {
                SerializationProcessor.SerializeIntoXmlNode(parentNode, this.GetObjectXml(), instXmlTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            }
            else
            {
                SerializationProcessor.SerializeIntoXmlNode(parentNode, new Object(), instXmlTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            }

        }
        /// <summary>
        /// Ottiene un valore indicante se l'oggetto è stato deserializzato
        /// </summary>
        public bool IsDeserialized { get { return _isDeserialized; } }

        /// <summary>
        /// Serializza in formato Xml l'oggetto
        /// </summary>
        /// <param name="nomeFile">Il nome del file da creare</param>
        public void ToXmlFile(string nomeFile)
        {
            MITEBEX_UtilsXml.ToXmlFile(this.ToXmlNode(), nomeFile);
        }

        /// <summary>
        /// Ricarica i valori dell'oggetto a partire da un oggetto <see cref="System.Xml.XmlDocument"/> in cui è salvata la serializzazione in Xml
        /// </summary>
        /// <param name="dom">Il nodo xml salvato precedentemente</param>
        public void FromXmlDom(XmlDocument dom)
        {
            if (dom == null) throw new MITEBEX_ArgumentNullException(578, "dom", "Cannot deserialize from a null DOM");
            // DocumentElement is null for an empty document, which FromXmlNode then rejects with
            // error 579.
            this.FromXmlNode(dom.DocumentElement);
        }

        /// <summary>
        /// Ricarica i valori dell'oggetto a partire da un oggetto <see cref="System.Xml.XmlNode"/> in cui è salvata la serializzazione in Xml
        /// </summary>
        /// <param name="nodo">Il nodo xml salvato precedentemente</param>
        public void FromXmlNode(XmlNode nodo)
        {
            if (nodo == null)
                throw new MITEBEX_ArgumentNullException(579, "nodo", "Unable to deserialize because the given xml node is null");

            this.AllocationDateTime = SerializationProcessor.FromParentXmlNode<DateTime>(nodo, this.AllocationDateTime, instatiationDateTimeTagName);
            this.LastAssignmentDateTime = SerializationProcessor.FromParentXmlNode<DateTime>(nodo, this.LastAssignmentDateTime, lastSettingDateTimeTagName);
            this.AssignmentsCounter = SerializationProcessor.FromParentXmlNode<int>(nodo, this.AssignmentsCounter, assignmentsCounterTagName);
            this.RequestsCounter = SerializationProcessor.FromParentXmlNode<int>(nodo, this.RequestsCounter, requestesNumberTagName);
            // The instance comes back as raw XML text, not as an object. GetObjectXml returns this
            // text while no object is set.
            this._serializationXml = SerializationProcessor.FromParentXmlNode<string>(nodo, this._serializationXml, instXmlTagName, string.Empty);

            // Set only after all five values are read. A failure partway leaves the earlier fields
            // updated but the flag unchanged.
            _isDeserialized = true;
        }

        /// <summary>
        /// Carica il contenuto dell'oggetto con il contenuto in formato xml di un file .xml
        /// </summary>
        /// <param name="xml">Una stringa rappresentante l'xml</param>
        /// <param name="e">Encoding dell'XML (File Names: UTF-8, Unicode, ASCII or ANSI)</param>
        public void FromXmlString(string xml, MITEBEX_EncodingXml e)
        {
            FromXmlNode(MITEBEX_UtilsXml.GetDocumentElement(xml, e));
        }

        /// <summary>
        /// Ricarica i valori del container, sulla base del file passato in argomento
        /// </summary>
        /// <param name="nomeFile">Il file da cui caricare</param>
        public void FromXmlFile(string nomeFile)
        {
            FromXmlNode(MITEBEX_UtilsXml.GetDocumentElementFromFile(nomeFile));
        }

        #endregion

        #endregion

        #region - ISerializable implementation -

        /// <summary>
        /// Returns the Xml serialization of the current <see cref="MITEBEX_XmlSerializableContainer"/> instance
        /// </summary>
        /// <param name="info">The serialization info, where you can save the Xml string</param>
        /// <param name="context">The streamin context under which this method is called</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            XmlNode node = ToXmlNode();
            string nodeString = node.OuterXml;
            // The key must match the one the deserialization constructor reads.
            info.AddValue("xmlNodeString", nodeString);
        }
        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Unused: returns null
        /// </summary>
        /// <returns>null</returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Deserializes an object of <see cref="MITEBEX_XmlSerializableContainer"/> from serialization data.
        /// </summary>
        /// <param name="reader">An instance of <see cref="XmlReader"/> containing the xml serialization string of the current implementation</param>
        public void ReadXml(XmlReader reader)
        {
            // WriteXml writes the full node inside the element the XmlSerializer opens, so the
            // inner XML here is that node. It is parsed as a UTF-8 document.
            string nodeString = reader.ReadInnerXml();
            FromXmlString(nodeString, MITEBEX_EncodingXml.UTF8);
        }

        /// <summary>
        /// Serializes the current instance and returns an Xml serialization string
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/> containing the reference to the serialization Xml string</param>
        public void WriteXml(XmlWriter writer)
        {
            XmlNode node = ToXmlNode();
            // Copies the node as built, without adding schema default attributes.
            writer.WriteNode(node.CreateNavigator(), false);
        }

        #endregion
    }
}
