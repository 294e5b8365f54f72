using System.Runtime.InteropServices;

namespace Due.Utils
{
    [ComVisible(true)]
    public static class Due_StringUtils
    {
        public const string ReturnNewLine = "\r\n";
        public const string OK = "OK";
        public const string KO = "KO";
        public const string Error = "Errore";

        /// <summary>
        /// True when the string holds at least one character that is not white space.
        /// </summary>
        public static bool HasContent(string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// The text of <paramref name="value"/>, or <paramref name="defaultValue"/> when it is null.
        /// </summary>
        public static string ToString(object value, string defaultValue)
        {
            if (value == null) return defaultValue;
            return value.ToString() ?? defaultValue;
        }
    }
}
