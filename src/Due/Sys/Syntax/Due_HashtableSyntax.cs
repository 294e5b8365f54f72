/*
 * Lets any Hashtable call SafeGet as an extension method, passing the table, key and default
 * straight on to Due_HashtableUtils.SafeGet.
 */
using System.Collections;
using System.Runtime.InteropServices;
using Due.Utils;

namespace Due.Sys.Syntax
{
    /// <summary>
    /// Extension form of <see cref="Due_HashtableUtils"/>: <c>parameters.SafeGet&lt;T&gt;(key, default)</c>.
    /// </summary>
    [ComVisible(true)]
    public static class Due_HashtableSyntax
    {
        /// <summary>
        /// T is inferred from defValue, so a default of 0 asks for an int and false asks for a
        /// bool.
        /// </summary>
        public static T SafeGet<T>(this Hashtable ht, string key, T defValue)
        {
            return Due_HashtableUtils.SafeGet(ht, key, defValue);
        }
    }
}
