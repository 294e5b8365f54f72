/*
 * Declares an empty COM-visible class with only a parameterless constructor.
 */
namespace FenreTix.Classes.Physics.Acoustics
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_UtilsAcoustic
    {
        public MITEBEX_UtilsAcoustic()
        {
        }
    }
}
