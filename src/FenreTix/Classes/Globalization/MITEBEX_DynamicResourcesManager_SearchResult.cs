using System.Runtime.InteropServices;

namespace FenreTix.Classes.Globalization
{
    [ComVisible(true)]
    public class MITEBEX_DynamicResourcesManager_SearchResult : MITEBEX_IDynamicResourcesManager_SearchResult
    {
        /// <param name="resource">the resource found</param>
        /// <param name="source">the locale manager that holds it; the searches pass null</param>
        public MITEBEX_DynamicResourcesManager_SearchResult(object resource, MITEBEX_ILocaleManager source)
        {
            ResourceObject = resource;
        }

        public object ResourceObject { get; private set; }
    }
}
