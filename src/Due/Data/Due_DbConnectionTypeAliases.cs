/*
 * Names three connection kinds: SQL Server, OLE DB and ODBC.
 */
using System.Runtime.InteropServices;

namespace Due.Data
{
    [ComVisible(true)]
    public enum Due_DbConnectionTypeAliases
    {
        SqlServer,
        OleDb,
        Odbc
    }
}
