/*
 * Static helpers shared by the library: lenient conversions that return a default instead of
 * throwing, string search and formatting, small collection helpers, a strictly increasing
 * timestamp, and folder creation before a file write. The int, long, bool and empty-string
 * conversions all go through SafeCastToString, so null, DBNull and XML nodes are treated alike by
 * every one of them. The only shared state is the last timestamp handed out, guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace FenreTix.Classes.Utils
{
    public static class MITEBEX_Utils
    {
        /// <summary>
        /// Culture name under which culture-keyed bags keep their default value.
        /// </summary>
        public const string DEFAULT_CULTURE_NAME = "default";

        /// <summary>
        /// How GetSimpleParameterValue joins a label to its value.
        /// </summary>
        public enum MITEBEX_ParameterValuePairStyle
        {
            ColonSymbol,
            EqualSymbol
        }

        /// <summary>
        /// Guards _lastUniqueTicks so that two threads cannot both read the same last value and
        /// return equal ticks.
        /// </summary>
        private static readonly object _uniqueDateTimeLock = new object();
        /// <summary>
        /// Ticks of the last DateTime returned by GetNewUniqueDateTime. It starts at zero, so the
        /// first call returns the current time unchanged.
        /// </summary>
        private static long _lastUniqueTicks;

        public static bool HasReadableContent(this string value)
        {
            // Null, "" and "   " all give false; any non-whitespace character gives true.
            return !String.IsNullOrWhiteSpace(value);
        }

        #region safe casts

        /// <summary>
        /// Null gives an empty string; a node gives its text.
        /// </summary>
        public static string SafeCastToString(this object value)
        {
            return SafeCastToString(value, string.Empty);
        }

        public static string SafeCastToString(this object value, string defaultIfNull)
        {
            // DBNull is handled like null, so a value read from a data row also falls back to the
            // default.
            if (value == null || value is DBNull) { return defaultIfNull; }
            XmlNode node = value as XmlNode;
            if (node != null) { return node.InnerText; }
            return value.ToString();
        }

        public static string SafeCastToStringIfEmptyOrNull(object value, string defaultValue)
        {
            // Passing null as the fallback lets a null value and an empty text both end up as
            // defaultValue.
            string s = SafeCastToString(value, null);
            return String.IsNullOrEmpty(s) ? defaultValue : s;
        }

        public static int SafeCastToInt32(object value, int defaultValue)
        {
            int result;
            // The text is trimmed before parsing, so " 42 " gives 42. A text that does not parse,
            // or lies outside the Int32 range, gives defaultValue.
            return value != null && int.TryParse(SafeCastToString(value).Trim(), out result) ? result : defaultValue;
        }

        public static long SafeCastToLong(object value, long defaultValue)
        {
            long result;
            return value != null && long.TryParse(SafeCastToString(value).Trim(), out result) ? result : defaultValue;
        }

        public static bool SafeCastToBool(object value, bool defaultValue)
        {
            // A boxed bool is returned as it is. Otherwise "true" or "False" parse through
            // bool.TryParse, and " 1 " and "0" are also accepted after trimming. Null becomes ""
            // and gives defaultValue.
            if (value is bool) { return (bool)value; }
            string s = SafeCastToString(value).Trim();
            bool result;
            if (bool.TryParse(s, out result)) { return result; }
            if (s == "1") { return true; }
            if (s == "0") { return false; }
            return defaultValue;
        }

        #endregion

        #region strings

        public static bool IsPositiveLong(string value)
        {
            long result;
            // NumberStyles.None rejects signs, spaces and separators, so "+5", " 5" and "-3" are
            // all false. "0" parses but fails the greater-than-zero check.
            return value != null && long.TryParse(value, System.Globalization.NumberStyles.None, null, out result) && result > 0;
        }

        public static string GetFirstNotEmptyAndNotNullString(params string[] values)
        {
            return GetFirstNotEmptyAndNotNullString((IEnumerable<string>)values);
        }

        public static string GetFirstNotEmptyAndNotNullString(IEnumerable<string> values)
        {
            if (values == null) { return null; }
            // Only null and empty strings are skipped, so a whitespace-only " " is returned. No
            // match, or a null sequence, gives null.
            return values.FirstOrDefault(s => !String.IsNullOrEmpty(s));
        }

        public static string GetCSV<T>(IEnumerable<T> items)
        {
            return GetCSV<T>(items, ",");
        }

        public static string GetCSV<T>(IEnumerable<T> items, string separator)
        {
            if (items == null) { return string.Empty; }
            // Each item goes through SafeCastToString, so a null item becomes an empty field: for
            // example, [1, null, 3] gives "1,,3".
            return String.Join(separator, items.Select(i => SafeCastToString(i)));
        }

        /// <summary>
        /// Counts the occurrences of what inside text, without overlapping.
        /// </summary>
        public static int NumberOfOccurrences(string text, string what, bool caseSensitive)
        {
            if (String.IsNullOrEmpty(text) || String.IsNullOrEmpty(what)) { return 0; }
            StringComparison sc = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            int count = 0;
            int index = text.IndexOf(what, 0, sc);
            while (index >= 0)
            {
                count++;
                // The search resumes after the whole match, so "aaaa" holds "aa" twice, not three
                // times.
                index = text.IndexOf(what, index + what.Length, sc);
            }
            return count;
        }

        /// <summary>
        /// The search rule of the lists and bags: text holds searchString, ignoring case.
        /// </summary>
        public static bool ContainsIgnoreCase(string text, string searchString)
        {
            // A null text gives false. The comparison uses the invariant culture with case
            // ignored, not an ordinal comparison.
            return text != null && text.IndexOf(searchString, StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Trims every item in place; null items stay null.
        /// </summary>
        public static void SafeTrim(string[] values)
        {
            if (values == null) { return; }
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != null) { values[i] = values[i].Trim(); }
            }
        }

        /// <summary>
        /// Formats one "label: value" line, indented by indentLevel tabs.
        /// </summary>
        public static string GetSimpleParameterValue(string label, string value, int indentLevel, bool skipIfEmpty, bool appendNewLine, MITEBEX_ParameterValuePairStyle style)
        {
            if (skipIfEmpty && String.IsNullOrEmpty(value)) { return string.Empty; }
            string separator = style == MITEBEX_ParameterValuePairStyle.ColonSymbol ? ": " : " = ";
            // A negative indent is clamped to zero. For example, label "Port", value "9", level 2
            // and ColonSymbol give "\t\tPort: 9".
            string result = new string('\t', Math.Max(0, indentLevel)) + label + separator + value;
            return appendNewLine ? result + System.Environment.NewLine : result;
        }

        #endregion

        #region collections

        /// <summary>
        /// The rule of the lists and bags that check their items by reflection: an item is
        /// invalid only when it has a bool IsValid property that reads false.
        /// </summary>
        public static bool IsValidByReflection(object item)
        {
            // Only a public property named IsValid that returns bool is consulted, and an item
            // without one counts as valid. The item must not be null, since GetType is called on
            // it.
            PropertyInfo isValid = item.GetType().GetProperty("IsValid", typeof(bool));
            return isValid == null || (bool)isValid.GetValue(item, null);
        }

        public static int CountTrueValues(bool[] values)
        {
            return values == null ? 0 : values.Count(b => b);
        }

        public static T[] Concat<T>(IEnumerable<T>[] sources)
        {
            List<T> result = new List<T>();
            // A null array gives an empty array and null entries inside it are skipped, so the
            // result is never null.
            if (sources == null) { return result.ToArray(); }
            foreach (IEnumerable<T> source in sources)
            {
                if (source != null) { result.AddRange(source); }
            }
            return result.ToArray();
        }

        #endregion

        #region time and files

        /// <summary>
        /// Returns now, or one tick after the last value returned, so two calls never give the same
        /// value.
        /// </summary>
        public static DateTime GetNewUniqueDateTime()
        {
            lock (_uniqueDateTimeLock)
            {
                // If the clock has not moved, or has gone back, since the last call, the last
                // value plus one is used instead: two calls at tick 1000 return 1000 and 1001.
                long ticks = DateTime.Now.Ticks;
                if (ticks <= _lastUniqueTicks) { ticks = _lastUniqueTicks + 1; }
                _lastUniqueTicks = ticks;
                return new DateTime(ticks);
            }
        }

        public static void EnsureFolderForFile(string filePath)
        {
            // GetFullPath comes first, so a bare file name such as "a.xml" resolves to the current
            // directory. A path at a drive root yields no folder name and nothing is created.
            string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!String.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        #endregion
    }
}
