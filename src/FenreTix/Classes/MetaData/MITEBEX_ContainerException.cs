/*
 * An Exception subtype whose three constructors pass their arguments unchanged to the matching
 * System.Exception constructors.
 */
using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.MetaData
{
    [ComVisible(true)]
    public class MITEBEX_ContainerException : Exception
    {
        public MITEBEX_ContainerException() : base() { }
        public MITEBEX_ContainerException(string message) : base(message) { }
        public MITEBEX_ContainerException(string message, Exception inner) : base(message, inner) { }
    }
}
