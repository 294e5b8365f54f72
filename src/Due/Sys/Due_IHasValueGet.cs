/*
 * Contract exposing a read-only value of type T.
 */
using System.Runtime.InteropServices;

namespace Due.Sys
{
    [ComVisible(true)]
    public interface Due_IHasValueGet<T>
    {
        T Value { get; }
    }
}
