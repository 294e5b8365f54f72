/*
 * Declares what callers of a provider of cached items can do: check whether a code exists, get an
 * item handler by code, or create or update an item from an XML document. Each call takes the
 * identity profile it runs for.
 */
using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.DesignPatterns.Factory;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.DesignPatterns.Provider
{
    /// <summary>
    /// A provider of cached items, as services and the metadata utilities use it
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IProvider
    {
        bool Exists(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity);

        MITEBEX_IItemHandler GetItem(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity);

        /// <summary>
        /// cacheBehaviour says whether the loaded item stays in the cache, and evaluator is the
        /// life rule that decides when its instance may be flushed.
        /// </summary>
        MITEBEX_IItemHandler GetItem(MITEBEX_ICode key, MITEBEX_CacheBehaviour cacheBehaviour, MITEBEX_IItemHandlerEvaluator evaluator, MITEBEX_IIdentityProfile identity);

        MITEBEX_IFactoryGeneratedObject CreateOrUpdateByXmlDocument(XmlDocument xmlDocument, string codeXPath, MITEBEX_IIdentityProfile identity, MITEBEX_DataSourceSaveMode saveMode);
    }
}
