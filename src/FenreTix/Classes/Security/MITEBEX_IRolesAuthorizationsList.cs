/*
 * Marker interface that gives roles rules their own list type; it adds no members to the
 * XML-serializable authorization list.
 */
using System.Runtime.InteropServices;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Security
{
    [ComVisible(true)]
    public interface MITEBEX_IRolesAuthorizationsList : MITEBEX_IXmlSerializableDeserializableList<MITEBEX_IAuthorization>
    {
    }
}
