using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Security;

namespace FenreTix.Tests.Security
{
    /// <summary>In-memory role provider: the caller's object handed to the role subsystem.</summary>
    public class InMemoryRoleProvider : RoleProvider
    {
        /// <summary>
        /// Maps each role name to its members. The HashSet keeps a user from being listed twice in
        /// one role.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> _roles = new Dictionary<string, HashSet<string>>();

        public override string ApplicationName { get; set; }
        /// <summary>
        /// Dictionary.Add throws an ArgumentException when the role already exists.
        /// </summary>
        public override void CreateRole(string roleName) { _roles.Add(roleName, new HashSet<string>()); }
        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            // A missing role throws KeyNotFoundException here only when throwOnPopulatedRole is
            // true. Otherwise Remove just returns false.
            if (throwOnPopulatedRole && _roles[roleName].Count > 0) throw new InvalidOperationException("populated");
            return _roles.Remove(roleName);
        }
        public override bool RoleExists(string roleName) { return _roles.ContainsKey(roleName); }
        public override string[] GetAllRoles() { return _roles.Keys.ToArray(); }
        /// <summary>
        /// Indexing a role that does not exist throws KeyNotFoundException. The same holds for
        /// GetUsersInRole and for both the add and remove loops below.
        /// </summary>
        public override bool IsUserInRole(string username, string roleName) { return _roles[roleName].Contains(username); }
        /// <summary>
        /// Scans every role and keeps those whose set contains the user, so an unknown user gets an
        /// empty array.
        /// </summary>
        public override string[] GetRolesForUser(string username) { return _roles.Keys.Where(r => _roles[r].Contains(username)).ToArray(); }
        public override string[] GetUsersInRole(string roleName) { return _roles[roleName].ToArray(); }
        public override string[] FindUsersInRole(string roleName, string usernameToMatch) { throw new NotSupportedException(); }
        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            // Adds every listed user to every listed role. Adding a user who is already present
            // changes nothing.
            foreach (string r in roleNames) foreach (string u in usernames) _roles[r].Add(u);
        }
        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            // Removing a user who is not in the role leaves the set as it was.
            foreach (string r in roleNames) foreach (string u in usernames) _roles[r].Remove(u);
        }
    }

    /// <summary>Membership provider that only lists its users.</summary>
    public class ListedUsersMembershipProvider : MembershipProvider
    {
        private readonly string[] _users;
        /// <summary>
        /// params lets tests pass user names inline; the array is kept as given.
        /// </summary>
        public ListedUsersMembershipProvider(params string[] users) { _users = users; }

        /// <summary>
        /// The paging arguments are ignored. All listed users come back in constructor order, and
        /// totalRecords is their count.
        /// </summary>
        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
        {
            MembershipUserCollection c = new MembershipUserCollection();
            foreach (string u in _users) c.Add(new ListedUser(u));
            totalRecords = c.Count;
            return c;
        }

        /// <summary>
        /// Carries only a user name. UserName is overridden to return it, since the base class is
        /// built with its parameterless constructor.
        /// </summary>
        private class ListedUser : MembershipUser
        {
            private readonly string _name;
            public ListedUser(string name) { _name = name; }
            public override string UserName => _name;
        }

        /// <summary>
        /// Builds a new NotSupportedException on each read, so each throw below raises a fresh
        /// instance.
        /// </summary>
        static Exception No => new NotSupportedException();
        public override string ApplicationName { get => throw No; set => throw No; }
        public override bool EnablePasswordReset => throw No;
        public override bool EnablePasswordRetrieval => throw No;
        public override int MaxInvalidPasswordAttempts => throw No;
        public override int MinRequiredNonAlphanumericCharacters => throw No;
        public override int MinRequiredPasswordLength => throw No;
        public override int PasswordAttemptWindow => throw No;
        public override MembershipPasswordFormat PasswordFormat => throw No;
        public override string PasswordStrengthRegularExpression => throw No;
        public override bool RequiresQuestionAndAnswer => throw No;
        public override bool RequiresUniqueEmail => throw No;
        public override bool ChangePassword(string u, string o, string n) => throw No;
        public override bool ChangePasswordQuestionAndAnswer(string u, string p, string q, string a) => throw No;
        public override MembershipUser CreateUser(string u, string p, string e, string q, string a, bool ok, object k, out MembershipCreateStatus s) => throw No;
        public override bool DeleteUser(string u, bool all) => throw No;
        public override MembershipUserCollection FindUsersByEmail(string e, int i, int s, out int t) => throw No;
        public override MembershipUserCollection FindUsersByName(string n, int i, int s, out int t) => throw No;
        public override int GetNumberOfUsersOnline() => throw No;
        public override string GetPassword(string u, string a) => throw No;
        public override MembershipUser GetUser(string u, bool o) => throw No;
        public override MembershipUser GetUser(object k, bool o) => throw No;
        public override string GetUserNameByEmail(string e) => throw No;
        public override string ResetPassword(string u, string a) => throw No;
        public override bool UnlockUser(string u) => throw No;
        public override void UpdateUser(MembershipUser u) => throw No;
        public override bool ValidateUser(string u, string p) => throw No;
    }
}
