using System;
using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.Services;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.DB
{
    /// <summary>
    /// Hands out database proxies for the connection type and connection string of its
    /// configuration (<c>connectionType</c>, an assembly-qualified type name, and <c>connectionString</c>)
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_DbProxyFactoryService : MITEBEX_Service
    {
        private const string _connectionTypeTagName = "connectionType";
        private const string _connectionStringTagName = "connectionString";

        public MITEBEX_DbProxyFactoryService(MITEBEX_IService parent)
            : base(parent)
        {
        }

        public override string Name
        {
            get { return "Database proxy factory"; }
        }

        public Type ConnectionType { get; set; }

        public string ConnectionString { get; set; }

        public MITEBEX_IDatabaseProxy GetNewProxy()
        {
            if (ConnectionType == null)
            {
                throw new MITEBEX_InvalidOperationException(2110, "Cannot create a database proxy, since '" + this + "' has no connection type");
            }
            MITEBEX_DatabaseProxy proxy = new MITEBEX_DatabaseProxy();
            proxy.ConnectionType = ConnectionType;
            proxy.ConnectionString = ConnectionString;
            return proxy;
        }

        public override void FromXmlNode(XmlNode nodo)
        {
            base.FromXmlNode(nodo);
            string typeName = SerializationProcessor.FromParentXmlNode_String(nodo, _connectionTypeTagName, string.Empty);
            ConnectionType = MITEBEX_Utils.HasReadableContent(typeName) ? Type.GetType(typeName, true) : null;
            ConnectionString = SerializationProcessor.FromParentXmlNode_String(nodo, _connectionStringTagName, string.Empty);
        }

        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, ConnectionType == null ? string.Empty : ConnectionType.AssemblyQualifiedName, _connectionTypeTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, ConnectionString, _connectionStringTagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }
    }
}
