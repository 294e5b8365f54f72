/*
 * Declares members only: assemblies enter through the two CacheAssembly overloads, by string or by
 * Assembly, and each type lookup takes a full name and a boolean flag.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Reflection
{
    /// <summary>
    /// Caches dynamically loaded assemblies and resolves types by full name across them.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IDynamicAssembliesCache
    {
        Assembly CacheAssembly(string nome);
        Assembly CacheAssembly(Assembly appoAss);
        Type GetType(string fullName, bool propagaACorrelati);
        Type GetTypeFromCachedAssemblies(string fullName, bool propagaACorrelati);
        bool SafeAddType(string typeFullName, Type type);
        event MITEBEX_DynamicAssembliesCacheEventHandler AssemblyCached;
        /// <summary>
        /// Public, so any holder of the cache can raise AssemblyCached with arguments it builds.
        /// </summary>
        void OnAssemblyCached(MITEBEX_DynamicAssembliesCacheEventArgs e);
    }
}
