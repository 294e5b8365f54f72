using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Xml
{
    /// <summary>
    /// The sibling of MITEBEX_DeserializationException, for the writing side.
    /// </summary>
    [ComVisible(true)]
    [Serializable]
    public sealed class MITEBEX_SerializationException : MITEBEX_ParameterException
    {
        public MITEBEX_SerializationException(long code, string message, Exception innerException)
            : base(code, message, innerException)
        {
        }
    }
}
