using System.Runtime.InteropServices;

namespace FenreTix.Classes.Business
{
    /// <summary>
    /// Who last updated an item and when
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_ILastUpdateDescriptor : MITEBEX_IActionDescriptor
    {
    }
}
