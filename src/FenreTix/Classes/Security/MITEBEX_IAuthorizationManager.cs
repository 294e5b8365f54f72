using System.Runtime.InteropServices;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// The authorization manager a data source answers to (MITEBEX_IHasAuthorizationManager).
    /// No member is called yet: the data sources return none.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IAuthorizationManager
    {
    }
}
