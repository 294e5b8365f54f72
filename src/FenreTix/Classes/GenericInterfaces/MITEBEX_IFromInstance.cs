using System.Runtime.InteropServices;

namespace FenreTix.Classes.GenericInterfaces
{
    [ComVisible(true)]
    public interface MITEBEX_IFromInstance<T>
    {
        /// <summary>
        /// Copies the state of source into this object.
        /// </summary>
        void FromInstance(T source);
    }
}
