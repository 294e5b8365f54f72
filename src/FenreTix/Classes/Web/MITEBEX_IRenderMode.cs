/*
 * Base of the render-mode interfaces: a settable string naming the current render mode.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Web {
    [ComVisible(true)]
    public interface MITEBEX_IRenderMode {
		string RenderMode { get; set; }
	}
}
