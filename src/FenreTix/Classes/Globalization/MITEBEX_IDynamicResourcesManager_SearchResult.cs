using System.Runtime.InteropServices;

namespace FenreTix.Classes.Globalization
{
    /// <summary>
    /// One resource found by a dynamic resources manager search.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IDynamicResourcesManager_SearchResult
    {
        object ResourceObject { get; }
    }
}
