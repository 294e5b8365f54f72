/*
 * Declares a resources manager that is itself a locale manager and searches localized objects
 * across several resource assemblies, which it can cache, optionally keeping found objects in a
 * sorted objects cache. The typed getters for strings, icons and images come in pairs, one with a
 * fallback default and one without. Adding an assembly reports whether it was already cached.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Globalization
{
    /// <summary>
    /// Searches localized resources through a chain of resource assemblies, with a cache.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IDynamicResourcesManager : MITEBEX_ILocaleManager
    {
        bool UsesResourcesCache { get; }
        SortedList<string, object> ObjectsCache { get; }
        MITEBEX_ILocaleManager ApplicationLocaleManager { get; }
        Assembly ApplicationAssemly { get; }
        /// <summary>
        /// These methods return the same data as the UsesResourcesCache and ObjectsCache properties
        /// above.
        /// </summary>
        bool GetUsesResourcesCache();
        SortedList<string, object> GetObjectsCache();
        /// <summary>
        /// The array form returns every match as a search result. The two flags say whether the
        /// application assembly is skipped and whether the search ends at the first hit.
        /// </summary>
        MITEBEX_IDynamicResourcesManager_SearchResult[] GetLocalizedObject(string id, bool ignoreApplicationAssembly, bool stopAtFirstOccurrency);
        bool IsAssemblyCached(Assembly a);
        bool IsAssemblyCached(AssemblyName an);
        bool CanUseAssembly(Assembly asm);
        AddResourcesAssemblyResult AddResourcesAssembly(Assembly a);
        Icon GetLocalizedIcon(string id, Icon def);
        Icon GetLocalizedIcon(string id);
        Image GetLocalizedImage(string id, Image def);
        Image GetLocalizedImage(string id);
        object GetLocalizedObject(string id, object def);
        string GetLocalizedString(string id, string def);
        string GetLocalizedString(string id);
        event MITEBEX_DynamicResourcesManagerEventHandler LocaleManagerCached;
        /// <summary>
        /// This is public, so any caller can raise LocaleManagerCached with its own event data.
        /// </summary>
        void OnLocaleManagerCached(MITEBEX_DynamicResourcesManagerEventArgs e);
    }
}
