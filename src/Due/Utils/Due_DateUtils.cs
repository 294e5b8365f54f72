using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Due.Utils
{
    [ComVisible(true)]
    public static class Due_DateUtils
    {
        /// <summary>
        /// yyyyMMdd.
        /// </summary>
        public static string GetCompactReverseDate(DateTime date)
        {
            return date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// yyyyMMddHHmmss.
        /// </summary>
        public static string GetCompactReverseDateTime(DateTime date)
        {
            return date.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }
    }
}
