using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Reflection
{
    /// <summary>
    /// Data of the <see cref="MITEBEX_IDynamicAssembliesCache.AssemblyCached"/> event: the cached assembly.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_DynamicAssembliesCacheEventArgs : EventArgs
    {
        public MITEBEX_DynamicAssembliesCacheEventArgs(Assembly a)
        {
            Assembly = a;
        }

        public Assembly Assembly { get; private set; }
    }
}
