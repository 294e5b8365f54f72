using System.Runtime.InteropServices;
using Due.Sys;

namespace Due.Data
{
    /// <summary>
    /// Base of the managers that provide data.
    /// </summary>
    [ComVisible(true)]
    public abstract class Due_BaseDataManager : Due_BaseManager
    {
    }
}
