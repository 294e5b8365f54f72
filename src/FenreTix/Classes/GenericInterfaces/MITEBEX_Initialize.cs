/*
 * Declares an initialization from a value of type T, run for an identity profile.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_Initialize<T>
    {
        void Initialize(T value, FenreTix.Classes.Security.MITEBEX_IIdentityProfile identity);
    }
}
