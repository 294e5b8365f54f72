/*
 * Describes one text substitution, Before to After, run by Apply, with a switch for how null input
 * is treated.
 */
using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.GenericInterfaces;

namespace FenreTix.Classes.Text {
    [ComVisible(true)]
    public interface MITEBEX_ISubstitutionRule {
		String Before { get; set; }
		String After { get; set; }
		Boolean TreatNullInputAsEmptyString { get; set; }
		String Apply(string src);
	}
}
