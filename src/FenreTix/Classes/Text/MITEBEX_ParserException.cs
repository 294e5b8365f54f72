/*
 * Defines a parser error type derived from MITEBEX_InvalidOperationException. Its three
 * constructors pass a numeric code to the base, with or without a message and an inner exception.
 */
using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Text
{
    [ComVisible(true)]
    public class MITEBEX_ParserException : MITEBEX_InvalidOperationException
    {
        #region "METHODS"
        #region "CTORS"
        public MITEBEX_ParserException(long code, string message, Exception innerException) : base(code, message, innerException)
        {
        	
        }
        public MITEBEX_ParserException(long code, string message): base(code, message)
        {
        	
        }
        /// <summary>
        /// Code-only form, with no message.
        /// </summary>
        public MITEBEX_ParserException(long code): base(code)
        {
        	
        }
        #endregion
        #endregion
    }
}
