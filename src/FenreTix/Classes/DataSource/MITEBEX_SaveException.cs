/*
 * An exception for a failed save that keeps the item that could not be saved next to the numeric
 * code and message of the base exception; the second constructor also keeps the underlying cause
 * as the inner exception.
 */
using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.DataSource
{
    /// <summary>
    /// An item could not be saved; carries the item
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_SaveException : MITEBEX_Exception
    {
        public MITEBEX_SaveException(long code, object item, string message)
            : base(code, message)
        {
            Item = item;
        }

        public MITEBEX_SaveException(long code, object item, string message, Exception innerException)
            : base(code, message, innerException)
        {
            Item = item;
        }

        public object Item { get; private set; }
    }
}
