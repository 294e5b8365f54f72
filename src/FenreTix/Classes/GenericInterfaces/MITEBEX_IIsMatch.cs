/*
 * Declares a yes-or-no test applied to a value of type T.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IIsMatch<T>
    {
        bool IsMatch(T value);
    }
}
