/*
 * Defines an exception type for the proxy namespace that adds no members and passes message and
 * inner exception straight to System.Exception.
 */
using System;

namespace FenreTix.Classes.DesignPatterns.Proxy
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_ProxyException : Exception
    {
        public MITEBEX_ProxyException()
        {
        }

        public MITEBEX_ProxyException(string message) : base(message)
        {
        }

        public MITEBEX_ProxyException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
