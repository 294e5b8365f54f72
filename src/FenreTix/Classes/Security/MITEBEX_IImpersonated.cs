using System.Runtime.InteropServices;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// An object acting on behalf of an identity.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IImpersonated
    {
        MITEBEX_IIdentityProfile Identity { get; }
    }
}
