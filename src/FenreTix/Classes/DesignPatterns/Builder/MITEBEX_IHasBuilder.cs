/*
 * Exposes a settable builder that produces OutputType instances through its Start and End calls.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.DesignPatterns.Builder
{
    [ComVisible(true)]
    public interface MITEBEX_IHasBuilder<OutputType>
    {
        MITEBEX_IBuilder<OutputType> Builder { get; set; }
    }
}
