using System.Runtime.InteropServices;

namespace FenreTix.Classes.Codes
{
    [ComVisible(true)]
    public interface MITEBEX_IHasCode<T>
    {
        T Code { get; set; }
    }
}
