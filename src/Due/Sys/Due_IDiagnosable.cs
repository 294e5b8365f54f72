/*
 * Contract for components that return a list of diagnostic descriptors.
 */
using System.Runtime.InteropServices;

namespace Due.Sys
{
    [ComVisible(true)]
    public interface Due_IDiagnosable
    {
        Due_DiagnosysDescriptorsList GetDiagnostics();
    }
}
