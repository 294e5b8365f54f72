using System.Runtime.InteropServices;

namespace FenreTix.Classes.Economy
{
    /// <summary>
    /// How <see cref="MITEBEX_Rounding.Apply"/> rounds a value. MidpointRoundingAwayFromZero is
    /// the first member, so a rounding left at its defaults uses it.
    /// </summary>
    [ComVisible(true)]
    public enum MITEBEX_RoundingMethod
    {
        MidpointRoundingAwayFromZero,
        None
    }
}
