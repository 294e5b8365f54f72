using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Xml;

using FenreTix.Classes.DesignPatterns.Adapter;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// Class that holds users and roles authorizations rules.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_AuthorizationSet : MITEBEX_XmlSerializableDeserializable, MITEBEX_IAuthorizationSet
    {
        #region --> Metodi <--

        #region --> Inizializzazioni e distruzioni <--

        /// <summary>
        /// Initialize a new instance of this class
        /// </summary>
        public MITEBEX_AuthorizationSet()
        {

        }

        #endregion

        #region --> Proprieta e campi invisibili all'utente <--

        /// <summary>
        /// Expose internal users auth rules List<> as its interface
        /// </summary>
        public MITEBEX_IUsersAuthorizationsList UsersRules
        {
            get { return _usersRules; }
        }

        /// <summary>
        /// Expose internal roles auth rules List<> as its interface
        /// </summary>
        public MITEBEX_IRolesAuthorizationsList RolesRules
        {
            get { return _rolesRules; }
        }

        #endregion

        #region --> Ridefiniti per gestire campi non serializzati <--

        /// <summary>
        /// Custom serialization of this class
        /// </summary>
        /// <param name="parentNode">The parent XML node</param>
        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            // Chiamato per serializzare attributi, proprietà di tipi base e non indicati esplicitamente come non seializzabili.
            base.SerializeIntoXmlNode(parentNode);

            // Rules
            // Serializzo la sottoscrizione dall oggetto
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _usersRules, _usersRulesTagName, MITEBEX_TypeSerializationMode.DontSerialize);

            // Serializzo la sottoscrizione dall oggetto
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _rolesRules, _rolesRulesTagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }

        /// <summary>
        /// Deserialize current instance from the given XML node.
        /// </summary>
        /// <param name="nodo">The source Xml node that holds instance information</param>
        public override void FromXmlNode(XmlNode nodo)
        {
            // Both lists are replaced by what is read under the same "users" and "roles" tags that
            // SerializeIntoXmlNode writes. The order of the rules read back is their priority in
            // EvaluateAuthorization.
            _usersRules = SerializationProcessor.FromParentXmlNode(nodo, _usersRules, _usersRulesTagName);
            _rolesRules = SerializationProcessor.FromParentXmlNode(nodo, _rolesRules, _rolesRulesTagName);
        }

        #endregion

        #region --> Come da Interfaccia MITEBEX_IAuthorizationSet <--

        /// <summary>
        /// Ensures that anonymous user (&quot;?&quot;) has the given authorization rule.
        /// If there's not an existing rule for anonymous user, a new one is created and added.
        /// If there's an existing one, nothing is done if the action is already the given one.
        /// </summary>
        /// <param name="action">The authorization rule</param>
        /// <param name="forceNewValue">If true, always override action desired</param>
        public void EnsureAnonymousUserAuthorization(MITEBEX_AuthorizationAction action, bool forceNewValue)
        {
            _usersRules.EnsureAnonymousUserAuthorization(action, forceNewValue);
        }

        /// <summary>
        /// Returns the Xml document representing the authorization rules
        /// </summary>
        /// <returns>The Xml document representing the authorization rules</returns>
        public XmlDocument GetAuthorizationRulesXmlDocument()
        {
            return ToXmlDom();
        }

        /// <summary>
        /// Initialize authorizations rules from the given Xml document
        /// </summary>
        /// <param name="xmlDom">The Xml document containing authorization rules</param>
        public void SetAuthorizationRulesXmlDocument(XmlDocument xmlDom)
        {
            FromXmlDom(xmlDom);
        }

        /// <summary>
        /// Returns a DataSet representing all users authorizations.
        /// </summary>
        /// <returns>A DataSet containing all users authorizations</returns>
        /// <example>
        /// Suggested usage:
        /// <code>
        /// This exmple represent how a DataSet is congifurated. Returned data set can have variable names
        /// foreach (DataRow r in ds.Tables[0].Rows)
        /// { 
        ///   // Use r["Entity"] and r["Autorization"] to get values
        /// }
        /// </code>
        /// Here the structure:
        /// <code>
        /// <NewDataSet>
        ///   <Table>
        ///     <Entity>[...]</Entity>
        ///     <Autorization>[Allow|Deny|Unspecified]</Autorization>
        ///   </Table>
        ///  <Table>
        ///     <Entity>[...]</Entity>
        ///     <Autorization>[Allow|Deny|Unspecified]</Autorization>
        ///   </Table>
        /// </code>
        /// </example>
        public DataSet GetAllUsersAuthorizationsDataSet()
        {
            MITEBEX_DataAdapter a = new MITEBEX_DataAdapter();
            
            return a.GetDataSet<MITEBEX_IAuthorization>(_usersRules.ToArray ());
        }

        /// <summary>
        /// Returns a DataSet representing all roles authorizations.
        /// </summary>
        /// <returns>A DataSet containing all users authorizations</returns>
        /// <example>
        /// Here the structure:
        /// <code>
        /// <NewDataSet>
        ///   <Table>
        ///     <Entity>Administrator</Entity>
        ///     <Autorization>[Allow|Deny|Unspecified]</Autorization>
        ///   </Table>
        ///   <Table>
        ///     <Entity>Operator</Entity>
        ///     <Autorization>[Allow|Deny|Unspecified]</Autorization>
        ///   </Table>
        /// </code>
        /// Suggested usage:
        /// <code>
        /// This exmple represent how a DataSet is congifurated. Returned data set can have variable names
        /// foreach (DataRow r in ds.Tables[0].Rows)
        /// { 
        ///   // Use r["Entity"] and r["Autorization"] to get values
        /// }
        /// </code>
        /// </example>
        public DataSet GetAllRolesAuthorizationsDataSet()
        {
            MITEBEX_DataAdapter a = new MITEBEX_DataAdapter();
            return a.GetDataSet<MITEBEX_IAuthorization>(_rolesRules.ToArray());
        }

        /// <summary>
        /// Sets the specified user authorization.
        /// </summary>
        /// <param name="username">User name. Can contain wildcards "*" and "?".</param>
        /// <param name="action">The Action rule to apply.</param>
        public void SetUserAuthorization(string username, MITEBEX_AuthorizationAction action)
        {
            // Only null is rejected, so an empty username is stored as a rule, unlike an empty
            // role. An existing rule is updated in place, which keeps its position and so its
            // priority in EvaluateAuthorization. A new rule is appended and ranks below every
            // existing one.
            if (username == null) throw new MITEBEX_ArgumentException(698, "Cannot set the authorization of a null username", "username");

            //Controllo se esiste
            if (_usersRules.ContainsEntity(username))
            {
                //Sovrascrivo l'esistente
                _usersRules[username].AuthorizationAction = action;
            }
            else
            {
                //Aggiungo
                _usersRules.Add(new MITEBEX_Authorization(username, action));
            }
        }

        /// <summary>
        /// Sets the specified user authorization.
        /// </summary>
        /// <param name="role">Role to set</param>
        /// <param name="action">The Action rule to apply.</param>
        public void SetRoleAuthorization(string role, MITEBEX_AuthorizationAction action)
        {
            // Both null and empty are rejected. Existing rules are updated in place and new ones
            // appended last, with the same priority effect as in SetUserAuthorization.
            if (string.IsNullOrEmpty(role)) throw new MITEBEX_ArgumentException(699, "Cannot set the authorization of an empty role", "role");

            //Controllo se esiste
            if (_rolesRules.ContainsEntity(role))
            {
                //Sovrascrivo l'esistente
                _rolesRules[role].AuthorizationAction = action;
            }
            else
            {
                //Aggiungo
                _rolesRules.Add(new MITEBEX_Authorization(role, action));
            }
        }

        /// <summary>
        /// Returns true if the requested role has the IsAllowed flag = true.
        /// </summary>
        /// <param name="role">Role name to check</param>
        /// <returns>Returns true if the requested role has the IsAllowed flag = true, false otherwise.</returns>
        public bool IsRoleAllowed(string role)
        {
            if (string.IsNullOrEmpty(role)) throw new MITEBEX_ArgumentException(700, "Cannot get the authorization of an empty role", "role");

            return (GetRoleAuthorization(role) == MITEBEX_AuthorizationAction.Allow);
        }

        /// <summary>
        /// Returns true if the requested role has the IsDenied flag = true.
        /// </summary>
        /// <param name="role">Role name to check</param>
        /// <returns>Returns true if the requested role has the Denied flag = true, false otherwise. </returns>
        public bool IsRoleDenied(string role)
        {
            if (string.IsNullOrEmpty(role)) throw new MITEBEX_ArgumentException(701, "Cannot get the authorization of an empty role", "role");

            return (GetRoleAuthorization(role) == MITEBEX_AuthorizationAction.Deny);
        }

        /// <summary>
        /// Returns true if the requested role has the IsUnspecified flag = true.
        /// </summary>
        /// <param name="role">Role name to check</param>
        /// <returns>Returns true if the requested role has the IsUnspecified flag = true, false otherwise.</returns>
        public bool IsRoleUnspecified(string role)
        {
            if (string.IsNullOrEmpty(role)) throw new MITEBEX_ArgumentException(702, "Cannot get the authorization of an empty role", "role");

            // A role with no rule also reports Unspecified, so this is true for any unknown role,
            // while IsRoleAllowed and IsRoleDenied are both false for it.
            return (GetRoleAuthorization(role) == MITEBEX_AuthorizationAction.Unspecified);
        }

        /// <summary>
        /// Returns true if the requested username has the IsAllowed flag = true.
        /// </summary>
        /// <param name="username">Username to check.</param>
        /// <returns>Returns true if the requested username has the IsAllowed flag = true, false otherwise.</returns>
        public bool IsUserAllowed(string username)
        {
            if (username == null) throw new MITEBEX_ArgumentException(703, "Cannot get the authorization of a null username", "username");

            return (GetUserAuthorization(username) == MITEBEX_AuthorizationAction.Allow);
        }

        /// <summary>
        /// Returns true if the requested username has the Denied flag = true.
        /// </summary>
        /// <param name="username">Username to check.</param>
        /// <returns>Returns true if the requested username has the Denied flag = true, false otherwise.</returns>
        public bool IsUserDenied(string username)
        {
            if (username == null) throw new MITEBEX_ArgumentException(704, "Cannot get the authorization of a null username", "username");

            return GetUserAuthorization(username) == MITEBEX_AuthorizationAction.Deny;
        }

        /// <summary>
        /// Returns true if the requested username has the IsUnspecified flag = true.
        /// </summary>
        /// <param name="username">Username to check.</param>
        /// <returns>Returns true if the requested username has the IsUnspecified flag = true, false otherwise.</returns>
        public bool IsUserUnspecified(string username)
        {
            if (username == null) throw new MITEBEX_ArgumentException(705, "Cannot get the authorization of a null username", "username");

            return(GetUserAuthorization(username) == MITEBEX_AuthorizationAction.Unspecified);   
        }

        /// <summary>
        /// Returns the authorization rule set for the requested username.
        /// If rule is not set, Unspecified is returned.
        /// </summary>
        /// <param name="username">Username to check.</param>
        /// <returns>The authorization action to apply to the given username.</returns>
        public MITEBEX_AuthorizationAction GetUserAuthorization(string username)
        {
            if (username == null) throw new MITEBEX_ArgumentException(706, "Cannot get the authorization of a null username", "username");

            // Reads only the rule stored under this name. Roles and SA or administrator status are
            // not considered, so the result can differ from EvaluateAuthorization for the same
            // user.
            if (_usersRules.ContainsEntity(username))
            {
                return (_usersRules[username].AuthorizationAction);
            }
            else
                return MITEBEX_AuthorizationAction.Unspecified;
        }

        /// <summary>
        /// Returns the authorization rule set for the requested role.
        /// If rule is not set, Unspecified is returned.
        /// </summary>
        /// <param name="role">Role to check.</param>
        /// <returns>The authorization action to apply to the given role.</returns>
        public MITEBEX_AuthorizationAction GetRoleAuthorization(string role)
        {
            if (string.IsNullOrEmpty(role)) throw new MITEBEX_ArgumentException(707, "Cannot get the authorization of an empty role", "role");

            if (_rolesRules.ContainsEntity(role))
            {
                return (_rolesRules[role].AuthorizationAction);
            }
            else
                return MITEBEX_AuthorizationAction.Unspecified;
        }

        /// <summary>
        /// Sets username authorization. Only only one boolean state has to be true ! This condition is raised as exception.
        /// </summary>
        /// <param name="username">Username to set.</param>
        /// <param name="isAllowed">IsAllowed flag value.</param>
        /// <param name="isDenied">IsDenied flag value.</param>
        /// <param name="isUnspecified">IsUnspecified flag value.</param>
        public void SetUserAuthorization(string username, bool isAllowed, bool isDenied, bool isUnspecified)
        {
            // Exactly one flag must be true. All false is rejected just like two or more, so
            // exactly one of the three calls below runs.
            if (username == null) throw new MITEBEX_ArgumentException(708, "Cannot set the authorization of a null username", "username");

            //Solo UNO dei flag può essere attivato
            if (MITEBEX_Utils.CountTrueValues(new bool[] { isAllowed, isDenied, isUnspecified }) != 1)
                throw new MITEBEX_InvalidOperationException(709, string.Format("Only one boolean flags can be true ! Requested set was: IsAllowed={0}, isDenied={1}, isUnspecified={2}", isAllowed, isDenied, isUnspecified));
            if (isAllowed) SetUserAuthorization(username, MITEBEX_AuthorizationAction.Allow);
            if (isDenied) SetUserAuthorization(username, MITEBEX_AuthorizationAction.Deny);
            if (isUnspecified) SetUserAuthorization(username, MITEBEX_AuthorizationAction.Unspecified);
        }

        /// <summary>
        /// Sets role authorization. Only only one boolean state has to be true ! This condition is raised as exception.
        /// </summary>
        /// <param name="role">Role to set.</param>
        /// <param name="isAllowed">IsAllowed flag value.</param>
        /// <param name="isDenied">IsDenied flag value.</param>
        /// <param name="isUnspecified">IsUnspecified flag value.</param>
        public void SetRoleAuthorization(string role, bool isAllowed, bool isDenied, bool isUnspecified)
        {
            // Same exactly-one-flag rule as the user overload, and empty roles are rejected here
            // too.
            if (string.IsNullOrEmpty(role)) throw new MITEBEX_ArgumentException(710, "Cannot set the authorization of an empty role", "role");

            //Solo UNO dei flag può essere attivato
            if (MITEBEX_Utils.CountTrueValues(new bool[] { isAllowed, isDenied, isUnspecified }) != 1)
                throw new MITEBEX_InvalidOperationException(711, string.Format("Only one boolean flags can be true ! Requested set was: IsAllowed={0}, isDenied={1}, isUnspecified={2}", isAllowed, isDenied, isUnspecified));
            if (isAllowed) SetRoleAuthorization(role, MITEBEX_AuthorizationAction.Allow);
            if (isDenied) SetRoleAuthorization(role, MITEBEX_AuthorizationAction.Deny);
            if (isUnspecified) SetRoleAuthorization(role, MITEBEX_AuthorizationAction.Unspecified);
        }

        /// <summary>
        /// Evaluates and returns the Authorization actions for each given identity profiles
        /// </summary>
        /// <param name="identityProfiles">The set of identities to evalute authorizations on</param>
        /// <returns>A dictionary containing a MITEBEX_IIdentityProfile as key and a MITEBEX_AuthorizationAction as value</returns>
        public Dictionary<MITEBEX_IIdentityProfile, MITEBEX_AuthorizationAction> EvaluateAuthorizations(IEnumerable <MITEBEX_IIdentityProfile> identityProfiles)
        {
            Dictionary<MITEBEX_IIdentityProfile, MITEBEX_AuthorizationAction> iAuthorizationActions = new Dictionary<MITEBEX_IIdentityProfile, MITEBEX_AuthorizationAction>();

            // The same profile twice in the input makes Dictionary.Add throw ArgumentException.
            foreach (MITEBEX_IIdentityProfile identity in identityProfiles)
                iAuthorizationActions.Add(identity, EvaluateAuthorization(identity));

            return iAuthorizationActions;
        }

        /// <summary>
        /// Evaluates and returns the Authorization actions for each given identity profiles
        /// </summary>
        /// <param name="identityProfiles">The set of identities to evalute authorizations on</param>
        /// <returns>A dataset containing a MITEBEX_IIdentityProfile as Entity and a MITEBEX_AuthorizationAction as Action</returns>
        public DataSet EvaluateAuthorizationsAsDataSet(IEnumerable <MITEBEX_IIdentityProfile> identityProfiles)
        {
            Dictionary<MITEBEX_IIdentityProfile, MITEBEX_AuthorizationAction> authorizations = EvaluateAuthorizations(identityProfiles);

            MITEBEX_DataAdapter a = new MITEBEX_DataAdapter();
            return a.GetDataSet(authorizations);
        }

        /// <summary>
        /// Evaluates the authorization of the specified identity.
        /// Identity can be both a user or a role. For role based authorization Roles property has to be set.
        /// Users rules have precedence on role based rules.
        /// </summary>
        /// <param name="identity">Identity to check access with.</param>
        /// <returns>The MITEBEX_AuthorizationAction to apply to the specified username.</returns>
        public MITEBEX_AuthorizationAction EvaluateAuthorization(MITEBEX_IIdentityProfile identity)
        {
            if (identity == null) throw new MITEBEX_ArgumentNullException(712, "identity", "Cannot evaluate the authorizations of a null identity profile");

            // SA and members of the administrators role get Allow before any rule is read, so no
            // user or role rule can deny them.
            if (identity.IsSA || identity.IsInRoleAdministrators)
                return MITEBEX_AuthorizationAction.Allow;

            //La regola di default è allow, salvo le seguenti analisi
            MITEBEX_AuthorizationAction action = MITEBEX_AuthorizationAction.Allow;

            //Non è necessario analizzare l'utente loggato, perché il Denied-Allow dei singoli utenti ha la precedenza sui ruoli di appartenenza.
            //Mere role controls first

            //Metodo più complesso di prima quando il Deny valeva sempre rispetto all'Allow, 
            //ma era possibile allo stesso tempo far passare singolarmente un dipendente in deny, quando,
            //per un altro ruolo, quel dipendente avrebbe dovuto sempre stare in Allow.
            //EG leggere come sopra: Allora si utilizza una ordinazione per priorità the fa valere la regola successiva 
            //senza valutare quella precedente in conflitto
            List<MITEBEX_IAuthorization> roles = _rolesRules.ToList();
            // Rules are applied in reverse and every match overwrites action, so the last one
            // applied wins, which is the first in the stored list. Example: roles [Operator=Deny,
            // *=Allow] are walked as [*=Allow, Operator=Deny], so an Operator ends at Deny and any
            // other role at Allow. With no matching rule the default Allow stays.
            roles.Reverse();
            // Each rule must be an MITEBEX_Authorization. The foreach cast throws
            // InvalidCastException for any other MITEBEX_IAuthorization, here, in the user loop
            // and in Clone.
            foreach (MITEBEX_Authorization auth in roles)
            {
                // A "*" role rule is applied once per role of the identity. An identity with no
                // roles is therefore untouched by every role rule, "*" included.
                foreach (string role in identity.Roles)
                {
                    switch (auth.Entity)
                    {
                        //Caso speciale, tutti i ruoli sono filtrati in base alla regola
                        case "*":
                            action = auth.AuthorizationAction;
                            break;

                        default:
                            // Role names are compared with ordinal, case-sensitive equality.
                            if (role == auth.Entity)
                            {
                                action = auth.AuthorizationAction;
                            }
                            break;
                    }
                }
            }

            //Users rules have priority over user's roles
            List<MITEBEX_IAuthorization> users = _usersRules.ToList();
            // Same first-in-list-wins order as for roles. Any matching user rule replaces the role
            // result outright, so a "*" user rule anywhere in the list makes role rules irrelevant
            // for every identity.
            users.Reverse(); //Singola regola sulla quale applicare la precendeza per priorità

            foreach (MITEBEX_Authorization auth in users)
            {
                switch (auth.Entity)
                {
                    case "*":
                        //Caso speciale, tutti gli utenti sono  filtrati in base alla regola
                        action = auth.AuthorizationAction;
                        break;

                    case "?":
                        //Caso speciale, tutti gli utenti anonimi sono filtrati in base alla regola
                        if (identity.IsAnonymous)
                        {
                            action = auth.AuthorizationAction;
                        }
                        break;

                    //Caso base. Siamo arrivati all'utente. Ritorno un risultato relativo al record specifico
                    default:                        
                        // Exact, case-sensitive comparison. An entity such as "adm*" is compared
                        // literally, and only the entities "*" and "?" act as wildcards.
                        if (identity.Username == auth.Entity)
                        {
                            action = auth.AuthorizationAction;
                        }
                        break;                    
                }
            } //Fine analisi regole in base all'utente

            return action;
        }

        #endregion

        #region --> Come da Interfaccia MITEBEX_ICloneable <--

        /// <summary>
        /// Clona questa istanza
        /// </summary>
        /// <returns>Una nuova istanza che rappresenta una copia esatta di quella in memoria</returns>
        public object Clone()
        {
            // Rules are added to the copy in the same order, so it evaluates with the same
            // priorities.
            MITEBEX_AuthorizationSet copy = new MITEBEX_AuthorizationSet();

            //Clono tutti gli users 
            foreach (MITEBEX_Authorization rule in UsersRules)
            {
                copy.UsersRules.Add((MITEBEX_Authorization)rule.Clone());
            }

            //Clono tutti i ruoli
            foreach (MITEBEX_Authorization rule in RolesRules)
            {
                copy.RolesRules.Add((MITEBEX_Authorization)rule.Clone());
            }

            return copy;
        }

        #endregion

        #endregion

        #region --> Variabili <--

        /// <summary>
        /// These tag names are part of the saved XML. They must stay the same for
        /// SerializeIntoXmlNode and FromXmlNode and must match rule sets saved earlier.
        /// </summary>
        private const string _usersRulesTagName = "users";
        private const string _rolesRulesTagName = "roles";
        private MITEBEX_UsersAuthorizationsList _usersRules = new MITEBEX_UsersAuthorizationsList();
        private MITEBEX_RolesAuthorizationsList _rolesRules = new MITEBEX_RolesAuthorizationsList();

        #endregion
    }
}
