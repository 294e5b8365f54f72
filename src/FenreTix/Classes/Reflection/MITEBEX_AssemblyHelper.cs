using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Reflection
{
    /// <summary>
    /// Where the running application's assemblies are
    /// </summary>
    [ComVisible(true)]
    public static class MITEBEX_AssemblyHelper
    {
        /// <summary>
        /// The path of the entry assembly. Hosts without one (test runners, some Mono and COM
        /// hosts) fall back to a file in the application base folder when
        /// <paramref name="fallbackToApplicationBase"/> is true.
        /// </summary>
        public static string GetEntryAssemblyLocation(bool fallbackToApplicationBase)
        {
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null && !string.IsNullOrEmpty(entry.Location))
            {
                return entry.Location;
            }
            if (!fallbackToApplicationBase)
            {
                return null;
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.FriendlyName);
        }
    }
}
