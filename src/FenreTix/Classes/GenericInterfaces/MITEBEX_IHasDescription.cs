/*
 * Declares a readable and writable Description, as a string or, in the generic form, as T.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IHasDescription
    {
        string Description { get; set; }
    }

    [ComVisible(true)]
    public interface MITEBEX_IHasDescription<T>
    {
        T Description { get; set; }
    }
}
