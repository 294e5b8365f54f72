using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Utils
{
    /// <summary>
    /// Base of every numbered exception: the code travels with the message.
    /// </summary>
    [ComVisible(true)]
    [Serializable]
    public class MITEBEX_Exception : Exception, MITEBEX_IException
    {
        private readonly long _code;

        public MITEBEX_Exception(long code)
            : this(code, null, null)
        {
        }

        public MITEBEX_Exception(long code, string message)
            : this(code, message, null)
        {
        }

        public MITEBEX_Exception(long code, string message, Exception innerException)
            : base(GetErrorMessage(code, message), innerException)
        {
            _code = code;
        }

        public long Code
        {
            get { return _code; }
        }

        /// <summary>
        /// The text shown for a numbered error, e.g. "[1246] Cannot serialize ...".
        /// </summary>
        public static string GetErrorMessage(long code, string message)
        {
            return "[" + code + "] " + message;
        }
    }
}
