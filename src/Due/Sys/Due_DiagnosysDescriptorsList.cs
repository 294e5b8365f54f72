/*
 * Named list of diagnostic descriptors, returned by Due_IDiagnosable.GetDiagnostics.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Due.Sys
{
    [ComVisible(true)]
    public class Due_DiagnosysDescriptorsList : List<Due_DiagnosysDescriptor>
    {
    }
}
