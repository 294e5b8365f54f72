/*
 * Declares a ShortName string that can be read and replaced.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IHasShortName
    {
        string ShortName { get; set; }
    }
}
