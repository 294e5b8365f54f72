using System;
using System.Security.Cryptography;
using System.Text;
using Due.Sys;
using System.Runtime.InteropServices;

namespace Due.Crypto
{
    /// <summary>
    /// Gestisce le operazioni di crittografia attraverso l'algoritmo RC2.
    /// </summary>
    [ComVisible(true)] 
    public class Due_CryptographyManager
        : Due_BaseManager, IDisposable
    {
        /// <summary>
        /// Appended to plaintexts shorter than 4 characters before encryption, and stripped again
        /// after decryption.
        /// </summary>
        public const string CRYPTO_CONST = "&%$%1$#£";
        /// <summary>
        /// Chiave di crittografia con la quale critta/decritta le chiavi di registrazione e prenotazione.
        /// La chiave Crypto_Key resta per la versione precedente alla 2.4.5, che fa l'upgrade
        /// </summary>
        public static readonly byte[] CRYPTO_KEY = { 0, 0, 0, 0, 0 };

        private RC2CryptoServiceProvider _lazyProvider = null;

        /// <summary>
        /// Provider dell'algoritmo di crittografia RC2
        /// </summary>
        public RC2CryptoServiceProvider Provider
        {
            get
            {
                if (_lazyProvider == null)
                    _lazyProvider = new RC2CryptoServiceProvider();
                return _lazyProvider;
            }
        }

        /// <summary>
        /// Effettua la decriptazione di una stringa
        /// 
        /// </summary>
        /// <param name="dText">Testo da decriptare</param>
        /// <param name="key">Chiave di decrpitazione</param>
        /// <returns>Stringa decriptata</returns>
        public virtual string Decrypt(string dText, byte[] key)
        {
            if (dText == null) return null;
            // A null text or a null key yields null rather than an exception.
            if (key == null) return null;

            // The input is read as hex, two characters per byte, so "0AFF" gives {0x0A, 0xFF}. An
            // odd trailing character is ignored, and an empty string decrypts an empty buffer.
            byte[] arrTxtIN = new byte[dText.Length / 2];

            if (dText.Length > 0)
            {
                for (int i = 0; i < dText.Length / 2; i++)
                {
                    string strInt = dText.Substring(i * 2, 2);
                    arrTxtIN[i] = Convert.ToByte(strInt, 16);
                }
            }

            // A fresh provider is built on each call, not the lazy Provider. The all-zero 8-byte
            // IV must match the one in Encrypt for a round trip to work.
            RC2CryptoServiceProvider p = new RC2CryptoServiceProvider();
            p.Key = key;
            p.IV = new byte[8];


            byte[] arrTxtOUT = p.CreateDecryptor().TransformFinalBlock(arrTxtIN, 0, arrTxtIN.Length);
            // This must be the same encoding Encrypt used to produce the bytes, or the text will
            // not come back unchanged.
            string res = System.Text.Encoding.Default.GetString(arrTxtOUT, 0, arrTxtOUT.Length);


            //Rimuove la stringa di padding nel caso questa esista e lunghezza testo il minimo
            if ((res.Length - CRYPTO_CONST.Length) < 4)
            {
                // Only results shorter than the pad length plus 4 can carry the pad, because
                // Encrypt pads only texts under 4 characters. A short text that really ends with
                // the pad is stripped as well.
                int pos = res.Length - CRYPTO_CONST.Length;
                if (pos >= 0 && res.EndsWith(CRYPTO_CONST))
                    res = res.Substring(0, res.Length - CRYPTO_CONST.Length);
            }

            return res;
        }


        /// <summary>
        /// Effettua la critptazione di una stringa
        /// 
        /// </summary>
        /// <param name="eText">Testo da crittare</param>
        /// <param name="Key">Chiave di criptatura</param>
        /// <returns>Stringa crittata</returns>
        public virtual string Encrypt(string eText, byte[] Key)
        {
            if (eText == null) return null;
            if (Key == null) return null;
            // Texts of 0 to 3 characters get the pad appended here, and Decrypt removes it.
            if (eText.Length < 4)
            {//aggiunge caratteri di padding
                eText = eText + CRYPTO_CONST;
            }
            byte[] arrTxtIN = null;

            arrTxtIN = System.Text.Encoding.Default.GetBytes(eText);

            RC2CryptoServiceProvider p = new RC2CryptoServiceProvider();
            p.Key = Key;
            p.IV = new byte[8];

            byte[] arrTxtOUT = p.CreateEncryptor().TransformFinalBlock(arrTxtIN, 0, arrTxtIN.Length);

            string strInt = "";

            long i;
            for (i = 0; i < arrTxtOUT.Length; i++)
            {
                // Each byte becomes two upper-case hex digits, for example 10 gives "0A". The
                // output is therefore twice the ciphertext length, which the
                // two-characters-per-byte parsing in Decrypt depends on.
                strInt += Convert.ToString(arrTxtOUT[i], 16).ToUpper().PadLeft(2, '0');
            }

            return strInt;
        }

        #region IDisposable Members

        /// <summary>
        /// Only the provider created through the Provider property is disposed here.
        /// </summary>
        public void Dispose()
        {
            if (_lazyProvider != null)
                _lazyProvider.Dispose();
        }

        #endregion
    }
}
