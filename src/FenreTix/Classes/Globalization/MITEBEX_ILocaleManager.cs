using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Globalization
{
    /// <summary>
    /// Gives the localized resources of one assembly for the current culture.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_ILocaleManager
    {
        Assembly SourceAssembly { get; }
        string CurrentCultureName { get; }
        string CurrentCultureNativeName { get; }
        /// <summary>
        /// Returns the resource with the given id for the current culture, or null when missing
        /// </summary>
        object GetLocalizedObject(string id);
        bool SetCurrentCulture(CultureInfo c);
        bool SetCurrentCulture(string cultureName);
    }
}
