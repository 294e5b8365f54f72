using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Codes
{
    /// <summary>
    /// An identifier with a string value, an XML form and an order, so it can key sorted lists.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_ICode : MITEBEX_IXmlSerializableDeserializable, IComparable, IComparable<MITEBEX_ICode>, ICloneable
    {
        string Value { get; set; }

        bool IsValueValid(string val);
    }
}
