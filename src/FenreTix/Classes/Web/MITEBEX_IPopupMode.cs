/*
 * A render mode that also reports, read-only, whether popup mode is on.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Web {
	[ComVisible(true)]
	public interface MITEBEX_IPopupMode : MITEBEX_IRenderMode {
		bool PopupMode { get; }
	}
}
