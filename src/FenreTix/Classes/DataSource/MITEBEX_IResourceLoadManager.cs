using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;

namespace FenreTix.Classes.DataSource
{
    /// <summary>
    /// Lists and finds the resources (files) kept beside an item.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IResourceLoadManager
    {
        MITEBEX_ICode[] GetAllResourcesCodes(MITEBEX_ICode itemCode);

        MITEBEX_ICode FindResourceByCode(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode, bool generateNewResourceCodeIfNotFound);
    }
}
