using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Business
{
    /// <summary>
    /// Who performed an action and when
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IActionDescriptor : MITEBEX_IXmlSerializableDeserializable
    {
        DateTime ActionDate { get; set; }

        string AuthorCodeString { get; set; }

        bool HasKnownAuthor { get; }

        string UnknownAuthorCodeString { get; }
    }
}
