using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Utils
{
    /// <summary>
    /// Unlike MITEBEX_ArgumentException, the parameter name comes before the message.
    /// </summary>
    [ComVisible(true)]
    [Serializable]
    public class MITEBEX_ArgumentNullException : MITEBEX_ArgumentException
    {
        public MITEBEX_ArgumentNullException(long code, string paramName, string message)
            : base(code, message, paramName)
        {
        }
    }
}
