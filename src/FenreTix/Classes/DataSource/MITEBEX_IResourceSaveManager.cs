/*
 * Stores a resource's content, given as a memory stream, beside an item named by code and returns
 * an array of codes.
 */
using System.Runtime.InteropServices;
using System.IO;
using FenreTix.Classes.Codes;

namespace FenreTix.Classes.DataSource
{
    [ComVisible(true)]
    public interface MITEBEX_IResourceSaveManager
    {
        MITEBEX_ICode[] SaveResource(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode, MemoryStream resourceContent);
    }
}
