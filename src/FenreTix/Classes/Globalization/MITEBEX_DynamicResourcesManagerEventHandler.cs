/*
 * Handler signature for LocaleManagerCached. The event data carries the locale manager that was
 * just added.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Globalization
{
    [ComVisible(true)]
    public delegate void MITEBEX_DynamicResourcesManagerEventHandler(object sender, MITEBEX_DynamicResourcesManagerEventArgs e);
}
