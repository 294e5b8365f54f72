using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.IO;
using System.Text;
using System.Runtime.Serialization;
using System.Xml.Schema;
using System.Security.Permissions;
using System.Xml.Serialization;
using Ionic.Zip;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Text;
#region using
using System.Runtime.InteropServices;
using log4net;
#endregion


namespace FenreTix.Classes.Xml {
    /// <summary>
    /// Questa classe astratta implementa l'interfaccia MITEBEX_IXmlSerializableDeserializable
    /// </summary>
    [Serializable()]
    [ComVisible(true)]
    public abstract class MITEBEX_XmlSerializableDeserializable : MITEBEX_IXmlSerializableDeserializable, MITEBEX_IXmlSerializable, MITEBEX_IXmlDeserializable, MITEBEX_IHasXmlNodeTagName, MITEBEX_IHasSerializationProcessor, ISerializable, IXmlSerializable {
        #region Membri statici
        /// <summary>
        /// Key under which GetObjectData stores the whole object as one XML string and the
        /// serialization constructor reads it back; both sides must use the same key.
        /// </summary>
        public const string XML_NODE_STRING_SERIALIZATION_KEY = "xmlNodeString";
        #endregion

        #region log4net
        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_XmlSerializableDeserializable));
        #endregion

        #region Metodi astratti Virtuals

        public abstract void FromXmlNode(System.Xml.XmlNode nodo);

        /// <summary>
        /// Defaults to the runtime type's full name, so a subclass serializes under its own tag
        /// unless it overrides this.
        /// </summary>
        public virtual string XmlNodeTagName {
            get {
                return this.GetType().FullName;
            }
        }


        #endregion

        #region MITEBEX_IXmlSerializationProcessor Implementation

        public MITEBEX_IXmlSerializerDeserializer SerializationProcessor {
            get {
                return MITEBEX_XmlSerializerDeserializer.Instance;
            }
        }

        #endregion

        #region Costruttori

        protected MITEBEX_XmlSerializableDeserializable() {

        }

        /// <summary>
        /// Standard ISerializable constructor: rebuilds the object by parsing the XML string
        /// written by GetObjectData, always read as UTF-8.
        /// </summary>
        protected MITEBEX_XmlSerializableDeserializable(SerializationInfo info, StreamingContext context)
        {
            string xml= info.GetString(XML_NODE_STRING_SERIALIZATION_KEY);
            this.FromXmlString(xml,MITEBEX_EncodingXml.UTF8);
        }

        #endregion

        #region Metodi Pubblici

        #region Metodi di serializzazione e deserializzazione

        #region Metodi da oggetto -> xml

        public XmlDocument ToXmlDom() {
            return MITEBEX_UtilsXml.WrapNodeIntoDom(this.ToXmlNode());
        }

        /// <summary>
        /// Builds the DOM, takes its markup, then passes it to GetEncodedXmlDom with the requested
        /// encoding.
        /// </summary>
        public String ToXmlString(MITEBEX_EncodingXml encoding) {
            string xml = MITEBEX_UtilsXml.WrapNodeIntoDom(this.ToXmlNode()).OuterXml;
            return MITEBEX_UtilsXml.GetEncodedXmlDom(xml, true, encoding);
        }

        /// <summary>
        /// Serializes into a fresh document and returns its root, so the node belongs to that
        /// document and must be imported before being added to another one.
        /// </summary>
        public virtual XmlNode ToXmlNode() {
            XmlDocument dom = new XmlDocument();
            this.SerializationProcessor.SerializeIntoXmlNode(dom, this, XmlNodeTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            return dom.DocumentElement;
        }

        /// <summary>
        /// Inserisce le informazioni che
        /// rappresentano l'istanza corrente
        /// come un figlio in coda al nodo in argomento.
        /// </summary>
        /// <param name="parentNode">Nodo a cui aggiungere i propri dati in coda.</param>
        public virtual void SerializeIntoXmlNode(XmlNode parentNode) {
            if (parentNode == null) {
                throw new MITEBEX_ArgumentNullException(582L, "parentNode", "Cannot serialize using a null parent node");
            }
        }

        /// <summary>
        /// Questo metodo scrive una reppresentazione XML di questo oggetto nel file in argomento.
        /// La serailizzazione prodotta dipende dal mode.
        /// </summary>
        /// <param name="nomeFile">Nome del file da creare.</param>
        /// <param name="dft">modalità di trattamento del file</param>
        /// <param name="arguments">Variabile che contiene argomenti aggiuntivi per DFT</param>
        public virtual void ToXmlFile(string nomeFile, MITEBEX_XmlDataFileType dft, params string[] arguments) {
            if (nomeFile == null) {
                throw new MITEBEX_ArgumentNullException(583L, "nomeFile", "Cannot create an xml file for a null file name !");
            }

            // Rejects names with no readable content, such as an empty string, after the null
            // check above.
            if (!MITEBEX_Utils.HasReadableContent(nomeFile)) {
                throw new MITEBEX_ArgumentException(584L, "Cannot create an xml file for an empty file name !", "nomeFile");
            }


            FileInfo fi = new FileInfo(nomeFile);
            // Creates a missing parent folder so Save does not fail; Refresh updates the cached
            // FileInfo after the folder is created.
            if (fi.Directory != null && !fi.Directory.Exists) {
                fi.Directory.Create();
                fi.Refresh();
            }

            switch (dft) {
                case MITEBEX_XmlDataFileType.PlainText:
                    XmlDocument domText = this.ToXmlDom();
                    domText.Save(fi.FullName);
                    break;
                // Writes a zip holding one entry named "file" in UTF-8; FromXmlFile looks up that
                // same entry name and decodes UTF-8, so both must change together.
                case MITEBEX_XmlDataFileType.Compressed:
                    XmlDocument domComp = this.ToXmlDom();
                    string xmlComp = domComp.OuterXml;
                    using (var zip = new ZipFile()) {
                        zip.AddEntry("file", xmlComp, new UTF8Encoding(false));
                        zip.Save(fi.FullName);
                    }
                    break;
                // Same layout as Compressed but AES-256 protected; arguments[0] is the password
                // and must be given, or indexing the empty array throws.
                case MITEBEX_XmlDataFileType.Encrypted:
                    XmlDocument domEnc = this.ToXmlDom();
                    string xmlEnc = domEnc.OuterXml;
                    using (var zip = new ZipFile()) {
                        zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                        zip.Password = arguments[0];
                        zip.AddEntry("file", xmlEnc, new UTF8Encoding(false));
                        zip.Save(fi.FullName);
                    }
                    break;
                default:
                    throw new MITEBEX_ArgumentException(6011L, "Unsupported file mode " + dft, "dft");
            }
        }

        /// <summary>
        /// Questo metodo scrive una reppresentazione XML di questo oggetto nel file in argomento.
        /// In questo caso il file sarà completamente in chiaro
        /// </summary>
        /// <param name="nomeFile">Nome del file da creare.</param>

        public virtual void ToXmlFile(string nomeFile) {
            this.ToXmlFile(nomeFile, MITEBEX_XmlDataFileType.PlainText);
        }


        #endregion

        #region Metodi da xml -> oggetto



        /// <summary>
        /// Carica le informazioni da un XmlDocument e le memorizza nell'istanza corrente.
        /// </summary>
        /// <param name="dom">Documento XML da caricare nell'istanza corrente.</param>
        public void FromXmlDom(XmlDocument dom)
        {
            if (dom == null) { throw new MITEBEX_ArgumentNullException(586L, "dom", "Cannot deserialize from a null DOM"); }
            this.FromXmlNode(dom.DocumentElement);

        }

        /// <summary>
        /// Carica le informazioni da  una stringa che contiene lo stream Xml.
        /// </summary>
        /// <param name="xml">String che rappresenta lo stream Xml da caricare</param>
        /// <param name="e">Codifica del file xml da caricare nell'istanza corrente.</param>
        public virtual void FromXmlString(string xml, MITEBEX_EncodingXml e)
        {
            this.FromXmlNode(MITEBEX_UtilsXml.GetDocumentElement(xml, e));
        }

        /// <summary>
        /// Carica le informazioni da un file e le memorizza nell'istanza corrente.
        /// </summary>
        /// <param name="nomeFile">Nome del file da caricare nell'istanza corrente.</param>
        public virtual void FromXmlFile(string nomeFile) {
            this.FromXmlFile(nomeFile, MITEBEX_XmlDataFileType.PlainText);
        }

        /// <summary>
        /// Carica le informazioni da un file e le memorizza nell'istanza corrente.
        /// </summary>
        /// <param name="nomeFile">Nome del file da caricare nell'istanza corrente.</param>
        public virtual void FromXmlFile(string nomeFile, MITEBEX_XmlDataFileType dft, params string[] arguments)
        {
            // The mode and password must match those used by ToXmlFile, since the zip modes expect
            // a single entry named "file".
            switch (dft) {
                case MITEBEX_XmlDataFileType.PlainText :
                    XmlNode nodo = MITEBEX_UtilsXml.GetDocumentElementFromFile(nomeFile);
                    this.FromXmlNode(nodo);
                    break;
                case MITEBEX_XmlDataFileType.Compressed :
                    using (var zip = ZipFile.Read(nomeFile)) {
                        // Indexing by the name returns null when the entry is absent, and the next
                        // Extract call then fails.
                        ZipEntry ze = zip["file"];
                        MemoryStream ms = new MemoryStream();
                        ze.Extract(ms);
                        byte[] bytes = ms.ToArray();
                        // The extracted bytes are always decoded as UTF-8, whatever encoding the
                        // XML declaration names.
                        string xml = System.Text.Encoding.UTF8.GetString(bytes);
                        XmlNode rootNode = MITEBEX_UtilsXml.GetDocumentElementFromXmlString(xml);
                        this.FromXmlNode(rootNode);
                    }
                    break;
                case MITEBEX_XmlDataFileType.Encrypted:
                    using (var zip = ZipFile.Read(nomeFile)) {
                        ZipEntry ze = zip["file"];
                        MemoryStream ms = new MemoryStream();
                        // arguments[0] is the password; a wrong one makes the extraction throw.
                        ze.ExtractWithPassword(ms, arguments[0]);
                        byte[] bytes = ms.ToArray();
                        string xml = System.Text.Encoding.UTF8.GetString(bytes);
                        XmlNode rootNode = MITEBEX_UtilsXml.GetDocumentElementFromXmlString(xml);
                        this.FromXmlNode(rootNode);
                    }
                    break;
                default:
                    throw new MITEBEX_ArgumentException(6010L, "Unsupported file mode " + dft, "dft");
            }
            
        }

        #endregion

        #endregion

        #endregion

        #region Metodi astratti da override

        /// <summary>
        /// Stores only the XML markup, so anything ToXmlNode leaves out is lost after a round trip
        /// through a formatter.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            XmlNode node = this.ToXmlNode();
            string xmlNodeString = node.OuterXml;
            info.AddValue(XML_NODE_STRING_SERIALIZATION_KEY, xmlNodeString);
            
        }

        #endregion

        #region Membri di IXmlSerializable

        public  XmlSchema GetSchema()
        {
            return null;
        }

        public  void ReadXml(XmlReader reader)
        {
            // ReadInnerXml takes the content of the wrapper element and moves the reader past it,
            // which is the standard IXmlSerializable contract.
            string xmlNodeString = reader.ReadInnerXml();
            this.FromXmlString(xmlNodeString, MITEBEX_EncodingXml.UTF8);
        }

        public  void WriteXml(XmlWriter writer)
        {
            XmlNode node = this.ToXmlNode();
            // Writes the node itself, root element included, inside the wrapper element the caller
            // has already opened.
            writer.WriteNode(node.CreateNavigator(), false);
        }

        #endregion
    }
}
