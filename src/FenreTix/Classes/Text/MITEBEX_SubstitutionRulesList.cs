using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Text
{
    /// <summary>
    /// Rules applied in list order, each to the output of the one before.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_SubstitutionRulesList : List<MITEBEX_ISubstitutionRule>, MITEBEX_ISubstitutionRulesList
    {
        public string Apply(string src)
        {
            foreach (MITEBEX_ISubstitutionRule rule in this)
            {
                src = rule.Apply(src);
            }
            return src;
        }

        /// <summary>
        /// Replaces the rules: "a=b;c=d" with splitter ";" and tokenizer "=" gives a→b and c→d.
        /// A rule with no tokenizer removes its text.
        /// </summary>
        public void Initialize(string rulesStr, string rulesSplitter, string ruleTokenizer)
        {
            Clear();
            if (string.IsNullOrEmpty(rulesStr))
                return;

            foreach (string rule in rulesStr.Split(new string[] { rulesSplitter }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] tokens = rule.Split(new string[] { ruleTokenizer }, 2, StringSplitOptions.None);
                Add(new MITEBEX_SubstitutionRule(tokens[0], tokens.Length > 1 ? tokens[1] : string.Empty));
            }
        }
    }
}
