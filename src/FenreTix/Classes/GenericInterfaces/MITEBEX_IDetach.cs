/*
 * Declares one operation that detaches an item of type T.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IDetach<T>
    {
        void Detach(T item);
    }
}
