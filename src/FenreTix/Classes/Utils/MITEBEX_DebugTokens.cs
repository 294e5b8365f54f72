/*
 * Constants that name error codes by their own number.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Utils
{
    /// <summary>
    /// Error codes named by their number.
    /// </summary>
    [ComVisible(true)]
    public static class MITEBEX_DebugTokens
    {
        /// <summary>
        /// Each constant equals the number in its name, so Token1246 is 1246; the values are not
        /// consecutive.
        /// </summary>
        public const long Token1246 = 1246;
        public const long Token1255 = 1255;
        public const long Token1274 = 1274;
        public const long Token1275 = 1275;
        public const long Token1278 = 1278;
        public const long Token1279 = 1279;
    }
}
