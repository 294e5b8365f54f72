using System.Runtime.InteropServices;

namespace FenreTix.Classes.Controls
{
    /// <summary>
    /// A capability tag for text box controls: nothing in the library calls its members, so it
    /// declares none.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_ITextBox
    {
    }
}
