using System.Runtime.InteropServices;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// Roles authorization rules; "*" means every role.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_RolesAuthorizationsList : MITEBEX_AuthorizationsList, MITEBEX_IRolesAuthorizationsList
    {
    }
}
