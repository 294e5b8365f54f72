using System.Runtime.InteropServices;

namespace FenreTix.Classes.Codes
{
    /// <summary>
    /// The code of one backup: the item code plus the backup token.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IBackupCode : MITEBEX_ICode
    {
        MITEBEX_ICode ItemCode { get; }

        string BackupToken { get; }
    }
}
