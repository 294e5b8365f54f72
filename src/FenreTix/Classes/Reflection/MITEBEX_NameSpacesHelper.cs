using System.Runtime.InteropServices;

namespace FenreTix.Classes.Reflection
{
    /// <summary>
    /// Splits a type full name (e.g. "Data.MITEBEX_MyType") into namespace and class name.
    /// </summary>
    [ComVisible(true)]
    public static class MITEBEX_NameSpacesHelper
    {
        /// <summary>
        /// Restituisce il namespace di un FullName, cioè la parte prima dell'ultimo punto (vuota se manca)
        /// </summary>
        public static string getNameSpaceDaFullName(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
                return string.Empty;
            int i = fullName.LastIndexOf('.');
            return i < 0 ? string.Empty : fullName.Substring(0, i);
        }

        /// <summary>
        /// Restituisce il nome locale della classe di un FullName, cioè la parte dopo l'ultimo punto
        /// </summary>
        public static string getNomeLocaleClasseDaFullName(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
                return string.Empty;
            return fullName.Substring(fullName.LastIndexOf('.') + 1);
        }
    }
}
