/*
 * Declares one operation that attaches an item of type T.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IAttach<T>
    {
        void Attach(T item);
    }
}
