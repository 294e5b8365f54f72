using System.Runtime.InteropServices;

namespace FenreTix.Classes.Codes
{
    /// <summary>
    /// A code whose item can have backups, each named by a token.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IBackupableCode : MITEBEX_ICode
    {
        MITEBEX_IBackupCode GetBackupCodeForToken(string token);
    }
}
