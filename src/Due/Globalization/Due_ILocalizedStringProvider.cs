using System.Runtime.InteropServices;

namespace Due.Globalization
{
    /// <summary>
    /// Marker of the components whose texts are localized.
    /// </summary>
    [ComVisible(true)]
    public interface Due_ILocalizedStringProvider
    {
    }
}
