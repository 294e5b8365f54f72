using System.Runtime.InteropServices;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// One authorization rule: the user or role it applies to (wildcards "*" and "?" allowed) and its action.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IAuthorization : MITEBEX_IXmlSerializableDeserializable
    {
        [MITEBEX_DataInterfaceField(MITEBEX_Direction.Output, MITEBEX_KeyType.PrimaryKey)]
        string Entity { get; }

        [MITEBEX_DataInterfaceField(MITEBEX_Direction.InputOutput, MITEBEX_KeyType.DataField)]
        MITEBEX_AuthorizationAction AuthorizationAction { get; set; }
    }
}
