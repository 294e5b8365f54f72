/*
 * Encrypts and decrypts XML elements with EncryptedXml, leaving the choice of key object to
 * derived classes through GetEncryptionHandler and GetDecryptionHandler. Both directions register
 * their handler under the same key name, so the encrypted markup names its key and DecryptDocument
 * resolves it through the same mapping. Encrypt and Decrypt modify the given document in place,
 * while the Get...Dom variants first pass the input node through WrapNodeIntoDom and work on the
 * returned document. Static helpers create provider instances from a type.
 */
using System;
using System.Security.Cryptography.Xml;
using System.Xml;
using FenreTix.Classes.Codes;
using System.Runtime.InteropServices;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// Encryption utils class set based on .NET cryptography support
    /// </summary>
    [ComVisible(true)]
    public abstract class MITEBEX_EncryptionProvider : MITEBEX_IHasCodeString
    {
        /// <summary>
        /// The key name is written into the encrypted markup and looked up again on decryption;
        /// changing it prevents documents encrypted under the old name from resolving their key.
        /// </summary>
        private const string _keyNameMapping = "session";

        public MITEBEX_EncryptionProvider()
        {
        }

        #region Encrypt
        protected abstract object GetEncryptionHandler(MITEBEX_CryptoKey encryptionKey);

        public XmlDocument GetEncryptedDom(XmlNode srcDomToCloneAndEncrypt, string xpath, MITEBEX_CryptoKey encryptionKey)
        {
            XmlDocument toEncrypt = MITEBEX_UtilsXml.WrapNodeIntoDom(srcDomToCloneAndEncrypt);
            Encrypt(toEncrypt, xpath, encryptionKey);
            return toEncrypt;
        }

        public void Encrypt(XmlDocument documentToEncrypt, string xpath, MITEBEX_CryptoKey encryptionKey)
        {
            //read http://msdn.microsoft.com/msdnmag/issues/02/10/xml/#S1

            XmlElement elementToEncrypt;
            // An empty xpath selects the whole document element. Any other value, including null,
            // goes to SelectSingleNode.
            if (xpath == string.Empty)
            {
                elementToEncrypt = documentToEncrypt.DocumentElement;
            }
            else
            {
                // The "as" cast yields null when nothing matches or when the match is not an
                // element, for example an attribute.
                elementToEncrypt = documentToEncrypt.SelectSingleNode(xpath) as XmlElement;
            }

            EncryptedXml encryptor = new EncryptedXml(documentToEncrypt);
            // EncryptedXml accepts a symmetric algorithm or an RSA key as the mapped object, so
            // the derived class's handler has to be one of these.
            encryptor.AddKeyNameMapping(_keyNameMapping, GetEncryptionHandler(encryptionKey));

            //construction of expected markup field for encrypted xml
            EncryptedData encryptedMarkup = encryptor.Encrypt(elementToEncrypt, _keyNameMapping);
            // With content set to false, the whole element, including its tag, is replaced by the
            // EncryptedData markup.
            EncryptedXml.ReplaceElement(elementToEncrypt, encryptedMarkup, false);
        }
        #endregion

        #region Decrypt
        protected abstract object GetDecryptionHandler(MITEBEX_CryptoKey decryptionKey);

        public XmlDocument GetDecryptedDom(XmlNode sourceDocumentToCloneAndDecrypt, MITEBEX_CryptoKey decryptionKey)
        {
            XmlDocument toDecrypt = MITEBEX_UtilsXml.WrapNodeIntoDom(sourceDocumentToCloneAndDecrypt);
            Decrypt(toDecrypt, decryptionKey);
            return toDecrypt;
        }

        public void Decrypt(XmlDocument documentToDecrypt, MITEBEX_CryptoKey decryptionKey)
        {
            EncryptedXml decryptor = new EncryptedXml(documentToDecrypt);
            decryptor.AddKeyNameMapping(_keyNameMapping, GetDecryptionHandler(decryptionKey));
            // DecryptDocument replaces every EncryptedData element in the document, finding each
            // key through the name mapping registered above.
            decryptor.DecryptDocument();
        }
        #endregion

        public abstract MITEBEX_EncryptionDecryptionKeyPair GetNewRandomKeyPair();

        #region MITEBEX_IHasStringCode Members
        public abstract string CodeString
        {
            get;
            set;
        }
        #endregion

        public MITEBEX_EncryptedXmlContainer GetNewContainer()
        {
            return new MITEBEX_EncryptedXmlContainer(this);
        }

        #region Static utils

        /// <summary>
        /// The type must derive from MITEBEX_EncryptionProvider, and it needs a public parameterless
        /// constructor.
        /// </summary>
        public static MITEBEX_EncryptionProvider GetNewProviderInstance(Type t)
        {
            if (t == null)
            {
                // A null type is reported under code 721; a type that does not derive from this
                // class is reported under code 722.
                throw new MITEBEX_ArgumentNullException(721, "t", "Cannot create a new encryption provider instance without " +
                    "a not-null and valid type");
            }

            Type parentType = typeof(MITEBEX_EncryptionProvider);
            // IsSubclassOf is false for MITEBEX_EncryptionProvider itself, so only derived types pass.
            if (!t.IsSubclassOf(parentType))
            {
                throw new MITEBEX_ArgumentException(722, "The requested encryption provider type " + t.FullName + " doesn't inherit " +
                    "from " + parentType, "t");
            }

            // An empty type array asks for the public parameterless constructor.
            System.Reflection.ConstructorInfo ctor = t.GetConstructor(new Type[] { });
            return (MITEBEX_EncryptionProvider)ctor.Invoke(new object[] { });
        }

        /// <summary>
        /// The generic form enforces the same requirements at compile time through its constraints.
        /// </summary>
        public static MITEBEX_EncryptionProvider GetNewProviderInstance<T>() where T : MITEBEX_EncryptionProvider, new()
        {
            return new T();
        }
        #endregion
    }
}
