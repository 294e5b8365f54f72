/*
 * Holds an encryption key and a decryption key tied to the encryption provider given at
 * construction, and writes them to XML. The constructor rejects a null provider and then calls the
 * abstract Setup, so a subclass's Setup runs before that subclass's constructor body. The Rijndael
 * subclass treats the pair as one symmetric key. Its Setup generates a random key and IV and
 * stores both as Base64 entries of a single crypto key object, which it places in both slots.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.Utils;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Security
{
    [ComVisible(true)]
    public abstract class MITEBEX_EncryptionDecryptionKeyPair: MITEBEX_XmlSerializableDeserializable , MITEBEX_ISetup
    {
        #region Constants -------------------

        private const string _decryptionKeyTagName = "decryptionKey";
        private const string _encryptionKeyTagName = "encryptionKey";

        #endregion

        #region Construction & Destruction -------------------

        private readonly MITEBEX_EncryptionProvider _provider;

        internal MITEBEX_EncryptionDecryptionKeyPair(MITEBEX_EncryptionProvider p)
        {
            if (p == null) { throw new MITEBEX_ArgumentNullException(719, "p", "Cannot initialize an encryption key pair without a valid provider reference"); }

            this._provider = p;
            // Setup is a virtual call made during base construction: derived field initializers
            // have run by this point, but the derived constructor body has not.
            Setup();
        }

        #endregion

        #region Properties -------------------

        protected MITEBEX_CryptoKey _decryptionKey;
        protected MITEBEX_CryptoKey _encryptionKey;

        public MITEBEX_CryptoKey GetEncryptionKey()
        {
            return this._encryptionKey;
        }

        public bool HasEncryptionKey
        {
            get { return this._encryptionKey != null; }
        }

        public MITEBEX_CryptoKey GetDecryptionKey()
        {
            return this._decryptionKey;
        }

        public bool HasDecryptionKey
        {
            get { return this._decryptionKey != null; }
        }

        protected MITEBEX_EncryptionProvider EncryptionDecryptionProvider { get { return this._provider; } }

        /// <summary>
        /// _provider is never null, because the constructor rejects a null provider, so this getter
        /// cannot fail on it.
        /// </summary>
        public string EncryptionDecryptionProviderCodeString { get { return this._provider.CodeString; } }

        #endregion

        #region Abstract members -------------------

        public abstract void SetEncryptionKey(MITEBEX_CryptoKey val);
        public abstract void SetDecryptionKey(MITEBEX_CryptoKey val);
        public abstract void Setup();

        #endregion

        #region Serialization -------------------

        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);
            this.SerializationProcessor.SerializeIntoXmlNode(parentNode, this._encryptionKey, _encryptionKeyTagName);
            this.SerializationProcessor.SerializeIntoXmlNode(parentNode, this._decryptionKey, _decryptionKeyTagName);
            // The provider code is written out, but FromXmlNode never reads it back; the provider
            // always stays the one passed to the constructor.
            this.SerializationProcessor.SerializeIntoXmlNode_String(parentNode, this._provider.CodeString, "providerCodeString");
        }

        public override void FromXmlNode(XmlNode nodo)
        {
            if (nodo == null) { throw new MITEBEX_ArgumentNullException(720, "nodo", "Cannot deserialize using a null parent node"); }
            
            // These assignments bypass SetEncryptionKey and SetDecryptionKey, so for the Rijndael
            // pair the two slots hold whatever the XML gives, even if they differ.
            this._encryptionKey = this.SerializationProcessor.FromParentXmlNode<MITEBEX_CryptoKey>(nodo, this._encryptionKey, _encryptionKeyTagName);
            this._decryptionKey = this.SerializationProcessor.FromParentXmlNode<MITEBEX_CryptoKey>(nodo, this._decryptionKey, _decryptionKeyTagName);
        }
        #endregion
    }



    [ComVisible(true)]
    public class MITEBEX_RijndaelKeys : MITEBEX_EncryptionDecryptionKeyPair
    {
        internal MITEBEX_RijndaelKeys(MITEBEX_RijndaelEncryptionProvider p):base(p) { }

        public override void SetDecryptionKey(MITEBEX_CryptoKey val)
        {
            // Passing null clears both slots together, so HasEncryptionKey and HasDecryptionKey
            // always agree after this setter.
            if (val == null)
            {
                this._decryptionKey = null;
                this._encryptionKey = null;
                return;
            }

            this._decryptionKey = val;
            // Both slots get the same object, so a change made to it through one getter shows up
            // through the other.
            this._encryptionKey = val;
        }

        public override void SetEncryptionKey(MITEBEX_CryptoKey val)
        {
            // Both setters go through the same code, so setting either key sets the symmetric
            // pair.
            SetDecryptionKey(val);
        }

        public override void Setup()
        {
            // RijndaelManaged defaults to a 256-bit key and a 128-bit block, so GenerateIV yields
            // a 16-byte IV.
            System.Security.Cryptography.RijndaelManaged manager = new System.Security.Cryptography.RijndaelManaged();
            manager.GenerateKey();
            manager.GenerateIV();


            MITEBEX_CryptoKey key = new MITEBEX_CryptoKey();
            key[ParameterKey_Key] = Convert.ToBase64String(manager.Key);
            key[ParameterKey_IV] = Convert.ToBase64String(manager.IV);

            SetDecryptionKey(key);

        }

        /// <summary>
        /// These names are the entry keys that Setup uses inside the crypto key for the Base64 key
        /// and IV.
        /// </summary>
        public static string ParameterKey_Key { get { return "key"; } }
        public static string ParameterKey_IV { get { return "iv"; } }

    }

}
