/*
 * A render mode that also reports, read-only, whether naked mode is on.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Web {
	[ComVisible(true)]
	public interface MITEBEX_INakedMode : MITEBEX_IRenderMode {
		bool NakedMode { get; }
	}
}
