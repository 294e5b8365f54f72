/*
 * Exception type for reflection lookups. The assembly-scanning helpers wrap inner failures in it,
 * keeping the cause as InnerException. All three constructors forward to System.Exception.
 */
namespace FenreTix.Classes.Reflection
{
    #region using directives

    using System;
    using FenreTix.Classes.Utils;

    #endregion using directives

    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_ReflectionException : System.Exception
    {
        #region ctor

        public MITEBEX_ReflectionException()
        {
        }

        public MITEBEX_ReflectionException(string message)
            : base(message)
        {
        }

        public MITEBEX_ReflectionException(string message, System.Exception inner)
            : base(message, inner)
        {
        }

        #endregion ctor 
    }
}
