/*
 * Message event arguments that also carry the exception behind an error, settable after
 * construction.
 */
using System;
using System.Runtime.InteropServices;

namespace Due.Events
{
    [ComVisible(true)]
    public class Due_ErrorMessageEventArgs : Due_MessageEventArgs
    {
        public Due_ErrorMessageEventArgs(string info, string title, string description, Exception exception)
            : base(info, title, description)
        {
            Exception = exception;
        }

        public Exception Exception { get; set; }
    }
}
