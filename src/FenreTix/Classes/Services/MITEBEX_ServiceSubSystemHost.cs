using System.Runtime.InteropServices;

namespace FenreTix.Classes.Services
{
    /// <summary>
    /// The process-wide slot holding the root of the service tree.
    /// </summary>
    [ComVisible(true)]
    public static class MITEBEX_ServiceSubSystemHost
    {
        public static MITEBEX_IService ServiceSubSystem { get; set; }
    }
}
