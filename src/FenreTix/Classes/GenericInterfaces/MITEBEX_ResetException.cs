namespace FenreTix.Classes.GenericInterfaces
{
    #region using directives

    using System;
    using FenreTix.Classes.Utils;

    #endregion using directives

    /// <summary>
    /// Carries a numeric code like the other MITEBEX exceptions. All three constructors forward
    /// unchanged to MITEBEX_Exception.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_ResetException : MITEBEX_Exception, MITEBEX_IException
    {
        #region ctor

        public MITEBEX_ResetException(long code)
            : base(code)
        {
        }

        public MITEBEX_ResetException(long code, string message)
            : base(code, message)
        {
        }

        public MITEBEX_ResetException(long code, string message, System.Exception innerException)
            : base(code, message, innerException)
        {
        }

        #endregion ctor 
    }
}
