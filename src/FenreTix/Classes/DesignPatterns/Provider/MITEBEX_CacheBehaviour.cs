using System.Runtime.InteropServices;

namespace FenreTix.Classes.DesignPatterns.Provider
{
    /// <summary>
    /// Tells whether a provider keeps a newly loaded item in its cache
    /// </summary>
    [ComVisible(true)]
    public enum MITEBEX_CacheBehaviour
    {
        CacheItem = 0,
        DontCacheItem
    }
}
