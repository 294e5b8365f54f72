/*
 * A COM-visible class with only an empty public constructor; it holds no state and defines no
 * behaviour of its own.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Physics
{
    [ComVisible(true)]
    public class MITEBEX_PuntiformNoiseEmitter
    {
        public MITEBEX_PuntiformNoiseEmitter()
        {

        }
    }
}
