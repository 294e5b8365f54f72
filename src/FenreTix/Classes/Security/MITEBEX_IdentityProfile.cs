/*
 * Holds an immutable identity made of a user name, a role array and a super-administrator flag.
 * The flag can only be set through CreateSuperAdministrator. The derived properties test the role
 * array and the user name each time they are read.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web.Security;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Security
{
    [ComVisible(true)]
    [Serializable]
    public class MITEBEX_IdentityProfile : MITEBEX_IIdentityProfile
    {
        /// <summary>
        /// The role whose members are always authorized.
        /// </summary>
        public const string RoleAdministrators = "Administrators";

        /// <summary>
        /// The user name of the super administrator.
        /// </summary>
        public const string SA_USERNAME = "sa";

        private readonly string _username;
        private readonly string[] _roles;
        private readonly bool _isSA;

        public MITEBEX_IdentityProfile(string username, string[] roles)
            : this(username, roles, false)
        {
        }

        /// <summary>
        /// Asks the role provider for the user's roles once, at construction; later changes in the
        /// provider are not seen by this profile.
        /// </summary>
        public MITEBEX_IdentityProfile(string username, RoleProvider roleProvider)
            : this(username, roleProvider.GetRolesForUser(username), false)
        {
        }

        /// <summary>
        /// This is the only constructor that accepts isSA, so the public constructors always
        /// produce a profile with IsSA set to false.
        /// </summary>
        private MITEBEX_IdentityProfile(string username, string[] roles, bool isSA)
        {
            _username = username;
            // A null roles array becomes an empty one, so IsInRoleAdministrators and ToString
            // never see null.
            _roles = roles ?? new string[0];
            _isSA = isSA;
        }

        /// <summary>
        /// The identity the library uses for its own work: it passes every authorization check.
        /// </summary>
        public static MITEBEX_IdentityProfile CreateSuperAdministrator()
        {
            // The SA profile is given the "Administrators" role as well, so IsInRoleAdministrators
            // is also true for it.
            return new MITEBEX_IdentityProfile(SA_USERNAME, new string[] { RoleAdministrators }, true);
        }

        public string Username { get { return _username; } }

        public string[] Roles { get { return _roles; } }

        public bool IsSA { get { return _isSA; } }

        public bool IsInRoleAdministrators
        {
            // The match is exact and case-sensitive: a role named "administrators" does not count.
            get { return _roles.Contains(RoleAdministrators); }
        }

        public bool IsAnonymous
        {
            // A profile is anonymous when MITEBEX_Utils.HasReadableContent rejects its user name.
            get { return !MITEBEX_Utils.HasReadableContent(_username); }
        }

        public override string ToString()
        {
            // For example, user "u1" gives "MITEBEX_IdentityProfile(u1: " followed by the roles as
            // produced by GetCSV, then ")".
            return GetType().Name + "(" + _username + ": " + MITEBEX_Utils.GetCSV(_roles) + ")";
        }
    }
}
