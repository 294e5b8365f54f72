using System.Runtime.InteropServices;

namespace FenreTix.Classes.Windows {
	/// <summary>
	/// Describes the running executable and its assembly attributes.
	/// </summary>
	[ComVisible(true)]
	public interface MITEBEX_IApplicationDescriptor {
        /// <summary>
        /// Local path of the EXE file
        /// </summary>
        string ApplicationExecutablePath { get; }
        /// <summary>
        /// Root path for EXE file
        /// </summary>
        string ApplicationStartupPath { get; }

        /// <summary>
        /// The assembly attributes are returned as strings, including the version.
        /// </summary>
        string ApplicationAssemblyTitle { get; }
        string ApplicationAssemblyVersion { get; }
        string ApplicationAssemblyDescription { get; }
        string ApplicationAssemblyProduct { get; }
        string ApplicationAssemblyCopyright { get; }
        string ApplicationAssemblyCompany { get; }
	}
}
