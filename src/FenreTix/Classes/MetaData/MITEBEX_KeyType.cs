/*
 * Whether a data field is an ordinary field or the primary key.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.MetaData
{
    [ComVisible(true)]
    public enum MITEBEX_KeyType
    {
        DataField,
        PrimaryKey
    }
}
