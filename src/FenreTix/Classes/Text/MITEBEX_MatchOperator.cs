/*
 * Three logical operators for combining match conditions.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Text {
	[ComVisible(true)]
	public enum MITEBEX_MatchOperator {
		AND,
		OR,
		NOT
	}
}
