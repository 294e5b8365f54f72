/*
 * Contract for a component exposing a readable and writable connection string.
 */
using System.Runtime.InteropServices;

namespace Due.Data
{
    [ComVisible(true)]
    public interface Due_IDbConnectionStringProvider
    {
        string ConnectionString { get; set; }
    }
}
