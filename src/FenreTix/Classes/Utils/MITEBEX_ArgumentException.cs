/*
 * Argument exception that carries a numeric error code and, optionally, the name of the parameter
 * at fault.
 */
using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Utils
{
    [ComVisible(true)]
    [Serializable]
    public class MITEBEX_ArgumentException : MITEBEX_Exception
    {
        /// <summary>
        /// With this constructor, ParamName stays null.
        /// </summary>
        public MITEBEX_ArgumentException(long code, string message)
            : base(code, message)
        {
        }

        public MITEBEX_ArgumentException(long code, string message, string paramName)
            : base(code, message)
        {
            ParamName = paramName;
        }

        public string ParamName { get; private set; }
    }
}
