/*
 * Declares a Value of type T that can be read and replaced.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IHasValueGetSet<T>
    {
        T Value { get; set; }
    }
}
