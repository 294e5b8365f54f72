using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Xml.Xsl;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Security;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Xml
{
    /// <summary>
    /// Wraps a System.Xml.Xsl.XslCompiledTransform class to give an easy way to get back and handle the XslDomContents
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_CompositeXslCompiledTransform : MITEBEX_Initialize<string>, MITEBEX_Initialize<FileInfo>, MITEBEX_Initialize<XmlNode>, MITEBEX_IResettable
    {
        #region "STRUCT"
        private XslCompiledTransform _compiledTransform;
        private string               _xslDomContent = string.Empty;
        private string               _filePath      = string.Empty;
        #endregion
        
        #region "PROPERTIES"
        /// <summary>
        /// Get back a xml string representing the Xsl Document from which this object is generated
        /// </summary>
        public string XslDomContent
        {
            get { return _xslDomContent; }
        }
        /// <summary>
        /// Gets the file path from which the XslDom has been generated
        /// </summary>
        /// <remarks>The value is empty if the object has been initialized with an XmlNode reference instead of a file path</remarks>
        public string FilePath
        {
            get { return _filePath; }
        }
        /// <summary>
        /// Gets the original XslCompiledTransform from which this object is composited
        /// </summary>
        public XslCompiledTransform CompiledTransform
        {
            get { return _compiledTransform; }
        }
        #endregion

        #region "METHODS"
        #region "CTORS"
        /// <summary>
        /// An empty costructor to create a new instance of the MITEBEX_CompositeXslCompiledTransform class object
        /// </summary>
        public MITEBEX_CompositeXslCompiledTransform()
        {
            Reset();
        }
        /// <summary>
        /// Create a new instance of the MITEBEX_CompositeXslCompiledTransform class object with the given fileUri
        /// </summary>
        /// <param name="fileUri">The valid file uri from which load the Extensible Stylesheet</param>
        /// <param name="identity">The identity profile</param>
        public MITEBEX_CompositeXslCompiledTransform(string fileUri, MITEBEX_IIdentityProfile identity)
        {
            Initialize(fileUri, identity);
        }
        /// <summary>
        /// Create a new instance of the MITEBEX_CompositeXslCompiledTransform class object with the given file
        /// </summary>
        /// <param name="file">The valid file from which load the Extensible Stylesheet</param>
        /// <param name="identity">The identity profile</param>
        public MITEBEX_CompositeXslCompiledTransform(FileInfo file, MITEBEX_IIdentityProfile identity)
        {
            Initialize(file, identity);
        }
        #endregion
        public void Initialize(FileInfo file, MITEBEX_IIdentityProfile identity)
        {
            if (file == null)
            {
                throw new MITEBEX_ArgumentNullException(554, "file", "Cannot generate a XslCompiledTransform with a null FileInfo");
            }

            Initialize(file.FullName, identity);
        }
        /// <summary>
        /// Reset runs first, so a failed load leaves the object empty rather than keeping an
        /// earlier stylesheet.
        /// </summary>
        public void Initialize(string filePath, MITEBEX_IIdentityProfile identity)
        {
            Reset();
            if (!MITEBEX_Utils.HasReadableContent(filePath))
            {
                throw new MITEBEX_ArgumentException(555, "Cannot generate a XslCompiledTransform with a null or empty file path", "filePath");
            }

            _compiledTransform = new XslCompiledTransform();
            // The stylesheet is read from disk twice, once to compile and once to keep its markup.
            _compiledTransform.Load(filePath);
            XmlDocument doc = new XmlDocument();
            // With no resolver, external entities and DTD references are not fetched when the
            // markup copy is read.
            doc.XmlResolver = null;
            doc.Load(filePath);

            _xslDomContent = doc.OuterXml;
            _filePath = filePath;
        }
        /// <summary>
        /// Reset runs first, so FilePath is empty after this overload, and a null node throws on
        /// OwnerDocument.
        /// </summary>
        public void Initialize(XmlNode value, MITEBEX_IIdentityProfile identity)
        {
            Reset();
            _compiledTransform = new XslCompiledTransform();

            if (value is XmlDocument)
            {
                _xslDomContent = value.OuterXml;
                _compiledTransform.Load(value);
                return;
            }
            
            // For a node inside a document, the whole owner document is compiled and kept, not
            // only the node.
            _xslDomContent = value.OwnerDocument.OuterXml;
            _compiledTransform.Load(value.OwnerDocument);
        }
        public void Reset()
        {
            _compiledTransform = null;
            _xslDomContent = string.Empty;
            _filePath = string.Empty;
        }
        #endregion
    }
}
