using System.Runtime.InteropServices;

namespace Due.Sys
{
    /// <summary>
    /// Outcome of a diagnostic test; Unknown comes first so it is the default.
    /// </summary>
    [ComVisible(true)]
    public enum Due_DiagnosysResult
    {
        Unknown,
        Successed,
        Failed
    }
}
