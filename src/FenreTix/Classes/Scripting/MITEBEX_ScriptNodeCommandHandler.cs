using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.Events;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.Scripting
{
    /// <summary>
    /// Executes one script command node, logging what it does into the execution log.
    /// </summary>
    [ComVisible(true)]
    public delegate void MITEBEX_ScriptNodeCommandHandler(MITEBEX_IIdentityProfile identity, XmlNode scriptNode, MITEBEX_IEventsList executionLog);
}
