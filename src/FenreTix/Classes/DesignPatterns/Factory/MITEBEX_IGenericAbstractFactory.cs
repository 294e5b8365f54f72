using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.DesignPatterns.Factory
{
    /// <summary>
    /// A factory that returns the item mapped to a key
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IGenericAbstractFactory<T>
    {
        T GetItem(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity);
    }
}
