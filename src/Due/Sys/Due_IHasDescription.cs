/*
 * Contract exposing a read-only description, extended by Due_IAssemblyDescriptor.
 */
using System.Runtime.InteropServices;

namespace Due.Sys
{
    [ComVisible(true)]
    public interface Due_IHasDescription
    {
        string Description { get; }
    }
}
