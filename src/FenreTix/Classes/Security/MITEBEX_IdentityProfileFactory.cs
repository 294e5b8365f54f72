/*
 * Builds an identity profile holding a username and its roles. The overloads form a chain:
 * principal to identity, identity to username, then the username with a service finder that must
 * locate the role subsystem. The last overload asks the subsystem's provider for the user's roles.
 * At every step a null or empty input either throws a coded exception, when throwOnError is true,
 * or returns null.
 */
using System.Runtime.InteropServices;
using System.Web.Security;
using System.Security.Principal;

using FenreTix.Classes.Services;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Membership;


namespace FenreTix.Classes.Security
{
    [ComVisible(true)]
    public static class MITEBEX_IdentityProfileFactory
    {
        public static MITEBEX_IIdentityProfile GetNewInstance(IPrincipal principal, MITEBEX_IService rolesServiceFinder, bool throwOnError)
        {
            // The else belongs to the inner if. A null principal therefore throws code 1332 or
            // returns null, and a non-null one falls through to the next overload.
            if (principal == null)
                if (throwOnError)
                {
                    throw new MITEBEX_ArgumentNullException(1332, "principal", "Unable to obtain a new " + typeof(MITEBEX_IdentityProfile) + " using a null principal");
                }
                else
                    return null;


            return GetNewInstance(principal.Identity, rolesServiceFinder, throwOnError);
        }

        public static MITEBEX_IIdentityProfile GetNewInstance(IIdentity identity, MITEBEX_IService rolesServiceFinder, bool throwOnError)
        {
            // Same pattern as above: a null identity throws code 1333 or returns null.
            if (identity == null)
                if (throwOnError)
                {
                    throw new MITEBEX_ArgumentNullException(1333, "identity", "Unable to obtain a new " + typeof(MITEBEX_IdentityProfile) + " using a null identity");
                }
                else
                    return null;


            return GetNewInstance(identity.Name, rolesServiceFinder, throwOnError);
        }

        public static MITEBEX_IIdentityProfile GetNewInstance(string username, MITEBEX_IService rolesServiceFinder, bool throwOnError)
        {
            // Same pattern: a null finder throws code 1331 or returns null.
            if (rolesServiceFinder == null)
                if (throwOnError)
                {
                    throw new MITEBEX_ArgumentNullException(1331, "rolesServiceFinder", "Unable to obtain a new " + typeof(MITEBEX_IdentityProfile) + " using an null roles service finder");
                }
                else
                    return null;

            // Finding no role subsystem is treated like a bad argument: it throws code 1197 or
            // returns null.
            MITEBEX_RoleSubSystem rss = rolesServiceFinder.FindService<MITEBEX_RoleSubSystem>();

            if (rss == null)
            {
                if (throwOnError)
                {
                    throw new MITEBEX_Exception(1197, "Unable to obtain to obtain a new " + typeof(MITEBEX_IdentityProfile) + ", because no service reference of type " + typeof(MITEBEX_RoleSubSystem) + " wsa found");
                }

                return null;
            }


            return GetNewInstance(username, rss, throwOnError);
        }


        /// <summary>
        /// Only username is checked, with HasReadableContent; rss is used without a null check, so
        /// callers must pass a subsystem whose Provider is set.
        /// </summary>
        public static MITEBEX_IIdentityProfile GetNewInstance(string username, MITEBEX_IRoleSubSystem rss, bool throwOnError)
        {
            if (!MITEBEX_Utils.HasReadableContent(username))
            {
                if (throwOnError)
                {
                    throw new MITEBEX_ArgumentException(1330, "Unable to obtain a new " + typeof(MITEBEX_IdentityProfile) + " using an empty or null username", "username");
                }

                return null;
            }

            // The roles array from GetRolesForUser goes into the new profile as it was returned.
            string[] roles = rss.Provider.GetRolesForUser(username);

            return new MITEBEX_IdentityProfile(username, roles);
        }

    }
}
