/*
 * Exposes a read-only parent of type T.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Utils {
	[ComVisible(true)]
	public interface MITEBEX_IHasParent<T> {
		T Parent { get; }
	}
}
