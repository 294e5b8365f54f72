using System.Runtime.InteropServices;

namespace FenreTix.Classes.Reflection
{
    /// <summary>
    /// Handler signature for dynamic assemblies cache events. It is visible to COM clients.
    /// </summary>
    [ComVisible(true)]
    public delegate void MITEBEX_DynamicAssembliesCacheEventHandler(object sender, MITEBEX_DynamicAssembliesCacheEventArgs e);
}
