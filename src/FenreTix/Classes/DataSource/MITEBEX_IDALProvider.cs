using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Security;
using FenreTix.Classes.Services;

namespace FenreTix.Classes.DataSource
{
    /// <summary>
    /// The service that holds the DALs by code.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IDALProvider : MITEBEX_IService
    {
        MITEBEX_IDAL GetItem(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity);

        void AddItem(MITEBEX_IDAL item);

        int Count { get; }

        string[] GetKeys();
    }
}
