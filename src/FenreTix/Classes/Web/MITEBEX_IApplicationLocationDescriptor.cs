using System.Runtime.InteropServices;

namespace FenreTix.Classes.Web
{
    /// <summary>
    /// Where the application lives on disk.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IApplicationLocationDescriptor
    {
        string ApplicationFolderPath { get; }
    }
}
