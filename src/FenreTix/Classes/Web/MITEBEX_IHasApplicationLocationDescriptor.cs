/*
 * Exposes a read-only MITEBEX_IApplicationLocationDescriptor for the implementing object.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Web {
    [ComVisible(true)]
    public interface MITEBEX_IHasApplicationLocationDescriptor {
		MITEBEX_IApplicationLocationDescriptor ApplicationLocationDescriptor { get; }
	}
}
