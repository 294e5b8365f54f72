/*
 * Numbers the error codes of the core and of plugin loading as consecutive long values.
 */
namespace FenreTix.Classes.SystemCore
{
    /// <summary>
    /// Error codes of the application core and of its plugins loading.
    /// </summary>
    public enum ErrorCodes : long
    {
        /// <summary>
        /// The first value is 1400 and each following member adds one, so PluginAttachingException
        /// is 1413. Inserting a member here shifts every value after it.
        /// </summary>
        SystemCoreInvalidApplicationAssembly = 1400,
        SystemCoreProductDeveloperContactsServiceNotFound,
        SystemCoreProductTechSupportContactsServiceNotFound,
        SystemCoreProductResellerContactsServiceNotFound,
        SystemCoreProductCustomerContactsServiceNotFound,
        SystemCoreProductDeveloperNotFound,
        SystemCoreProductTechSupportNotFound,
        SystemCoreProductResellerNotFound,
        SystemCoreProductCustomerNotFound,
        SystemCoreInvalidXMLNode,
        SystemCoreInitializationException,
        PluginTypeNotFound,
        PluginConstructorNotFound,
        PluginAttachingException
    }
}
