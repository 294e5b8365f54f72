/*
 * Exception raised for dynamic resources manager errors, with the parameterless, message, and
 * message-plus-inner-exception constructors.
 */
using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Globalization
{
    [ComVisible( true )]
    public class MITEBEX_DynamicResourcesManagerException : System.Exception
    {
        public MITEBEX_DynamicResourcesManagerException() { }
        public MITEBEX_DynamicResourcesManagerException( String message ) : base( message ) {
        }

        public MITEBEX_DynamicResourcesManagerException( String message, System.Exception inner ) : base( message, inner ) {

        }
    }
}
