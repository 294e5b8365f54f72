using System.Runtime.InteropServices;

namespace FenreTix.Classes.Scripting
{
    /// <summary>
    /// Takes the XML script commands of a scripting provider.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_ISubscribeXmlScriptingCapabilities
    {
        void SubscribeScriptingCapabilities(MITEBEX_IHasXmlScriptingCapabilities scriptEngine);
    }
}
