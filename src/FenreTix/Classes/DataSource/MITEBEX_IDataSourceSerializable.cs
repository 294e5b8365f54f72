using System.Runtime.InteropServices;

namespace FenreTix.Classes.DataSource
{
    /// <summary>
    /// A capability tag of the application core: nothing in the library calls its members, so it
    /// declares none.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IDataSourceSerializable
    {
    }
}
