using System.Runtime.InteropServices;

namespace FenreTix.Classes.Globalization
{
    /// <summary>
    /// Outcome of <see cref="MITEBEX_IDynamicResourcesManager.AddResourcesAssembly"/>.
    /// </summary>
    [ComVisible(true)]
    public enum AddResourcesAssemblyResult
    {
        AlreadyCached,
        NewlyCached
    }
}
