/*
 * Contract exposing name/value settings; Due_BaseManager returns shared manager settings.
 */
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace Due.Sys
{
    [ComVisible(true)]
    public interface Due_IHasSettingsCollection
    {
        NameValueCollection Settings { get; }
    }
}
