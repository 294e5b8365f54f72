/*
 * Exposes text length both as a method and as a read-only property.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Text {
	[ComVisible(true)]
	public interface MITEBEX_IHasTextContentInfo {
		int GetTextContentLength();
		int TextContentLength { get; }
	}
}
