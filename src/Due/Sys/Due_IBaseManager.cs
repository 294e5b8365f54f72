using System.Runtime.InteropServices;

namespace Due.Sys
{
    /// <summary>
    /// Marker of every manager that Due_ManagersPool hands out.
    /// </summary>
    [ComVisible(true)]
    public interface Due_IBaseManager
    {
    }
}
