/*
 * Joins listing, saving and deleting of an item's resources into one interface, which MITEBEX_IDAL
 * extends.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.DataSource
{
    [ComVisible(true)]
    public interface MITEBEX_IResourceManager : MITEBEX_IResourceLoadManager, MITEBEX_IResourceSaveManager, MITEBEX_IResourceDeleteManager
    {
    }
}
