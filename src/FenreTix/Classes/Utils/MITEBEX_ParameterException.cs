/*
 * Numbered error that also records the parameter at fault and the value it had. The five shorter
 * constructors fill what they lack with null and chain to the full one. The full one hands code,
 * message and inner exception to MITEBEX_Exception and keeps name and value on the two properties.
 */
using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Utils
{
    /// <summary>
    /// An error about one parameter, with its name and the value it had.
    /// </summary>
    [ComVisible(true)]
    [Serializable]
    public class MITEBEX_ParameterException : MITEBEX_Exception
    {
        public MITEBEX_ParameterException(long code, string message)
            : this(code, message, null, null, null)
        {
        }

        public MITEBEX_ParameterException(long code, string message, string parameterName)
            : this(code, message, null, parameterName, null)
        {
        }

        public MITEBEX_ParameterException(long code, string message, string parameterName, object parameterValue)
            : this(code, message, null, parameterName, parameterValue)
        {
        }

        public MITEBEX_ParameterException(long code, string message, Exception innerException)
            : this(code, message, innerException, null, null)
        {
        }

        public MITEBEX_ParameterException(long code, string message, Exception innerException, string parameterName)
            : this(code, message, innerException, parameterName, null)
        {
        }

        /// <summary>
        /// This is the only constructor that sets ParameterName and ParameterValue. A caller that
        /// gives neither leaves both null, so readers of these properties must expect null.
        /// </summary>
        public MITEBEX_ParameterException(long code, string message, Exception innerException, string parameterName, object parameterValue)
            : base(code, message, innerException)
        {
            ParameterName = parameterName;
            ParameterValue = parameterValue;
        }

        public string ParameterName { get; private set; }

        /// <summary>
        /// Held as an object reference rather than as text, so it may be null or of any type,
        /// including the very value that failed to parse.
        /// </summary>
        public object ParameterValue { get; private set; }
    }
}
