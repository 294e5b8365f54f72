using System.Reflection;
using System.Runtime.InteropServices;

namespace Due.Sys
{
    [ComVisible(true)]
    public interface Due_IAssemblyDescriptor : Due_IHasDescription
    {
        string AssemblyTitle { get; }
        string AssemblyVersion { get; }
        string AssemblyDescription { get; }
        string AssemblyProduct { get; }
        string AssemblyCopyright { get; }
        string AssemblyCompany { get; }
        Assembly ApplicationAssembly { get; }
    }
}
