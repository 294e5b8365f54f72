using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using FenreTix.Classes.Codes;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Events
{
    /// <summary>
    /// An application event: date, code, short and long description, metadata and extended
    /// properties, serializable to XML.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IEvent : MITEBEX_IXmlSerializableDeserializable, ISerializable, IXmlSerializable
    {
        DateTime ActionDate { get; }
        MITEBEX_ICode Code { get; set; }
        MITEBEX_IXmlSerializableContainer MetaData { get; }
        MITEBEX_IXmlSerializablePropertyBag ExtendedProperties { get; }
        string ShortDescription { get; set; }
        string Description { get; set; }
        void FromInstance(MITEBEX_IEvent obj);
    }
}
