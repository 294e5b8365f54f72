using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Scripting
{
    /// <summary>
    /// A service offering XML script commands, keyed by the element name they handle.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IHasXmlScriptingCapabilities
    {
        SortedList<string, MITEBEX_ScriptNodeCommandHandler> GetXmlScriptingHandlers();
    }
}
