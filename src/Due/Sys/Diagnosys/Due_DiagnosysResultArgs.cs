using System;
using System.Runtime.InteropServices;

namespace Due.Sys.Diagnosys
{
    /// <summary>
    /// Filled by a diagnostic test with its outcome.
    /// </summary>
    [ComVisible(true)]
    public class Due_DiagnosysResultArgs : EventArgs
    {
        public Due_DiagnosysResult Result { get; set; }
        public object ResultDetails { get; set; }
    }
}
