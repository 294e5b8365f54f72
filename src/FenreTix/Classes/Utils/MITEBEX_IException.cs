/*
 * Gives an exception a numeric code typed as long.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Utils {
	[ComVisible(true)]
	public interface MITEBEX_IException {
		long Code { get; }
	}
}
