using System.Runtime.InteropServices;

namespace FenreTix.Classes.SystemCore {
	/// <summary>
	/// Classes implementing this interface (and its accompanying methods/properties) may have a reference to a MITEBEX_ISystemCore instance.
	/// </summary>
	/// <typeparam name="T">This is the type of the object implementing MITEBEX_ISystemCore.</typeparam> 
	[ComVisible(true)]
	public interface MITEBEX_IHasSystemCore<T> where T : MITEBEX_ISystemCore {
		/// <summary>
		/// Get a reference to a MITEBEX_ISystemCore instance (or an object implementing that interface)
		/// </summary>
		T SystemCore { get; }
	}
}
