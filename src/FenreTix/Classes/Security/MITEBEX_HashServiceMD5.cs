using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Web.Configuration;
using System.IO;

using FenreTix.Classes.Utils;
using FenreTix.Classes.Services;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// Represents an abstract class which provides hash functionalities
    /// </summary>
    [ComVisible(true)]
    public abstract class MITEBEX_HashService : MITEBEX_Service
    {
        #region Abstract members
        /// <summary>
        /// Gets the hashed string
        /// </summary>
        /// <param name="sourceString">The string to hash</param>
        /// <returns>A string containing the hashed version of the string</returns>
        public abstract string GetHashedString(string sourceString);
        #endregion

        #region Initialization
        /// <summary>
        /// Initializes a new instance of <see cref="MITEBEX_HashService"/> class
        /// </summary>
        /// <param name="parent">The parent service</param>
        protected MITEBEX_HashService(MITEBEX_IService parent)
            : base(parent)
        { }

        #endregion
    }

    /// <summary>
    /// Represents a class which contains methods used to to create hashed data using MD5 encryption algorithm
    /// </summary>
    [ComVisible(true)]
    public sealed class MITEBEX_HashServiceMD5 : MITEBEX_HashService
    {
        /// <summary>
        /// One provider instance serves every hash call made on this service.
        /// </summary>
        private MD5CryptoServiceProvider Provider = new MD5CryptoServiceProvider();
        #region MITEBEX_HashService Members

        #region Service member overriding (MITEBEX_Service)

        /// <summary>
        /// Gets the service name
        /// </summary>
        public override string Name { get { return "MD5 hash provider"; } }


        #endregion

        #region MITEBEX_HashName Members

        /// <summary>
        /// Gets the MD5 hashed version of the current string
        /// </summary>
        /// <param name="sourceString">The source string</param>
        /// <returns>An hashed version of the string</returns>
        public override string GetHashedString(string sourceString)
        {
            // Text is hashed as UTF-8 bytes, so the same string gives the same hash on any
            // machine. A null source throws.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sourceString);
            bytes = Provider.ComputeHash(bytes);

            StringBuilder sb = new StringBuilder();
            // "x2" gives two hex digits per byte, so the result is always 32 characters. For
            // example, byte 10 becomes "0a".
            foreach (byte b in bytes)
                sb.Append(b.ToString("x2").ToLower());

            return sb.ToString();
        } 

        #endregion

        #endregion

        /// <summary>
        /// Initializes a new instance of <see cref="MITEBEX_HashServiceMD5"/> class
        /// </summary>
        /// <param name="parent">The parent service, to which add <see cref="MITEBEX_HashServiceMD5"/></param>
        public MITEBEX_HashServiceMD5(MITEBEX_IService parent)
            : base(parent)
        { }

        /// <summary>
        /// Returns a string representing the MD5 Hash of the given file
        /// </summary>
        /// <param name="filePath">The path of the file</param>
        /// <returns>A string representing the MD5 Hash of the file, or null if the file doesn't exist</returns>
        public string GetFileHash(string filePath)
        {
            // A missing file returns null rather than throwing.
            if (!File.Exists(filePath)) return null;

            System.IO.FileStream stream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            using (stream)
            {
                // ComputeHash reads the stream to its end.
                byte[] md5Bytes = Provider.ComputeHash(stream);
                stream.Close();

                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5Bytes)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// Uses the same output format as GetFileHash, so a file hash and a byte-array hash of the
        /// same content compare equal. Null bytes throw.
        /// </summary>
        public string GetBytesHash(byte[] bytes)
        {
            byte[] md5Bytes = Provider.ComputeHash(bytes);

            StringBuilder sb = new StringBuilder();
            foreach (byte b in md5Bytes)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }
}
