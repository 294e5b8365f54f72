/*
 * Declares a ShortDescription string that can be read and replaced.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IHasShortDescription
    {
        string ShortDescription { get; set; }
    }
}
