using System.Runtime.InteropServices;

namespace FenreTix.Classes.DataSource
{
    /// <summary>
    /// A data source kept in a database, reached through its connection string
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IDbDAL : MITEBEX_IDAL
    {
        string ConnectionString { get; set; }
    }
}
