using System.Runtime.InteropServices;

namespace FenreTix.Classes.DataSource
{
    /// <summary>
    /// What a relative repository folder of a file-system DAL is resolved against.
    /// </summary>
    [ComVisible(true)]
    public enum MITEBEX_FSDALAutoConfigMode
    {
        RelativePathMustBeResolvedAgainstBinPath,
        RelativePathMustBeResolvedAgainstApplicationLocationDescriptor
    }
}
