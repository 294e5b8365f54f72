using System.Runtime.InteropServices;

namespace FenreTix.Classes.Services
{
    /// <summary>
    /// Finds a service of the service tree, by type or by code value.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IServiceProvider
    {
        T FindService<T>() where T : class;

        MITEBEX_IService FindService(string codeValue);
    }
}
