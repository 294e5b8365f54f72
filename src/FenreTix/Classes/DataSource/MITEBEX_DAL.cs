/*
 * Implements the writable side of a data store on top of the read-only one: each public operation
 * checks its key (and, for saves, the data and whether the save is allowed), then hands off to an
 * Execute hook that a concrete store provides. Search and count calls first turn the caller's
 * short handler key into the full handler text held in _searchHandlers, which FromXmlNode fills
 * from the store's configuration and SerializeInfoIntoXmlNode writes back. CheckDataExistence also
 * reports each result to DataExistenceChecked subscribers.
 */
namespace FenreTix.Classes.DataSource {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Xml;
    using FenreTix.Classes.Codes;
    using FenreTix.Classes.MetaData;
    using FenreTix.Classes.Security;
    using FenreTix.Classes.Services;
    using FenreTix.Classes.Utils;
    using log4net;

    /// <summary>
    /// The base of the writable DALs. Its public methods check their arguments and whether the
    /// save is allowed, then call the Execute* hooks the stores implement. Search and count
    /// handlers are named by a key; the configuration (&lt;searchHandlers&gt;) maps each key to
    /// the full handler the store runs.
    /// </summary>
    [ComVisible(true)]
    public abstract class MITEBEX_DAL : MITEBEX_ReadOnlyDAL, MITEBEX_IDAL {
        /// <summary>
        /// Shared by all instances; only SaveData writes to it, at debug level.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_DAL));

        /// <summary>
        /// The same element name is used for reading in FromXmlNode and for writing in
        /// SerializeInfoIntoXmlNode, so a configuration written by one reads back with the other.
        /// </summary>
        private const string _searchHandlersTagName = "searchHandlers";

        /// <summary>
        /// Maps a short handler key to the full handler text passed to the hooks; it starts empty,
        /// so until FromXmlNode fills it every FindBySearchHandler and CountBySearchHandler call
        /// throws in GetFullHandlerKey.
        /// </summary>
        private MITEBEX_XmlSerializablePropertyBag _searchHandlers = new MITEBEX_XmlSerializablePropertyBag();

        /// <summary>
        /// Raised after every CheckDataExistence.
        /// </summary>
        public event EventHandler<MITEBEX_DataSourceExistenceCheckedEventArgs> DataExistenceChecked;

        protected MITEBEX_DAL(MITEBEX_IService environmentHook)
            : base(environmentHook) {
        }

        #region hooks
        /// <summary>
        /// Reached from SaveData only after the data and key are non-null and
        /// CheckIfDataSaveIsAllowed returned true, so overrides need not repeat those checks.
        /// </summary>
        protected abstract MITEBEX_IBackupCode[] ExecuteSaveData(XmlNode data, MITEBEX_ICode key, MITEBEX_DataSourceSaveMode saveMode, MITEBEX_IIdentityProfile identity);

        /// <summary>
        /// Reached from DeleteData after the null-key check only; no permission check runs before a
        /// delete.
        /// </summary>
        protected abstract void ExecuteDeleteData(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity);

        protected abstract bool ExecuteCheckDataExistence(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity);

        protected abstract MITEBEX_ICode[] ExecuteGetAllKeys();

        /// <summary>
        /// Default for stores without search support. It is reached only after GetFullHandlerKey
        /// found the key in the configuration, so an unconfigured key fails with 5956 before this
        /// 5950 can be thrown.
        /// </summary>
        protected virtual KeyValuePair<MITEBEX_ICode, XmlNode>[] ExecuteFindBySearchHandler(string searchHandlerKey, string fullSearchHandlerKey, IDictionary<string, object> parameters, MITEBEX_IIdentityProfile identity) {
            throw new MITEBEX_InvalidOperationException(5950L, this + " has no search handlers");
        }

        protected virtual int ExecuteCountBySearchHandler(string countHandlerKey, string fullCountHandlerKey, IDictionary<string, object> parameters, MITEBEX_IIdentityProfile identity) {
            throw new MITEBEX_InvalidOperationException(5951L, this + " has no count handlers");
        }

        /// <summary>
        /// Unlike the other Execute members this one is public and is itself the interface method,
        /// so callers reach it with no argument checks in between; stores that run scripts override
        /// it.
        /// </summary>
        public virtual object ExecuteScript(string script, string scriptType, string scriptMode, IDictionary<string, object> parameters, MITEBEX_IIdentityProfile identity) {
            throw new MITEBEX_InvalidOperationException(5952L, this + " cannot execute scripts");
        }

        public abstract MITEBEX_IBackupCode[] GetAllBackupCodes(MITEBEX_IBackupableCode itemKey);

        public abstract bool CheckBackupDataExistence(MITEBEX_IBackupCode backupKey);

        public abstract XmlNode LoadBackupData(MITEBEX_IBackupCode backupKey);

        public abstract void DeleteBackupData(MITEBEX_IBackupCode backupKey);

        public abstract MITEBEX_ICode[] GetAllResourcesCodes(MITEBEX_ICode itemCode);

        public abstract MITEBEX_ICode FindResourceByCode(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode, bool generateNewResourceCodeIfNotFound);

