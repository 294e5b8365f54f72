/*
 * Exposes a readable and writable integer view priority.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Utils {
	[ComVisible(true)]
	public interface MITEBEX_IHasViewPriority {
		int ViewPriority { get; set; }
	}
}
