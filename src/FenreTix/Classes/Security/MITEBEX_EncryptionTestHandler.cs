using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.Web;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// Abstract HTTP handler that round-trips a fixed XML document through an encryption provider.
    /// It writes "OK" or an "ERROR." message as plain text, and subclasses only choose the
    /// provider.
    /// </summary>
    [ComVisible(true)]
    public abstract class MITEBEX_EncryptionTestHandler : IHttpHandler
    {
        #region Abstract members
        /// <summary>
        /// Returns an instance of <see cref="MITEBEX_EncryptionProvider"/>
        /// </summary>
        /// <returns>An instance of <see cref="MITEBEX_EncryptionProvider"/></returns>
        protected abstract MITEBEX_EncryptionProvider GetEncryptionProvider();
        #endregion
        #region IHttpHandler Members

        /// <summary>
        /// Responds to the client request on the server
        /// </summary>
        /// <param name="context">The <see cref="HttpContext"/> in which the request is done</param>
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            try
            {
                // Results are compared by exact OuterXml text. This literal must stay in the form
                // XmlDocument writes back, including the xmlns attribute and the absence of
                // whitespace.
                string expectedXml = "<xmlTest xmlns=\"\"><xmlNode>Textual test node</xmlNode></xmlTest>";
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(expectedXml);
                MITEBEX_EncryptionProvider provider = GetEncryptionProvider();

                /* Gets a new encryption/decryption key pair */
                MITEBEX_EncryptionDecryptionKeyPair keys = provider.GetNewRandomKeyPair();

                /* First testing */
                XmlDocument enc = provider.GetEncryptedDom(doc, string.Empty, keys.GetEncryptionKey());
                if (enc == null)
                {
                    context.Response.Write("ERROR. The decryptedNode must not be null");
                    return;
                }
                // Ciphertext that equals the plaintext means nothing was encrypted.
                if (expectedXml == enc.OuterXml)
                {
                    context.Response.Write("ERROR. The encrypted DOM equals the original DOM");
                    return;
                }
                /* Second testing */
                XmlDocument dec = provider.GetDecryptedDom(enc, keys.GetDecryptionKey());
                // Decrypting with the pair's decryption key must restore the original text
                // exactly.
                if (expectedXml != dec.OuterXml)
                {
                    context.Response.Write("ERROR. The decrypted xml is different from the input xml");
                    return;
                }

                context.Response.Write("OK");
            }
            catch (Exception ex)
            {
                // Any exception, including one from key generation, is reported in the response
                // body. The status code is not changed here.
                context.Response.Write("ERROR. The test failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Indicates if this handler can be reused
        /// </summary>
        public bool IsReusable
        {
            // A new handler instance is used per request.
            get { return false; }
        }

        #endregion
    }
}
