/*
 * Wraps a MITEBEX_Provider as a node of the service tree, so it can be reached as a service and
 * through MITEBEX_IProvider. Every interface member passes its arguments unchanged to the wrapped
 * provider, so caching, identity handling and errors are the provider's own. The service adds only
 * the parent link and a fixed name.
 */
using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.DesignPatterns.Factory;
using FenreTix.Classes.Security;
using FenreTix.Classes.Services;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.DesignPatterns.Provider
{
    /// <summary>
    /// Publishes a <see cref="MITEBEX_Provider"/> as a service, so it can be found by key
    /// (e.g. by the dynamic metadata utilities or the system core contacts)
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_ProviderService : MITEBEX_Service, MITEBEX_IProvider
    {
        public MITEBEX_ProviderService(MITEBEX_IService parent, MITEBEX_Provider provider)
            : base(parent)
        {
            // The base constructor has already run with parent by the time this check runs. The
            // check keeps every forwarding member from calling through a null Provider.
            if (provider == null)
            {
                throw new MITEBEX_ArgumentNullException(930L, "provider", "Cannot publish a null provider");
            }
            Provider = provider;
        }

        /// <summary>
        /// Only the constructor sets this, so a service stays bound to one provider.
        /// </summary>
        public MITEBEX_Provider Provider { get; private set; }

        public override string Name
        {
            // The name is the same for every instance, so it does not tell two provider services
            // apart.
            get { return "Items provider"; }
        }

        public bool Exists(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            return Provider.Exists(key, identity);
        }

        public MITEBEX_IItemHandler GetItem(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            return Provider.GetItem(key, identity);
        }

        public MITEBEX_IItemHandler GetItem(MITEBEX_ICode key, MITEBEX_CacheBehaviour cacheBehaviour, MITEBEX_IItemHandlerEvaluator evaluator, MITEBEX_IIdentityProfile identity)
        {
            return Provider.GetItem(key, cacheBehaviour, evaluator, identity);
        }

        public MITEBEX_IFactoryGeneratedObject CreateOrUpdateByXmlDocument(XmlDocument xmlDocument, string codeXPath, MITEBEX_IIdentityProfile identity, MITEBEX_DataSourceSaveMode saveMode)
        {
            return Provider.CreateOrUpdateByXmlDocument(xmlDocument, codeXPath, identity, saveMode);
        }
    }
}
