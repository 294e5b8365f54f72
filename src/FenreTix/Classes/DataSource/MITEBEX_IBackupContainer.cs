using System.Runtime.InteropServices;

namespace FenreTix.Classes.DataSource
{
    /// <summary>
    /// Backup data held together with its descriptor
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IBackupContainer
    {
        MITEBEX_IBackupDescriptor Descriptor { get; set; }
    }
}
