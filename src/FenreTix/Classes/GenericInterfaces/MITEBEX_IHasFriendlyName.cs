/*
 * Declares a readable and writable FriendlyName, as a string or, in the generic form, as T.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IHasFriendlyName
    {
        string FriendlyName { get; set; }
    }

    [ComVisible(true)]
    public interface MITEBEX_IHasFriendlyName<T>
    {
        T FriendlyName { get; set; }
    }
}
