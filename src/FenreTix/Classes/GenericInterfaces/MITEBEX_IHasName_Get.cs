/*
 * Declares a read-only Name, as a string or, in the generic form, as T.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IHasName_Get
    {
        string Name { get; }
    }

    [ComVisible(true)]
    public interface MITEBEX_IHasName_Get<T>
    {
        T Name { get; }
    }
}
