using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Globalization
{
    /// <summary>
    /// Data of the LocaleManagerCached event: the locale manager just added.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_DynamicResourcesManagerEventArgs : EventArgs
    {
        public MITEBEX_DynamicResourcesManagerEventArgs(MITEBEX_LocaleManager lm)
        {
            LocaleManager = lm;
        }

        public MITEBEX_LocaleManager LocaleManager { get; private set; }
    }
}
