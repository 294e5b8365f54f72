/*
 * Computes MD5 digests of strings, byte arrays and files and renders them as lowercase hexadecimal
 * text. String input is first encoded to bytes and then follows the same path as byte input.
 * Verification hashes the given content again and compares the result with the supplied hex
 * string, ignoring case. Each hashing call creates its own MD5 instance and disposes it.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using Due.Utils;
using FenreTix.Classes.Utils;
using Due.Sys;
using System.Runtime.InteropServices;

namespace Due.Crypto
{
    [ComVisible(true)]
    public static class Due_Md5Utils
    {
        public static string Md5Hash(string input)
        {
            byte[] md5sum = Md5HashBytes(input);
            return HashToString(md5sum);
        }

        public static string Md5Hash(byte[] input)
        {
            byte[] md5sum = Md5HashBytes(input);
            return HashToString(md5sum);
        }

        public static byte[] Md5HashBytes(string input)
        {
            // ASCIIEncoding.Default is the static Encoding.Default inherited from Encoding, so the
            // platform's default encoding is used, not ASCII; hashes of non-ASCII text depend on
            // that encoding.
            return Md5HashBytes(System.Text.ASCIIEncoding.Default.GetBytes(input));
        }

        public static byte[] Md5HashBytes(byte[] input)
        {
            // A new hasher per call, disposed by the using block, means no MD5 instance is shared
            // between calls or threads.
            using (MD5 md5Hasher = GetNewMD5())
            {
                return md5Hasher.ComputeHash(input);
            }
        }

        public static bool VerifyMd5Hash(string clear_text, string hash)
        {
            string hashOfInput = Md5Hash(clear_text);
            return CompareHash(hash, hashOfInput);
        }

        public static bool VerifyMd5Hash(byte[] content, string hash)
        {
            string hashOfInput = Md5Hash(content);
            return CompareHash(hash, hashOfInput);
        }

        public static string Md5HashForFile(string filePath)
        {
            using (MD5 md5Hasher = GetNewMD5())
            {
                // The file is hashed from the stream, so it is not loaded into memory all at once;
                // a missing file throws from the FileStream constructor.
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    byte[] data = md5Hasher.ComputeHash(fs);
                    return HashToString(data);
                }
            }
        }

        static bool CompareHash(string hash, string hash_of_clear_text)
        {
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // The comparison is ordinal and ignores case, so an uppercase hash such as "D41D..."
            // matches the lowercase output of HashToString.
            if (0 == comparer.Compare(hash_of_clear_text, hash))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        static string HashToString(byte[] data)
        {
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // "x2" writes each byte as two lowercase hex digits, e.g. 0x0A gives "0a", so
                // MD5's 16 bytes always give 32 characters.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        static MD5 GetNewMD5()
        {
            return MD5.Create();
        }
    }
}
