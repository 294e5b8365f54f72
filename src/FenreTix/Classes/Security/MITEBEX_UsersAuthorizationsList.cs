using System.Runtime.InteropServices;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// Users authorization rules; "*" means every user, "?" the anonymous user.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_UsersAuthorizationsList : MITEBEX_AuthorizationsList, MITEBEX_IUsersAuthorizationsList
    {
        /// <summary>
        /// Adds the anonymous user ("?") rule if missing; an existing one takes the action only when forced.
        /// </summary>
        public void EnsureAnonymousUserAuthorization(MITEBEX_AuthorizationAction action, bool forceNewValue)
        {
            MITEBEX_IAuthorization anonymous = this["?"];
            if (anonymous == null)
            {
                this.Add(new MITEBEX_Authorization("?", action));
            }
            else if (forceNewValue)
            {
                anonymous.AuthorizationAction = action;
            }
        }
    }
}
