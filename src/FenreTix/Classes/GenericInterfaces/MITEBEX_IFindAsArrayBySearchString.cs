/*
 * Declares a text search that returns matching T items as an array, for an identity.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IFindAsArrayBySearchString<T>
    {
        T[] FindAsArrayBySearchString(string searchString, FenreTix.Classes.Security.MITEBEX_IIdentityProfile identity);
    }
}
