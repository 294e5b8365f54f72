/*
 * Stores XML items in a SQL Server database by running one configurable command text per
 * operation: load, save in three overwrite modes, delete, existence checks, key listing, backup
 * handling, search and count handlers, and ad-hoc scripts. FromXmlNode reads the command texts and
 * an optional connection string from child elements of a configuration node, and
 * SerializeInfoIntoXmlNode writes them back under the same element names. Each operation gets a
 * fresh connection from GetNewConnection and binds the item or backup key as @PK where the command
 * takes one. It then opens the connection, runs the command and closes the connection in a finally
 * block. GetNewConnection prefers a cached database proxy, then the connection string, then a
 * proxy taken from the parent's factory service and cached in _databaseProxy. XML results are read
 * through SqlDataReader, so the connection in use must be a SQL Server connection.
 */
#region using
using FenreTix.Classes.Codes;
using FenreTix.Classes.DB;
using FenreTix.Classes.Security;
using FenreTix.Classes.Services;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
#endregion

namespace FenreTix.Classes.DataSource
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_DbXmlDAL : MITEBEX_DAL, MITEBEX_IDbDAL
    {
        #region Tag name
        /// <summary>
        /// Element names under the configuration node. FromXmlNode and SerializeInfoIntoXmlNode
        /// both use these constants, so what one writes the other reads back. Renaming a constant
        /// stops existing configuration nodes from being read into that property.
        /// </summary>
        private const string _connectionStringTagName = "connectionString";
        private const string _saveCommandAllowOverwriteTagName = "saveAllowOverwriteCommand";
        private const string _saveCommandAllowOverwriteWithBackupTagName = "saveAllowOverwriteWithBackupCommand";
        private const string _saveCommandDontAllowOverwriteTagName = "saveDontAllowOverwriteCommand";
        private const string _loadCommandTagName = "loadCommand";
        private const string _deleteCommandTagName = "deleteCommand";
        private const string _getAllCodesCommandTagName = "getAllCodesCommand";

        private const string _getAllResourcesCodesCommandTagName = "getAllResourcesCodesCommand";

        private const string _getAllBackupCodesCommandTagName = "getAllBackupCodesCommand";
        private const string _checkDataExistenceCommandTagName = "checkDataExistenceCommand";
        private const string _checkBackupDataExistenceCommandTagName = "checkBackupDataExistenceCommand";
        private const string _loadBackupDataCommandTagName = "loadBackupDataCommand";
        private const string _deleteBackupDataCommandTagName = "deleteBackupDataCommand";
        #endregion

        #region Fields
        /// <summary>
        /// Set the first time GetNewConnection falls back to the factory service. Once set, it wins
        /// over ConnectionString for every later call on this instance, so changing
        /// ConnectionString afterwards has no effect.
        /// </summary>
        private MITEBEX_IDatabaseProxy _databaseProxy = null;
        #endregion

        #region Constructors
        public MITEBEX_DbXmlDAL(MITEBEX_IService environmentHook) : base(environmentHook)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Used only while no proxy is cached. FromXmlNode sets it to an empty string when the
        /// element is absent, and GetNewConnection treats that as "not configured".
        /// </summary>
        public string ConnectionString { get; set; } = null;
        public string SaveAllowOverwriteWithBackupCommand { get; set; } = null;
        public string SaveDontAllowOverwriteCommand { get; set; } = null;
        public string SaveAllowOverwriteCommand { get; set; } = null;
        public string LoadCommand { get; set; } = null;
        public string DeleteCommand { get; set; } = null;
        public string GetAllCodesCommand { get; set; } = null;
        public string CheckDataExistenceCommand { get; set; } = null;
        public string CheckBackupDataExistenceCommand { get; set; } = null;
        public string GetAllResourcesCodesCommand { get; set; } = null;
        public string GetAllBackupCodesCommand { get; set; } = null;
        public string LoadBackupDataCommand { get; set; } = null;
        public string DeleteBackupDataCommand { get; set; } = null;
        #endregion

        #region Methods
        protected override XmlNode ExecuteLoadData(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            XmlNode result = null;

            // Obtained before the try, so if GetNewConnection throws there is nothing to close.
            IDbConnection cnn = GetNewConnection();
            try
            {
                using (IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, LoadCommand))
                {
                    MITEBEX_UtilsDB.AddParameter(cmd, "@PK", DbType.String, ParameterDirection.Input, key.Value);

                    // Opened only after the parameter is bound. The finally below closes the
                    // connection whether the read succeeds or throws.
                    cnn.Open();

                    using (SqlDataReader dr = (SqlDataReader)(cmd.ExecuteReader()))
                    {
                        if (dr.Read())
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(dr.GetSqlXml(0).CreateReader());
                            result = doc.DocumentElement;
                        }
                        else throw new MITEBEX_InvalidOperationException(8882002, string.Format("Unable to load item with key '{0}' using command '{1}'", key, LoadCommand));
                    }
                }
            }
            finally
            {
                // If Open itself failed, the state is still Closed and Close is skipped.
                if (cnn.State != ConnectionState.Closed) cnn.Close();
            }

            return result;
        }//END ExecuteLoadData
        /// <summary>
        /// Dispatches on the save mode. Only the backup mode can yield a backup code, so the
        /// returned array holds zero or one element. It is empty for the other two modes, for a
        /// backup save whose command returned no token, and for any mode value the switch does not
        /// list, in which case nothing is written.
        /// </summary>
        protected override MITEBEX_IBackupCode[] ExecuteSaveData(XmlNode data, MITEBEX_ICode key, MITEBEX_DataSourceSaveMode saveMode, MITEBEX_IIdentityProfile identity)
        {
            List<MITEBEX_IBackupCode> backupInfoList = new List<MITEBEX_IBackupCode>();

            switch (saveMode)
            {
                case MITEBEX_DataSourceSaveMode.DontAllowOverwrite:
                    ExecuteSaveData_DontAllowOverwrite(data, key, identity);
                    break;
                case MITEBEX_DataSourceSaveMode.AllowOverwrite:
                    ExecuteSaveData_AllowOverwrite(data, key, identity);
                    break;
                case MITEBEX_DataSourceSaveMode.AllowOverwriteWithBackup:
                    // The backup code is built from the key, so a plain code is rejected here,
                    // before any connection is opened.
                    if (!(key is MITEBEX_IBackupableCode)) throw new MITEBEX_ArgumentException(2004, "Cannot save in backup mode, because a " + typeof(MITEBEX_IBackupableCode) + " code is requested, but a " + key.GetType() + " was given: " + key, "key");

                    //THIS METHODS CAN RETURN NULL
                    var backupCodeCreated = ExecuteSaveData_AllowOverwriteWithBackup(data, (MITEBEX_IBackupableCode)key, identity);
                    // A null here means the command saved the item but reported no backup token.
                    if (backupCodeCreated != null) backupInfoList.Add(backupCodeCreated);

                    break;
            }

            return backupInfoList.ToArray();
        }//END ExecuteSaveData
        protected virtual MITEBEX_IBackupCode ExecuteSaveData_AllowOverwriteWithBackup(XmlNode data, MITEBEX_IBackupableCode key, MITEBEX_IIdentityProfile identity)
        {
            MITEBEX_IBackupCode result = null;

            IDbConnection cnn = GetNewConnection();
            try
            {
                IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, SaveAllowOverwriteWithBackupCommand);

                MITEBEX_UtilsDB.AddParameter(cmd, "@PK", DbType.String, ParameterDirection.Input, key.Value);

                // OuterXml serializes the node and its descendants, and the reader parses that
                // text as an element fragment. Only this subtree, not its owning document, is
                // stored.
                var xml = new System.Data.SqlTypes.SqlXml(new XmlTextReader(data.OuterXml, XmlNodeType.Element, null));
                MITEBEX_UtilsDB.AddParameter(cmd, "@Content", DbType.Xml, ParameterDirection.Input, xml);

                IDbDataParameter paramOut = MITEBEX_UtilsDB.AddParameter(cmd, "@BackupToken", DbType.String, ParameterDirection.Output, 19);

                cnn.Open();

                // ExecuteNonQuery returns -1 when the command reports no row count, for example
                // under SET NOCOUNT ON. That falls into the default branch below and throws, so
                // the command must let its row count through.
                int rows = cmd.ExecuteNonQuery();

                // A seconda dello stato dell'item, le stored procedure possono restituire una insert o un update
                switch (rows)
                {
                    case 1:
                    case 2:
                        // The output parameter is filled once ExecuteNonQuery has completed. Both
                        // DBNull and null are treated as "no backup taken".
                        if (Convert.IsDBNull(paramOut.Value) || (paramOut.Value == null))
                        {
                            result = null;
                        }
                        else
                        {
                            // The token must come back as a string, since this is a direct cast.
                            // Example: key "A1" with token "T9" yields a backup code built from
                            // ("A1", "T9").
                            string id = (string)paramOut.Value;
                            result = new MITEBEX_BackupCode(key, id);
                        }
                        break;
                    default:
                        throw new MITEBEX_InvalidOperationException(2006, "Wrong number of saved records. Expected=1 or 2. Actual=" + rows);
                }
            }
            finally
            {
                if (cnn.State != ConnectionState.Closed) cnn.Close();
            }

            return result;
        }//END ExecuteSaveData_AllowOverwriteWithBackup
        /// <summary>
        /// Virtual so a subclass can replace the overwrite-save. Exactly one affected row counts as
        /// success; 0, 2 or -1 raise error 2005 after the command has already run.
        /// </summary>
        protected virtual void ExecuteSaveData_AllowOverwrite(XmlNode data, MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            IDbConnection cnn = GetNewConnection();
            try
            {
                IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, SaveAllowOverwriteCommand);

                MITEBEX_UtilsDB.AddParameter(cmd, "@PK", DbType.String, ParameterDirection.Input, key.Value);

                var xml = new System.Data.SqlTypes.SqlXml(new XmlTextReader(data.OuterXml, XmlNodeType.Element, null));
                MITEBEX_UtilsDB.AddParameter(cmd, "@Content", DbType.Xml, ParameterDirection.Input, xml);

                cnn.Open();

                int rows = cmd.ExecuteNonQuery();
                if (rows != 1) throw new MITEBEX_InvalidOperationException(2005, "Wrong number of saved records. Expected=1. Actual=" + rows);
            }
            finally
            {
                if (cnn.State != ConnectionState.Closed) cnn.Close();
            }
        }//END ExecuteSaveData_AllowOverwrite
        /// <summary>
        /// Same shape as the overwrite-save but with its own command and error 2003. Whether an
        /// existing row is rejected is decided by the command. Here it only surfaces as a row count
        /// other than 1, for example 0 when the command inserts nothing for an existing key.
        /// </summary>
        private void ExecuteSaveData_DontAllowOverwrite(XmlNode data, MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            IDbConnection cnn = GetNewConnection();
            try
            {
                IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, SaveDontAllowOverwriteCommand);

                MITEBEX_UtilsDB.AddParameter(cmd, "@PK", DbType.String, ParameterDirection.Input, key.Value);

                var xml = new System.Data.SqlTypes.SqlXml(new XmlTextReader(data.OuterXml, XmlNodeType.Element, null));
                MITEBEX_UtilsDB.AddParameter(cmd, "@Content", DbType.Xml, ParameterDirection.Input, xml);

                cnn.Open();

                int rows = cmd.ExecuteNonQuery();
                if (rows != 1) throw new MITEBEX_InvalidOperationException(2003, "Wrong number of saved records. Expected=1. Actual=" + rows);
            }
            finally
            {
                if (cnn.State != ConnectionState.Closed) cnn.Close();
            }
        }//END ExecuteSaveData_DontAllowOverwrite
        /// <summary>
        /// Accepts one or more deleted rows, whereas DeleteBackupData demands exactly one. Zero
        /// rows, or -1 when the count is suppressed, raise error 2004. The same number is used by
        /// DeleteBackupData and by the argument error in ExecuteSaveData.
        /// </summary>
        protected override void ExecuteDeleteData(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            IDbConnection cnn = GetNewConnection();
            try
            {
                IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, DeleteCommand);

                MITEBEX_UtilsDB.AddParameter(cmd, "@PK", DbType.String, ParameterDirection.Input, key.Value);

                cnn.Open();

                int rows = cmd.ExecuteNonQuery();
                if (rows < 1) throw new MITEBEX_InvalidOperationException(2004, "Wrong number of deleted records. Expected >= 1. Actual=" + rows);
            }
            finally
            {
                if (cnn.State != ConnectionState.Closed) cnn.Close();
            }
        }//END ExecuteDeleteData
        /// <summary>
        /// The command must return an int in its first column. A NULL or empty result makes the
        /// unboxing cast throw, and so does a bigint value. Any positive count means the item
        /// exists. The early return inside try still runs the finally, so the connection is closed.
        /// </summary>
        protected override bool ExecuteCheckDataExistence(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            IDbConnection cnn = GetNewConnection();
            try
            {
                IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, CheckDataExistenceCommand);

                MITEBEX_UtilsDB.AddParameter(cmd, "@PK", DbType.String, ParameterDirection.Input, key.Value);

                cnn.Open();

                var count = (int)cmd.ExecuteScalar();
                if (count > 0) return true;
            }
            finally
            {
                if (cnn.State != ConnectionState.Closed) cnn.Close();
            }

            return false;
        }//END ExecuteCheckDataExistence

        /// <summary>
        /// Each row's first column becomes a backup code built from that string alone. The column
        /// must be a non-NULL string, because GetString throws on NULL. No rows gives an empty
        /// array.
        /// </summary>
        public override MITEBEX_IBackupCode[] GetAllBackupCodes(MITEBEX_IBackupableCode itemKey)
        {
            List<MITEBEX_IBackupCode> result = new List<MITEBEX_IBackupCode>();

            IDbConnection cnn = GetNewConnection();
            try
            {
                IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, GetAllBackupCodesCommand);

                MITEBEX_UtilsDB.AddParameter(cmd, "@PK", DbType.String, ParameterDirection.Input, itemKey.Value);

                cnn.Open();

                IDataReader dr = cmd.ExecuteReader();

                while (dr.Read()) result.Add(new MITEBEX_BackupCode(dr.GetString(0)));
            }
            finally
            {
                if (cnn.State != ConnectionState.Closed) cnn.Close();
            }

            return result.ToArray();
        }
        public override bool CheckBackupDataExistence(MITEBEX_IBackupCode backupKey)
        {
            if (backupKey == null) return false;

            IDbConnection cnn = GetNewConnection();
            try
            {
                IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, CheckBackupDataExistenceCommand);

                MITEBEX_UtilsDB.AddParameter(cmd, "@PK", DbType.String, ParameterDirection.Input, backupKey.Value);

                cnn.Open();

                var count = (int)cmd.ExecuteScalar();
                if (count > 0) return true;
            }
            finally
            {
                if (cnn.State != ConnectionState.Closed) cnn.Close();
            }

            return false;
        }//END CheckBackupDataExistence
        /// <summary>
        /// Mirrors ExecuteLoadData using LoadBackupDataCommand and the backup key's Value, so
        /// backupKey must not be null. A missing row raises error 99992002 rather than returning
        /// null.
        /// </summary>
        public override XmlNode LoadBackupData(MITEBEX_IBackupCode backupKey)
        {
            XmlNode result = null;

            IDbConnection cnn = GetNewConnection();
            try
            {
                using (IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, LoadBackupDataCommand))
                {
                    MITEBEX_UtilsDB.AddParameter(cmd, "@PK", DbType.String, ParameterDirection.Input, backupKey.Value);

                    cnn.Open();

                    using (SqlDataReader dr = (SqlDataReader)(cmd.ExecuteReader()))
                    {
                        if (dr.Read())
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(dr.GetSqlXml(0).CreateReader());
                            result = doc.DocumentElement;
                        }
                        else throw new MITEBEX_InvalidOperationException(99992002, "Unable to load backup item with code " + backupKey);
                    }
                }
            }
            finally
            {
                if (cnn.State != ConnectionState.Closed) cnn.Close();
            }

            return result;
        }//END LoadBackupData

        /// <summary>
        /// Exactly one deleted row is required. Anything else raises error 2004, after the command
        /// has already run.
        /// </summary>
        public override void DeleteBackupData(MITEBEX_IBackupCode backupKey)
        {
            IDbConnection cnn = GetNewConnection();
            try
            {
                IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, DeleteBackupDataCommand);

                MITEBEX_UtilsDB.AddParameter(cmd, "@PK", DbType.String, ParameterDirection.Input, backupKey.Value);

                cnn.Open();

                int rows = cmd.ExecuteNonQuery();
                if (rows != 1) throw new MITEBEX_InvalidOperationException(2004, "Wrong number of deleted backup records for code " + backupKey + ". Expected=1. Actual=" + rows);
            }
            finally
            {
                if (cnn.State != ConnectionState.Closed) cnn.Close();
            }
        }//END DeleteBackupData

        /// <summary>
        /// GetAllCodesCommand takes no parameters. The first column of each row must be a non-NULL
        /// string and becomes a string code. An empty result set yields an empty array.
        /// </summary>
        protected override MITEBEX_ICode[] ExecuteGetAllKeys()
        {
            List<MITEBEX_ICode> result = new List<MITEBEX_ICode>();

            IDbConnection cnn = GetNewConnection();
            try
            {
                IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, GetAllCodesCommand);

                cnn.Open();

                IDataReader dr = cmd.ExecuteReader();

                while (dr.Read()) result.Add(new MITEBEX_StringCode(dr.GetString(0)));
            }
            finally
            {
                if (cnn.State != ConnectionState.Closed) cnn.Close();
            }

            return result.ToArray();
        }//END ExecuteGetAllKeys

        /// <summary>
        /// Lists the codes of the resources attached to itemCode, one string code per row, read
        /// from the first column.
        /// </summary>
        public override MITEBEX_ICode[] GetAllResourcesCodes(MITEBEX_ICode itemCode)
        {
            List<MITEBEX_ICode> result = new List<MITEBEX_ICode>();

            IDbConnection cnn = GetNewConnection();
            try
            {
                IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, GetAllResourcesCodesCommand);

                MITEBEX_UtilsDB.AddParameter(cmd, "@PK", DbType.String, ParameterDirection.Input, itemCode.Value);

                cnn.Open();

                IDataReader dr = cmd.ExecuteReader();

                while (dr.Read()) result.Add(new MITEBEX_StringCode(dr.GetString(0)));
            }
            finally
            {
                if (cnn.State != ConnectionState.Closed) cnn.Close();
            }

            return result.ToArray();
        }//END GetAllResourcesCodes

        /// <summary>
        /// Returns null whatever the arguments, including generateNewResourceCodeIfNotFound, and
        /// never queries the database.
        /// </summary>
        public override MITEBEX_ICode FindResourceByCode(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode, bool generateNewResourceCodeIfNotFound)
        {
            return null;
        }//END FindResourceByCode

        /// <summary>
        /// Returns null without storing resourceContent.
        /// </summary>
        public override MITEBEX_ICode[] SaveResource(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode, System.IO.MemoryStream resourceContent)
        {
            return null;
        }//END SaveResource

        /// <summary>
        /// Does nothing and raises no error for any code.
        /// </summary>
        public override void DeleteResource(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode)
        {
        }//END DeleteResource

        #region DB
        /// <summary>
        /// Order of choice: a cached proxy first, then ConnectionString, then a proxy from the
        /// parent's factory service, which is cached for next time. Example: with an empty
        /// ConnectionString and a factory present, the first call caches a proxy and every later
        /// call returns from the first branch. With a non-empty ConnectionString, the factory is
        /// never consulted. With neither a string nor a factory, error 1938623413 is thrown.
        /// </summary>
        private IDbConnection GetNewConnection()
        {
            // If the global database connection is available, we will return it first
            if (_databaseProxy != null) return _databaseProxy.GetNewConnection();
            // If ConnectionString property is not empty, we will use it as a specific database
            else if (MITEBEX_Utils.HasReadableContent(ConnectionString))
            {
                return new SqlConnection(ConnectionString);
            }
            // If the global database connection is available, we will return it
            else
            {
                // FindService can return null, in which case control falls through to the throw
                // below.
                MITEBEX_DbProxyFactoryService dbProxyFactory = Parent.FindService<MITEBEX_DbProxyFactoryService>();
                if (dbProxyFactory != null)
                {
                    _databaseProxy = dbProxyFactory.GetNewProxy();
                    return _databaseProxy.GetNewConnection();
                }
            }

            throw new MITEBEX_InvalidOperationException(1938623413, "Cannot generate a valid DB connection");
        }//END GetNewConnection
        #endregion
        #endregion

        #region Xml Serialization & Deserialization
        /// <summary>
        /// Calls the base reader first, then fills every property from its child element,
        /// defaulting to an empty string. Calling it again overwrites all thirteen properties. It
        /// does not clear an already cached proxy, so a newly read ConnectionString is ignored once
        /// a proxy exists.
        /// </summary>
        public override void FromXmlNode(XmlNode nodo)
        {
            base.FromXmlNode(nodo);

            ConnectionString = SerializationProcessor.FromParentXmlNode_String(nodo, _connectionStringTagName, string.Empty);
            SaveAllowOverwriteCommand = SerializationProcessor.FromParentXmlNode_String(nodo, _saveCommandAllowOverwriteTagName, string.Empty);
            SaveAllowOverwriteWithBackupCommand = SerializationProcessor.FromParentXmlNode_String(nodo, _saveCommandAllowOverwriteWithBackupTagName, string.Empty);
            SaveDontAllowOverwriteCommand = SerializationProcessor.FromParentXmlNode_String(nodo, _saveCommandDontAllowOverwriteTagName, string.Empty);
            LoadCommand = SerializationProcessor.FromParentXmlNode_String(nodo, _loadCommandTagName, string.Empty);
            DeleteCommand = SerializationProcessor.FromParentXmlNode_String(nodo, _deleteCommandTagName, string.Empty);
            GetAllCodesCommand = SerializationProcessor.FromParentXmlNode_String(nodo, _getAllCodesCommandTagName, string.Empty);
            GetAllResourcesCodesCommand = SerializationProcessor.FromParentXmlNode_String(nodo, _getAllResourcesCodesCommandTagName, string.Empty);
            GetAllBackupCodesCommand = SerializationProcessor.FromParentXmlNode_String(nodo, _getAllBackupCodesCommandTagName, string.Empty);
            LoadBackupDataCommand = SerializationProcessor.FromParentXmlNode_String(nodo, _loadBackupDataCommandTagName, string.Empty);
            DeleteBackupDataCommand = SerializationProcessor.FromParentXmlNode_String(nodo, _deleteBackupDataCommandTagName, string.Empty);
            CheckDataExistenceCommand = SerializationProcessor.FromParentXmlNode_String(nodo, _checkDataExistenceCommandTagName, string.Empty);
            CheckBackupDataExistenceCommand = SerializationProcessor.FromParentXmlNode_String(nodo, _checkBackupDataExistenceCommandTagName, string.Empty);
        }//END FromXmlNode
        /// <summary>
        /// Writes the base information first, then every property under the same element name
        /// FromXmlNode reads, passing DontSerialize as the type serialization mode.
        /// </summary>
        public override void SerializeInfoIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeInfoIntoXmlNode(parentNode);

            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, ConnectionString, _connectionStringTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, SaveAllowOverwriteCommand, _saveCommandAllowOverwriteTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, SaveAllowOverwriteWithBackupCommand, _saveCommandAllowOverwriteWithBackupTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, SaveDontAllowOverwriteCommand, _saveCommandDontAllowOverwriteTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, LoadCommand, _loadCommandTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, DeleteCommand, _deleteCommandTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, GetAllCodesCommand, _getAllCodesCommandTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, GetAllResourcesCodesCommand, _getAllResourcesCodesCommandTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, GetAllBackupCodesCommand, _getAllBackupCodesCommandTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, LoadBackupDataCommand, _loadBackupDataCommandTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, DeleteBackupDataCommand, _deleteBackupDataCommandTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, CheckDataExistenceCommand, _checkDataExistenceCommandTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, CheckBackupDataExistenceCommand, _checkBackupDataExistenceCommandTagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }//END SerializeInfoIntoXmlNode
        /// <summary>
        /// Appends the base content and then this class's settings to the same parent node, in that
        /// order.
        /// </summary>
        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);
            SerializeInfoIntoXmlNode(parentNode);
        }//END SerializeIntoXmlNode
        #endregion

        #region Security
        /// <summary>
        /// Supplies no authorization manager. How the base class treats null is decided there.
        /// </summary>
        protected override MITEBEX_IAuthorizationManager GetAuthorizationManager()
        {
            return null;
        }//END GetAuthorizationManager
        #endregion

        #region SearchHanlders
        /// <summary>
        /// Uses fullSearchHandlerKey as the command text and binds the dictionary through
        /// AddParameters. Each row must carry the code in column 0 and the XML in column 1. Each
        /// kept row gets its own XmlDocument, so the returned elements belong to separate
        /// documents.
        /// </summary>
        protected override KeyValuePair<MITEBEX_ICode, XmlNode>[] ExecuteFindBySearchHandler(string searchHandlerKey, string fullSearchHandlerKey, IDictionary<string, object> parameters, MITEBEX_IIdentityProfile identity)
        {
            List<KeyValuePair<MITEBEX_ICode, XmlNode>> result = new List<KeyValuePair<MITEBEX_ICode, XmlNode>>();

            IDbConnection cnn = GetNewConnection();
            try
            {
                using (IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, fullSearchHandlerKey))
                {
                    MITEBEX_UtilsDB.AddParameters(cmd, parameters);

                    cnn.Open();

                    using (SqlDataReader dr = (SqlDataReader)(cmd.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            XmlDocument doc = new XmlDocument();

                            // The code column must not be NULL. GetString throws before the
                            // readable-content check below can skip the row.
                            string code = dr.GetString(0);
                            System.Data.SqlTypes.SqlXml xmlContent = dr.GetSqlXml(1);
                            // Rows with a blank code or NULL XML are skipped silently rather than
                            // failing the whole search. Example: 3 rows, one with NULL content,
                            // yield 2 pairs.
                            if (MITEBEX_Utils.HasReadableContent(code) && (xmlContent != null) && !(xmlContent.IsNull) && !(object.Equals(xmlContent, DBNull.Value)))
                            {
                                XmlReader reader = xmlContent.CreateReader();
                                doc.Load(reader);

                                KeyValuePair<MITEBEX_ICode, XmlNode> item = new KeyValuePair<MITEBEX_ICode, XmlNode>(new MITEBEX_StringCode(code), doc.DocumentElement);
                                result.Add(item);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (cnn.State != ConnectionState.Closed) cnn.Close();
            }

            return result.ToArray();
        }//END ExecuteFindBySearchHandler
        /// <summary>
        /// Runs the count command with the given parameters. The first column of the scalar result
        /// must be a non-NULL int, because the unboxing cast throws on any other type or on null.
        /// </summary>
        protected override int ExecuteCountBySearchHandler(string countHandlerKey, string fullCountHandlerKey, IDictionary<string, object> parameters, MITEBEX_IIdentityProfile identity)
        {
            int count = 0;

            IDbConnection cnn = GetNewConnection();
            try
            {
                using (IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, fullCountHandlerKey))
                {
                    MITEBEX_UtilsDB.AddParameters(cmd, parameters);

                    cnn.Open();

                    count = (int)cmd.ExecuteScalar();
                }
            }
            finally
            {
                if (cnn.State != ConnectionState.Closed) cnn.Close();
            }

            return count;
        }//END ExecuteCountBySearchHandler
        #endregion

        /// <summary>
        /// Runs an arbitrary command text with the given command type and execution mode. An
        /// exception thrown by any step after opening, including parsing scriptType, still reaches
        /// the finally and closes the connection.
        /// </summary>
        public override object ExecuteScript(string script, string scriptType, string scriptMode, IDictionary<string, object> parameters, MITEBEX_IIdentityProfile identity)
        {
            object result = null;

            IDbConnection cnn = GetNewConnection();
            try
            {
                using (IDbCommand cmd = MITEBEX_UtilsDB.CreateCommand(cnn, script))
                {
                    cnn.Open();

                    // scriptType must name a CommandType member, matched case-sensitively, such as
                    // "Text" or "StoredProcedure". A numeric string such as "4" also parses, to
                    // StoredProcedure. An unknown name throws ArgumentException.
                    cmd.CommandType = (CommandType)Enum.Parse(typeof(CommandType), scriptType);

                    // Parameters are bound only when some are given, so a null dictionary is
                    // allowed here.
                    if ((parameters != null) && (parameters.Count > 0))
                    {
                        MITEBEX_UtilsDB.AddParameters(cmd, parameters);
                    }

                    // The mode string must match one of the three cases exactly, including case.
                    // Anything else raises error 5902345562.
                    switch (scriptMode)
                    {
                        // Returns the affected-row count boxed as an int, which is -1 when the
                        // command reports no count.
                        case "ExecuteNonQuery": result = cmd.ExecuteNonQuery(); break;
                        // The reader is returned to the caller and closes the connection when
                        // it is closed.
                        case "ExecuteReader": result = cmd.ExecuteReader(CommandBehavior.CloseConnection); break;
                        // Returns the first column of the first row, or null when there are no
                        // rows.
                        case "ExecuteScalar": result = cmd.ExecuteScalar(); break;
                        default: throw new MITEBEX_ArgumentException(5902345562, "Unsupported script mode: " + scriptMode, "scriptMode");
                    }
                }
            }
            finally
            {
                // The connection is left open only when a reader is handed back. The caller must
                // close that reader to release the connection. If ExecuteReader itself throws,
                // result is still null and the connection is closed here.
                if (!(result is IDataReader) && cnn.State != ConnectionState.Closed) cnn.Close();
            }


            return result;
        }//END ExecuteScript
    }//END CLASS
}//END NAMESPACE
