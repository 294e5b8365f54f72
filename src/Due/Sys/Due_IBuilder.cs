/*
 * Builder contract with a parameterless Start and an End returning T.
 */
using System.Runtime.InteropServices;

namespace Due.Sys
{
    [ComVisible(true)]
    public interface Due_IBuilder<T>
    {
        void Start();
        T End();
    }
}
