/*
 * Declares a Description of type T that callers can only read.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IHasDescription_Get<T>
    {
        T Description { get; }
    }
}
