/*
 * Defines a general application error that carries a numeric code, with an optional message and
 * inner exception, and passes them unchanged to MITEBEX_Exception.
 */
using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Application
{
    /// <summary>
    /// A generic Application error
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_ApplicationException : MITEBEX_Exception
    {
        /// <summary>
        /// Each constructor only forwards to the matching base constructor and adds no state.
        /// </summary>
        public MITEBEX_ApplicationException(long code) : base(code)
        {
        }
        public MITEBEX_ApplicationException(long code, string message) : base(code, message)
        {
        }
        public MITEBEX_ApplicationException(long code, string message, Exception innerException) : base(code, message, innerException)
        {
        }
    }
}
