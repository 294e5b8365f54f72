using System.Runtime.InteropServices;

namespace FenreTix.Classes.Codes
{
    [ComVisible(true)]
    public interface MITEBEX_IHasCodeString
    {
        string CodeString { get; set; }
    }
}
