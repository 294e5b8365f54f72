/*
 * Numbered error for an operation that cannot proceed. Each constructor passes its arguments
 * unchanged to MITEBEX_Exception, so the message reads "[code] message" and Code stays readable.
 */
using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Utils
{
    [ComVisible(true)]
    [Serializable]
    public class MITEBEX_InvalidOperationException : MITEBEX_Exception
    {
        public MITEBEX_InvalidOperationException(long code)
            : base(code)
        {
        }

        public MITEBEX_InvalidOperationException(long code, string message)
            : base(code, message)
        {
        }

        public MITEBEX_InvalidOperationException(long code, string message, Exception innerException)
            : base(code, message, innerException)
        {
        }
    }
}
