using System.Runtime.InteropServices;

namespace Due.Utils
{
    [ComVisible(true)]
    public enum Due_UXMode
    {
        Simple,
        Advanced
    }
}
