using System.Runtime.InteropServices;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// Container of XML that is kept encrypted by the encryption provider it is created with.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_EncryptedXmlContainer
    {
        private readonly MITEBEX_EncryptionProvider _provider;

        public MITEBEX_EncryptedXmlContainer(MITEBEX_EncryptionProvider provider)
        {
            this._provider = provider;
        }
    }
}
