using System.Runtime.InteropServices;
using System.Web;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// A HttpHandler to be used to test an instance of <see cref="MITEBEX_RijndaelEncryptionProvider"/>
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_RijndaelEncryptionTestHandler : MITEBEX_EncryptionTestHandler
    {
        #region MITEBEX_EncryptionTestHandler Members

        /// <summary>
        /// Returns an instance of <see cref="MITEBEX_EncryptionProvider"/>
        /// </summary>
        /// <returns>An instance of <see cref="MITEBEX_EncryptionProvider"/></returns>
        protected override MITEBEX_EncryptionProvider GetEncryptionProvider()
        {
            // Supplies the Rijndael provider through the generic factory, so the base handler's
            // round trip exercises that implementation.
            return MITEBEX_EncryptionProvider.GetNewProviderInstance<MITEBEX_RijndaelEncryptionProvider>();
        }

        #endregion
    }
}
