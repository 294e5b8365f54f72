using System.Runtime.InteropServices;

namespace FenreTix.Classes.DataSource
{
    /// <summary>
    /// What a save does when the key already holds data.
    /// </summary>
    [ComVisible(true)]
    public enum MITEBEX_DataSourceSaveMode
    {
        DontAllowOverwrite,
        AllowOverwrite,
        AllowOverwriteWithBackup
    }
}
