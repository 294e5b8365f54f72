using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// XML encryption with a symmetric Rijndael key, as made by <see cref="MITEBEX_RijndaelKeys"/>.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_RijndaelEncryptionProvider : MITEBEX_EncryptionProvider
    {
        /// <summary>
        /// EncryptedXml creates the data algorithm from its xmlenc AES name through CryptoConfig; where the
        /// runtime doesn't map those names (Mono), they're mapped to Rijndael so that DecryptDocument works.
        /// </summary>
        static MITEBEX_RijndaelEncryptionProvider()
        {
            if (CryptoConfig.CreateFromName(EncryptedXml.XmlEncAES256Url) == null)
            {
                CryptoConfig.AddAlgorithm(typeof(RijndaelManaged), EncryptedXml.XmlEncAES128Url, EncryptedXml.XmlEncAES192Url, EncryptedXml.XmlEncAES256Url);
            }
        }

        public MITEBEX_RijndaelEncryptionProvider()
        {
        }

        /// <summary>
        /// Builds the Rijndael algorithm from the Base64 "key" and "iv" entries of the key.
        /// </summary>
        private static RijndaelManaged GetRijndael(MITEBEX_CryptoKey key)
        {
            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.Key = Convert.FromBase64String(key[MITEBEX_RijndaelKeys.ParameterKey_Key]);
            rijndael.IV = Convert.FromBase64String(key[MITEBEX_RijndaelKeys.ParameterKey_IV]);
            return rijndael;
        }

        protected override object GetEncryptionHandler(MITEBEX_CryptoKey encryptionKey)
        {
            return GetRijndael(encryptionKey);
        }

        protected override object GetDecryptionHandler(MITEBEX_CryptoKey decryptionKey)
        {
            return GetRijndael(decryptionKey);
        }

        public override MITEBEX_EncryptionDecryptionKeyPair GetNewRandomKeyPair()
        {
            return new MITEBEX_RijndaelKeys(this);
        }

        private string _codeString = "Rijndael";

        public override string CodeString
        {
            get { return this._codeString; }
            set { this._codeString = value; }
        }
    }
}
