using System.Runtime.InteropServices;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// The action an authorization rule applies to a user or a role.
    /// </summary>
    [ComVisible(true)]
    public enum MITEBEX_AuthorizationAction
    {
        Allow,
        Deny,
        Unspecified
    }
}
