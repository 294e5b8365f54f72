using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Due_VB6BLImport.Due.Crypto
{
    /// <summary>
    /// XOR cipher of the legacy VB6 layer: the cipher text holds two hexadecimal digits per character,
    /// each the character code XOR the code of the key character at the same position (the key repeats).
    /// </summary>
    [ComVisible(true)]
    public static class Due_XorCryptManager
    {
        public static string Decrypt(string cipher, string key)
        {
            if (cipher == null) return null;
            if (string.IsNullOrEmpty(key)) throw new ArgumentException("Cannot decrypt without a key", "key");

            StringBuilder res = new StringBuilder(cipher.Length / 2);
            for (int i = 0; i + 1 < cipher.Length; i += 2)
            {
                int code = Convert.ToInt32(cipher.Substring(i, 2), 16);
                res.Append((char)(code ^ (key[(i / 2) % key.Length] & 0xFF)));
            }
            return res.ToString();
        }
    }
}
