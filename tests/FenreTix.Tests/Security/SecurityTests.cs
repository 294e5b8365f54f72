/*
 * Checks the security layer piece by piece, with each test building its own objects. It covers
 * authorization rule sets and their export, the Rijndael XML encryption provider and its HTTP test
 * handler, and MD5 hashing. It also covers identity profiles built from a principal or a name, the
 * role subsystem, an authorization mapping evaluated against listed users, and the XML user store.
 * Role data comes from the in-memory role provider, which NewRoleSubSystem seeds with one Operator
 * member.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Xml;
using System.Xml.Serialization;
using FenreTix.Classes.Membership;
using FenreTix.Classes.Membership.Configuration;
using FenreTix.Classes.Security;
using FenreTix.Classes.Services;
using FenreTix.Classes.Utils;
using Xunit;

namespace FenreTix.Tests.Security
{
    public class SecurityTests
    {
        /// <summary>
        /// Three rules used by two tests: the Operator role is denied, every role is allowed
        /// through the * wildcard, and one named user is denied.
        /// </summary>
        private static MITEBEX_AuthorizationSet NewRules()
        {
            MITEBEX_AuthorizationSet set = new MITEBEX_AuthorizationSet();
            set.SetRoleAuthorization("Operator", MITEBEX_AuthorizationAction.Deny);
            set.SetRoleAuthorization("*", MITEBEX_AuthorizationAction.Allow);
            set.SetUserAuthorization("mario", MITEBEX_AuthorizationAction.Deny);
            return set;
        }

        [Fact]
        public void RulesEvaluateForIdentities()
        {
            MITEBEX_AuthorizationSet set = NewRules();
            // Membership in a denied role outweighs the wildcard allow that another of the user's
            // roles would give.
            Assert.Equal(MITEBEX_AuthorizationAction.Deny, set.EvaluateAuthorization(new MITEBEX_IdentityProfile("luigi", new[] { "Guest", "Operator" })));
            Assert.Equal(MITEBEX_AuthorizationAction.Allow, set.EvaluateAuthorization(new MITEBEX_IdentityProfile("anna", new[] { "Guest" })));
            // A user-level deny beats the role-level wildcard allow.
            Assert.Equal(MITEBEX_AuthorizationAction.Deny, set.EvaluateAuthorization(new MITEBEX_IdentityProfile("mario", new[] { "Guest" })));
            set.SetUserAuthorization("*", MITEBEX_AuthorizationAction.Deny);
            Assert.Equal(MITEBEX_AuthorizationAction.Deny, set.EvaluateAuthorization(new MITEBEX_IdentityProfile("anna", new[] { "Guest" })));
            // Even with a wildcard user deny in place, members of the administrators role and the
            // super administrator still evaluate to Allow.
            Assert.Equal(MITEBEX_AuthorizationAction.Allow, set.EvaluateAuthorization(new MITEBEX_IdentityProfile("mario", new[] { MITEBEX_IdentityProfile.RoleAdministrators })));
            Assert.Equal(MITEBEX_AuthorizationAction.Allow, set.EvaluateAuthorization(MITEBEX_IdentityProfile.CreateSuperAdministrator()));
        }

        [Fact]
        public void AnonymousRuleFlagSettersAndClone()
        {
            MITEBEX_AuthorizationSet set = new MITEBEX_AuthorizationSet();
            // With the false flag, the second call leaves the first rule in place, so an identity
            // with an empty user name stays denied.
            set.EnsureAnonymousUserAuthorization(MITEBEX_AuthorizationAction.Deny, false);
            set.EnsureAnonymousUserAuthorization(MITEBEX_AuthorizationAction.Allow, false);
            Assert.Equal(MITEBEX_AuthorizationAction.Deny, set.EvaluateAuthorization(new MITEBEX_IdentityProfile(string.Empty, new string[0])));
            // A named user with no roles matches no rule here and evaluates to Allow.
            Assert.Equal(MITEBEX_AuthorizationAction.Allow, set.EvaluateAuthorization(new MITEBEX_IdentityProfile("anna", new string[0])));

            // The flags (false, true, false) give a denied role, while the combination (true,
            // true, false) used below is refused.
            set.SetRoleAuthorization("Operator", false, true, false);
            Assert.True(set.IsRoleDenied("Operator"));
            Assert.Throws<MITEBEX_InvalidOperationException>(() => set.SetUserAuthorization("anna", true, true, false));
            // The clone keeps the Operator deny rule and evaluates it on its own.
            MITEBEX_AuthorizationSet copy = (MITEBEX_AuthorizationSet)set.Clone();
            Assert.Equal(MITEBEX_AuthorizationAction.Deny, copy.EvaluateAuthorization(new MITEBEX_IdentityProfile("luigi", new[] { "Operator" })));
        }

        [Fact]
        public void RulesExportAsDataSetsAndXmlAndLoadBack()
        {
            MITEBEX_AuthorizationSet set = NewRules();
            DataTable roles = set.GetAllRolesAuthorizationsDataSet().Tables[0];
            // Rows keep the order in which the role rules were added, and the Entity column holds
            // the role name.
            Assert.Equal(new[] { "Operator", "*" }, roles.Rows.Cast<DataRow>().Select(r => (string)r["Entity"]));
            Assert.Equal(MITEBEX_AuthorizationAction.Deny, (MITEBEX_AuthorizationAction)set.GetAllUsersAuthorizationsDataSet().Tables[0].Rows[0]["AuthorizationAction"]);

            MITEBEX_AuthorizationSet loaded = new MITEBEX_AuthorizationSet();
            // A round trip through the XML document restores both user and role rules; both role
            // rules come back.
            loaded.SetAuthorizationRulesXmlDocument(set.GetAuthorizationRulesXmlDocument());
            Assert.Equal(MITEBEX_AuthorizationAction.Deny, loaded.GetUserAuthorization("mario"));
            Assert.Equal(MITEBEX_AuthorizationAction.Deny, loaded.EvaluateAuthorization(new MITEBEX_IdentityProfile("luigi", new[] { "Operator" })));
            Assert.Equal(2, loaded.RolesRules.Count);
        }

        [Fact]
        public void RijndaelEncryptsAndDecryptsElementAndDocument()
        {
            MITEBEX_EncryptionProvider provider = new MITEBEX_RijndaelEncryptionProvider();
            MITEBEX_EncryptionDecryptionKeyPair keys = provider.GetNewRandomKeyPair();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<root><secret>pin 1234</secret><open>visible</open></root>");

            // Only the node chosen by the XPath is encrypted. The sibling element stays readable,
            // and decrypting restores the document exactly.
            XmlDocument enc = provider.GetEncryptedDom(doc, "/root/secret", keys.GetEncryptionKey());
            Assert.DoesNotContain("pin 1234", enc.OuterXml);
            Assert.Contains("visible", enc.OuterXml);
            Assert.Equal(doc.OuterXml, provider.GetDecryptedDom(enc, keys.GetDecryptionKey()).OuterXml);

            // Encrypt changes the document in place, so a clone is encrypted to keep the original
            // for comparison.
            XmlDocument whole = (XmlDocument)doc.Clone();
            // An empty path encrypts the whole document, leaving an XML Encryption EncryptedData
            // element as the root.
            provider.Encrypt(whole, string.Empty, keys.GetEncryptionKey());
            Assert.Equal("EncryptedData", whole.DocumentElement.LocalName);
            provider.Decrypt(whole, keys.GetDecryptionKey());
            Assert.Equal(doc.OuterXml, whole.OuterXml);
        }

        [Fact]
        public void EncryptionTestHandlerAnswersOk()
        {
            StringWriter output = new StringWriter();
            // SimpleWorkerRequest gives a working HttpContext whose response body is written into
            // the StringWriter.
            HttpContext context = new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), "encryptionTest.axd", string.Empty, output));
            new MITEBEX_RijndaelEncryptionTestHandler().ProcessRequest(context);
            // Flushing pushes the buffered response into the writer before its text is read.
            context.Response.Flush();
            Assert.Equal("text/plain", context.Response.ContentType);
            Assert.Equal("OK", output.ToString());
        }

        [Fact]
        public void Md5OfStringBytesAndFile()
        {
            MITEBEX_HashServiceMD5 md5 = new MITEBEX_HashServiceMD5(new MITEBEX_RootService());
            // The string, byte and file routes must all produce this same lowercase hex digest for
            // the same three ASCII characters.
            const string abc = "900150983cd24fb0d6963f7d28e17f72";
            Assert.Equal(abc, md5.GetHashedString("abc"));
            Assert.Equal(abc, md5.GetBytesHash(Encoding.UTF8.GetBytes("abc")));
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "abc");
            Assert.Equal(abc, md5.GetFileHash(file));
            File.Delete(file);
            // Once the file is gone, the file hash comes back null rather than throwing.
            Assert.Null(md5.GetFileHash(file));
        }

        /// <summary>
        /// Seeds the provider with an Operator role holding one user before the subsystem wraps it;
        /// tests add further roles on top.
        /// </summary>
        private static MITEBEX_RoleSubSystem NewRoleSubSystem(MITEBEX_IService parent, InMemoryRoleProvider provider)
        {
            provider.CreateRole("Operator");
            provider.AddUsersToRoles(new[] { "luigi" }, new[] { "Operator" });
            return new MITEBEX_RoleSubSystem(parent, provider);
        }

        [Fact]
        public void IdentityProfileFromPrincipalAndUserName()
        {
            MITEBEX_RootService root = new MITEBEX_RootService();
            MITEBEX_RoleSubSystem roles = NewRoleSubSystem(root, new InMemoryRoleProvider());
            root.Attach(roles);

            IPrincipal principal = new GenericPrincipal(new GenericIdentity("luigi"), new string[0]);
            // The principal carries no roles, so the Operator role in the profile comes from the
            // role subsystem attached to the root.
            MITEBEX_IIdentityProfile fromPrincipal = MITEBEX_IdentityProfileFactory.GetNewInstance(principal, root, true);
            Assert.Equal("luigi", fromPrincipal.Username);
            Assert.Equal(new[] { "Operator" }, fromPrincipal.Roles);

            // A user unknown to the role provider still gets a profile, with an empty role list.
            MITEBEX_IIdentityProfile fromName = MITEBEX_IdentityProfileFactory.GetNewInstance("anna", (MITEBEX_IRoleSubSystem)roles, true);
            Assert.Equal("anna", fromName.Username);
            Assert.Empty(fromName.Roles);
            // An empty user name with the last flag false produces no profile at all.
            Assert.Null(MITEBEX_IdentityProfileFactory.GetNewInstance("", roles, false));
        }

        [Fact]
        public void RoleSubSystemManagesRoles()
        {
            MITEBEX_RoleSubSystem roles = NewRoleSubSystem(new MITEBEX_RootService(), new InMemoryRoleProvider());
            roles.CreateRole("Cassa");
            roles.CreateRole(MITEBEX_IdentityProfile.RoleAdministrators);
            // Unknown role names are skipped and the call still returns true. The user ends up in
            // only the existing Cassa role, and the former Operator membership is dropped.
            Assert.True(roles.UpdateUserRoles("luigi", new[] { "Cassa", "Missing" }));
            Assert.Equal(new[] { "Cassa" }, roles.GetRolesForUser("luigi"));

            roles.DeleteRole("Operator");
            // The administrators role cannot be deleted: the attempt throws an argument exception,
            // while deleting Operator just before succeeds.
            Assert.Throws<MITEBEX_ArgumentException>(() => roles.DeleteRole(MITEBEX_IdentityProfile.RoleAdministrators));
            Assert.Equal(new[] { "Cassa", MITEBEX_IdentityProfile.RoleAdministrators }, roles.GetAllRolesDataSet().Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["roleName"]));
        }

        [Fact]
        public void MappingListsAllowedUsers()
        {
            MITEBEX_RootService root = new MITEBEX_RootService();
            MITEBEX_AuthorizationSet rules = new MITEBEX_AuthorizationSet();
            rules.SetRoleAuthorization("Operator", MITEBEX_AuthorizationAction.Deny);
            // The mapping looks rules up by the key print, which the evaluator is given below
            // together with the search string I.
            MITEBEX_AuthorizationMapping mapping = new MITEBEX_AuthorizationMapping { { "print", rules } };
            MITEBEX_MembershipAuthorizationEvaluator evaluator = new MITEBEX_MembershipAuthorizationEvaluator(
                new MITEBEX_MembershipSubSystem(root, new ListedUsersMembershipProvider("mario", "luigi", "anna")),
                NewRoleSubSystem(root, new InMemoryRoleProvider()), mapping, "print", "I");

            // Two of the three listed users come back, in listing order. Column 0 holds the name
            // and column 1 the action the print rules give, Deny for the Operator member and Allow
            // for the other.
            DataTable table = evaluator.FindAuthorizedMappingDataSetBySearchString().Tables[0];
            Assert.Equal(new[] { "mario", "luigi" }, table.Rows.Cast<DataRow>().Select(r => (string)r[0]));
            Assert.Equal(new[] { "Allow", "Deny" }, table.Rows.Cast<DataRow>().Select(r => ((MITEBEX_AuthorizationAction)r[1]).ToString()));
        }

        [Fact]
        public void XmlUserStoreFindsUsers()
        {
            string file = Path.Combine(Path.GetTempPath(), "issue9users-" + Guid.NewGuid() + ".xml");
            MITEBEX_XmlUser anna = new MITEBEX_XmlUser { UserKey = Guid.NewGuid(), UserName = "anna", Email = "anna@example.com" };
            // The user list is written with XmlSerializer; one entry carries only a user name.
            using (FileStream s = File.Create(file))
                new XmlSerializer(typeof(List<MITEBEX_XmlUser>)).Serialize(s, new List<MITEBEX_XmlUser> { new MITEBEX_XmlUser { UserName = "mario" }, anna });

            MITEBEX_XmlUserStore store = MITEBEX_XmlUserStore.GetStore(file);
            // GetStore returns the same instance for the same file path.
            Assert.Same(store, MITEBEX_XmlUserStore.GetStore(file));
            Assert.Equal("anna", store.GetUserByEmail("anna@example.com").UserName);
            Assert.Equal("anna", store.GetUserByKey(anna.UserKey).UserName);
            Assert.Equal(anna.UserKey, store.GetUserByName("anna").UserKey);
            // Name lookup is case-sensitive, so a differently cased name finds nothing.
            Assert.Null(store.GetUserByName("Anna"));
            File.Delete(file);
        }
    }
}
