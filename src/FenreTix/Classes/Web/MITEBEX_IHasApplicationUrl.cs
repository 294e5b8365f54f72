/*
 * Exposes the application's URL as a read-only Uri.
 */
using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Web {
	[ComVisible(true)]
	public interface MITEBEX_IHasApplicationUrl {
		Uri ApplicationUrl { get; }
	}
}
