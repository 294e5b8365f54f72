using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Text
{
    /// <summary>
    /// Replaces every occurrence of Before with After.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_SubstitutionRule : MITEBEX_ISubstitutionRule
    {
        public MITEBEX_SubstitutionRule(string before, string after)
        {
            Before = before;
            After = after;
        }

        public String Before { get; set; }

        public String After { get; set; }

        public Boolean TreatNullInputAsEmptyString { get; set; }

        /// <summary>
        /// A null source stays null, or becomes empty when TreatNullInputAsEmptyString is set; an
        /// empty Before changes nothing.
        /// </summary>
        public String Apply(string src)
        {
            if (src == null)
                return TreatNullInputAsEmptyString ? string.Empty : null;
            if (string.IsNullOrEmpty(Before))
                return src;
            return src.Replace(Before, After ?? string.Empty);
        }
    }
}
