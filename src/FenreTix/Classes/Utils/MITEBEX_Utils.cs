using System;

namespace FenreTix.Classes.Utils
{
    public static class MITEBEX_Utils
    {
        public static bool HasReadableContent(this string value)
        {
            return !String.IsNullOrWhiteSpace(value);
        }
    }
}
