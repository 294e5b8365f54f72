/*
 * Attribute that records a connection type and requires it to implement IDbConnection. The
 * constructor assigns through the property setter, so the same checks apply there.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Due.Data;
using FenreTix.Classes.Utils;
using System.Runtime.InteropServices;

namespace Due.Data
{
    [ComVisible(true)]
    public sealed class Due_ConnectionTypeAttribute : Attribute
    {
        private Type _connectionType;

        public Type ConnectionType
        {
            get { return _connectionType; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value", "Cannot set a null connection type");
                // A type such as typeof(string) is rejected here; the message names both types by
                // their assembly-qualified names.
                if (!typeof(IDbConnection).IsAssignableFrom(value))
                    throw new ArgumentException(string.Format("'{0}' doesn't inherit from '{1}'", value.AssemblyQualifiedName, typeof(IDbConnection).AssemblyQualifiedName), "value");
                _connectionType = value;
            }
        }

        public Due_ConnectionTypeAttribute(Type connectionType)
        {
            ConnectionType = connectionType;
        }
    }
}