        public abstract MITEBEX_ICode[] SaveResource(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode, MemoryStream resourceContent);

        public abstract void DeleteResource(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode);
        #endregion hooks

        #region MITEBEX_IDAL
        /// <summary>
        /// Checks run in this order: null data (5953), null key (5955), then the permission check
        /// (5954), so a null key is reported as an argument error and not as a refused save.
        /// </summary>
        public MITEBEX_IBackupCode[] SaveData(XmlNode data, MITEBEX_ICode key, MITEBEX_DataSourceSaveMode saveMode, MITEBEX_IIdentityProfile identity) {
            if (data == null) { throw new MITEBEX_ArgumentNullException(5953L, "data", "Cannot save null data into " + this); }
            CheckKey(key);
            // A refusal throws instead of returning an empty array, so an empty result from
            // SaveData means the save ran and made no backups.
            if (!CheckIfDataSaveIsAllowed(key, identity)) {
                throw new MITEBEX_InvalidOperationException(5954L, "Saving '" + key + "' into " + this + " is not allowed");
            }
            _log.Debug("Saving '" + key + "' into " + this + " (" + saveMode + ")");
            return ExecuteSaveData(data, key, saveMode, identity);
        }

        public void DeleteData(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity) {
            CheckKey(key);
            ExecuteDeleteData(key, identity);
        }

        public bool CheckDataExistence(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity) {
            CheckKey(key);
            // The event is raised only after the hook returns, so handlers see the found result;
            // if the hook throws, no event is raised.
            bool found = ExecuteCheckDataExistence(key, identity);
            if (DataExistenceChecked != null) {
                DataExistenceChecked(this, new MITEBEX_DataSourceExistenceCheckedEventArgs(key, identity, found));
            }
            return found;
        }

        /// <summary>
        /// A save needs a valid store and a key with a readable value.
        /// </summary>
        public virtual bool CheckIfDataSaveIsAllowed(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity) {
            // All three conditions must hold. Because this method is public and callable on its
            // own, a null key yields false here instead of an exception; through SaveData a null
            // key has already thrown in CheckKey.
            return IsValid && key != null && MITEBEX_Utils.HasReadableContent(key.Value);
        }

        public MITEBEX_ICode[] GetAllKeys() {
            // Passes straight through with no IsValid or identity check.
            return ExecuteGetAllKeys();
        }

        public KeyValuePair<MITEBEX_ICode, XmlNode>[] FindBySearchHandler(string searchHandlerKey, IDictionary<string, object> parameters, MITEBEX_IIdentityProfile identity) {
            // The hook receives both the short key and the resolved full handler; resolution
            // throws 5956 before the hook runs if the key has no readable content or is not
            // configured.
            return ExecuteFindBySearchHandler(searchHandlerKey, GetFullHandlerKey(searchHandlerKey), parameters, identity);
        }

        public int CountBySearchHandler(string countHandlerKey, IDictionary<string, object> parameters, MITEBEX_IIdentityProfile identity) {
            return ExecuteCountBySearchHandler(countHandlerKey, GetFullHandlerKey(countHandlerKey), parameters, identity);
        }
        #endregion MITEBEX_IDAL

        #region xml
        /// <summary>
        /// Writes the configuration of the store (here, the search handlers); stores that want it
        /// in their XML call it from their SerializeIntoXmlNode.
        /// </summary>
        public virtual void SerializeInfoIntoXmlNode(XmlNode parentNode) {
            // Nothing is written while the map is empty, so a store with no handlers gets no
            // searchHandlers element; FromXmlNode supplies a new empty bag as its default when
            // reading.
            if (_searchHandlers.Count > 0) {
                SerializationProcessor.SerializeIntoXmlNode(parentNode, _searchHandlers, _searchHandlersTagName);
            }
        }

        public override void FromXmlNode(XmlNode nodo) {
            base.FromXmlNode(nodo);
            // base.FromXmlNode runs first so inherited settings load before the handler map, and
            // the map is replaced rather than merged, so handlers held before the reload are
            // dropped.
            _searchHandlers = SerializationProcessor.FromParentXmlNode(nodo, new MITEBEX_XmlSerializablePropertyBag(), _searchHandlersTagName);
        }
        #endregion xml

        #region private utils
        private void CheckKey(MITEBEX_ICode key) {
            if (key == null) { throw new MITEBEX_ArgumentNullException(5955L, "key", "Cannot use a null key with " + this); }
        }

        /// <summary>
        /// Example: with the map {"byName" -&gt; its full handler}, "byName" returns that full
        /// handler while "byAge" throws 5956 naming this store.
        /// </summary>
        private string GetFullHandlerKey(string handlerKey) {
            if (!MITEBEX_Utils.HasReadableContent(handlerKey) || !_searchHandlers.ContainsKey(handlerKey)) {
                throw new MITEBEX_ArgumentException(5956L, "The handler '" + handlerKey + "' is not configured in " + this, "handlerKey");
            }
            return _searchHandlers[handlerKey];
        }
        #endregion private utils
    }
}
