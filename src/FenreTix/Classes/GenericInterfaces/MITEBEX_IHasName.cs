/*
 * Declares a readable and writable Name, as a string or, in the generic form, as T.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IHasName
    {
        string Name { get; set; }
    }

    [ComVisible(true)]
    public interface MITEBEX_IHasName<T>
    {
        T Name { get; set; }
    }
}
