/*
 * Declares a Value of type T that callers can only read.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IHasValue<T>
    {
        T Value { get; }
    }
}
