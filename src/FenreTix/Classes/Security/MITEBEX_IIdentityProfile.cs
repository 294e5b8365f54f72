using System.Runtime.InteropServices;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// Who is asking, and in which roles.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IIdentityProfile
    {
        string Username { get; }
        string[] Roles { get; }
        bool IsSA { get; }
        bool IsInRoleAdministrators { get; }
        bool IsAnonymous { get; }
    }
}
