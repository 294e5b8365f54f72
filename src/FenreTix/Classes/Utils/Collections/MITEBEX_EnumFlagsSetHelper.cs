using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Utils.Collections
{
    /// <summary>
    /// Tests on [Flags] enum values.
    /// </summary>
    [ComVisible(true)]
    public static class MITEBEX_EnumFlagsSetHelper
    {
        /// <summary>
        /// True when every bit set in a is also set in b.
        /// </summary>
        public static bool IsAInB<TEnum>(TEnum a, TEnum b) where TEnum : struct
        {
            long bitsA = Convert.ToInt64(a);
            return (bitsA & Convert.ToInt64(b)) == bitsA;
        }
    }
}
