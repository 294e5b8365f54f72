using System.Collections.Generic;
using System.Runtime.InteropServices;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Events
{
    /// <summary>
    /// A list of events (e.g. an execution log), serializable to XML.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IEventsList : IList<MITEBEX_IEvent>, MITEBEX_IXmlSerializableDeserializable
    {
    }
}
