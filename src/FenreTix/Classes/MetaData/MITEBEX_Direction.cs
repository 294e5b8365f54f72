using System.Runtime.InteropServices;

namespace FenreTix.Classes.MetaData
{
    /// <summary>
    /// Whether a data field is read, written, or both.
    /// </summary>
    [ComVisible(true)]
    public enum MITEBEX_Direction
    {
        Input,
        Output,
        InputOutput
    }
}
