using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;

namespace FenreTix.Classes.DataSource
{
    /// <summary>
    /// Describes one backup: its code, when it was taken, its size and the data source holding it
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IBackupDescriptor
    {
        MITEBEX_IBackupCode Code { get; }

        DateTime Date { get; }

        long Size { get; }

        MITEBEX_IDAL Source { get; }
    }
}
