/*
 * Event data carrying one value of type T, set by the constructor and read-only to handlers.
 */
using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Utils
{
    [ComVisible(true)]
    public class MITEBEX_EventArgs<T> : EventArgs
    {
        public MITEBEX_EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
