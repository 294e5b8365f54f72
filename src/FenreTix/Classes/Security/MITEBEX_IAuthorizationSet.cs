/*
 * Declares the contract for a set of authorization rules kept in two lists, one for users and one
 * for roles. The set can be serialized to and from XML and cloned. Its rules can be read and
 * written one entity at a time, or exchanged whole as an XML document or as DataSets. They are
 * also evaluated against identity profiles, one at a time or many at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// Users and roles authorization rules, and their evaluation for identities.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IAuthorizationSet : MITEBEX_IXmlSerializableDeserializable, ICloneable
    {
        MITEBEX_IUsersAuthorizationsList UsersRules { get; }
        MITEBEX_IRolesAuthorizationsList RolesRules { get; }

        /// <summary>
        /// The users list class has a method with the same signature, which adds the "?" rule only
        /// when it is missing and overwrites an existing one only when forceNewValue is true.
        /// </summary>
        void EnsureAnonymousUserAuthorization(MITEBEX_AuthorizationAction action, bool forceNewValue);
        XmlDocument GetAuthorizationRulesXmlDocument();
        void SetAuthorizationRulesXmlDocument(XmlDocument xmlDom);
        DataSet GetAllUsersAuthorizationsDataSet();
        DataSet GetAllRolesAuthorizationsDataSet();

        void SetUserAuthorization(string username, MITEBEX_AuthorizationAction action);
        void SetRoleAuthorization(string role, MITEBEX_AuthorizationAction action);
        /// <summary>
        /// Boolean form of SetUserAuthorization, with one flag for each action instead of a single
        /// action value.
        /// </summary>
        void SetUserAuthorization(string username, bool isAllowed, bool isDenied, bool isUnspecified);
        void SetRoleAuthorization(string role, bool isAllowed, bool isDenied, bool isUnspecified);
        bool IsRoleAllowed(string role);
        bool IsRoleDenied(string role);
        bool IsRoleUnspecified(string role);
        bool IsUserAllowed(string username);
        bool IsUserDenied(string username);
        bool IsUserUnspecified(string username);
        MITEBEX_AuthorizationAction GetUserAuthorization(string username);
        MITEBEX_AuthorizationAction GetRoleAuthorization(string role);

        /// <summary>
        /// The result maps each profile object passed in to the action it evaluated to.
        /// </summary>
        Dictionary<MITEBEX_IIdentityProfile, MITEBEX_AuthorizationAction> EvaluateAuthorizations(IEnumerable<MITEBEX_IIdentityProfile> identityProfiles);
        DataSet EvaluateAuthorizationsAsDataSet(IEnumerable<MITEBEX_IIdentityProfile> identityProfiles);
        MITEBEX_AuthorizationAction EvaluateAuthorization(MITEBEX_IIdentityProfile identity);
    }
}
