/*
 * Removes one resource kept beside an item, with both the item and the resource named by code.
 */
using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;

namespace FenreTix.Classes.DataSource
{
    [ComVisible(true)]
    public interface MITEBEX_IResourceDeleteManager
    {
        void DeleteResource(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode);
    }
}
