/*
 * Lets an object rewrite its own text by applying a list of substitution rules.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Text {
	[ComVisible(true)]
    public interface MITEBEX_IApplySubstitutionRules {
        void ApplySubstitutionRules(MITEBEX_ISubstitutionRulesList rules);
    }
}
