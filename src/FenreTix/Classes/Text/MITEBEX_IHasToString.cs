/*
 * Adds a ToString overload whose argument sets the line break used in the output.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Text {
	[ComVisible(true)]
	public interface MITEBEX_IHasToString<T> {
		string ToString(T lineBreak);
	}
}
