using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.MetaData
{
    /// <summary>
    /// Marks a property that becomes a column when objects are turned into a DataSet; an Output
    /// column is read-only.
    /// </summary>
    [ComVisible(true)]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class MITEBEX_DataInterfaceField : Attribute
    {
        public MITEBEX_DataInterfaceField(MITEBEX_Direction direction, MITEBEX_KeyType keyType)
        {
            Direction = direction;
            KeyType = keyType;
        }

        public MITEBEX_Direction Direction { get; private set; }

        public MITEBEX_KeyType KeyType { get; private set; }
    }
}
