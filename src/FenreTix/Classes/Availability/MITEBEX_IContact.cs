using System.Runtime.InteropServices;

namespace FenreTix.Classes.Availability
{
    /// <summary>
    /// A contact (developer, tech support, reseller or customer) that the contacts service provides.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IContact
    {
    }
}
