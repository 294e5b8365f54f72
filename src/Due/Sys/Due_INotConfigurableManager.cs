using System.Runtime.InteropServices;

namespace Due.Sys
{
    /// <summary>
    /// Marker of a manager that needs no settings of its own to work.
    /// </summary>
    [ComVisible(true)]
    public interface Due_INotConfigurableManager
    {
    }
}
