using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.Events;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.Scripting
{
    /// <summary>
    /// Runs an XML script, logging the execution into the given events list.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IExecuteXmlScript
    {
        void ExecuteXmlScript(MITEBEX_IIdentityProfile identity, XmlNode scriptNode, MITEBEX_IEventsList executionLog);
    }
}
