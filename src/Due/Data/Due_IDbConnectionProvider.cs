using System.Data;
using System.Runtime.InteropServices;

namespace Due.Data
{
    [ComVisible(true)]
    public interface Due_IDbConnectionProvider
    {
        /// <summary>
        /// A new, unopened connection that the caller owns.
        /// </summary>
        IDbConnection GetNewConnection();
    }
}
