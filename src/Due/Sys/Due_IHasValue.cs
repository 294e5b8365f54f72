/*
 * Extends Due_IHasValueGet; new redeclares Value with a setter.
 */
using System.Runtime.InteropServices;

namespace Due.Sys
{
    [ComVisible(true)]
    public interface Due_IHasValue<T> : Due_IHasValueGet<T>
    {
        new T Value { get; set; }
    }
}
