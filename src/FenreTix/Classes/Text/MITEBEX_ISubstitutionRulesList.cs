/*
 * An ordered list of substitution rules applied together through Apply, and buildable from one
 * string split into rules and then into tokens.
 */
using System.Runtime.InteropServices;
using FenreTix.Classes.GenericInterfaces;

namespace FenreTix.Classes.Text {
    [ComVisible(true)]
    public interface MITEBEX_ISubstitutionRulesList : System.Collections.Generic.IList<MITEBEX_ISubstitutionRule> {
        string Apply(string src);
        void Initialize(string rulesStr, string rulesSplitter, string ruleTokenizer);
    }
}
