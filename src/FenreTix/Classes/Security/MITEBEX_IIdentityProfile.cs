/*
 * Describes the identity being authorized: its user name, which is the key field exposed as
 * output, its roles, and flags for the super administrator, the administrators role and anonymity.
 */
using System.Runtime.InteropServices;
using FenreTix.Classes.MetaData;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// Who is asking, and in which roles.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IIdentityProfile
    {
        [MITEBEX_DataInterfaceField(MITEBEX_Direction.Output, MITEBEX_KeyType.PrimaryKey)]
        string Username { get; }
        string[] Roles { get; }
        bool IsSA { get; }
        bool IsInRoleAdministrators { get; }
        bool IsAnonymous { get; }
    }
}
