/*
 * Command contract whose Execute takes a parameter object of type T.
 */
using System.Runtime.InteropServices;

namespace Due.Sys
{
    [ComVisible(true)]
    public interface Due_ICommand<T>
    {
        void Execute(T parameters);
    }
}
