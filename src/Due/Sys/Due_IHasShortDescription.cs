/*
 * Contract exposing a read-only short description text.
 */
using System.Runtime.InteropServices;

namespace Due.Sys
{
    [ComVisible(true)]
    public interface Due_IHasShortDescription
    {
        string ShortDescription { get; }
    }
}
