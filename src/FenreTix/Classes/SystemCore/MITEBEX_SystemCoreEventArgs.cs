using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.SystemCore
{
    /// <summary>
    /// Data of the system core events (see <see cref="MITEBEX_SystemCoreEventHandler"/>).
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_SystemCoreEventArgs : EventArgs
    {
    }
}
