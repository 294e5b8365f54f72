using System.Runtime.InteropServices;

namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IResettable
    {
        /// <summary>
        /// Brings the object back to its default state.
        /// </summary>
        void Reset();
    }
}
