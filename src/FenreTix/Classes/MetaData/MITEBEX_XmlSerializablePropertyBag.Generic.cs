/*
 * Keeps string-keyed values in a SortedList, so enumeration, ToArray, the key arrays, the data
 * sets and the XML output all follow key order. The public mutators each raise their specific
 * event and then Changed: Add raises Added, Remove raises Removed and Clear raises Cleared, while
 * SetValue on an existing key raises only Changed. SerializeIntoXmlNode writes one element per
 * entry through SerializationProcessor and stamps its key attribute. FromXmlNode reads those
 * elements back through SetValue, using the template value from GetNewKVPInstance for each entry.
 * Subclasses tune the behaviour through GetInnerElementTagName, AllowNullItems and
 * CheckItemsValidityByReflectionInspection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.Security;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.MetaData
{
    /// <summary>
    /// A string-keyed, sorted bag that writes itself as one inner element per entry, holding the
    /// key in an attribute and the value as the element's content. In SafeMode a missing key
    /// reads as DefaultValue instead of throwing.
    /// </summary>
    [ComVisible(true)]
    [Serializable]
    public abstract class MITEBEX_XmlSerializablePropertyBag<T> : MITEBEX_XmlSerializableDeserializable, MITEBEX_IXmlSerializablePropertyBag<T>
    {
        /// <summary>
        /// Attribute on each inner element that holds the entry's key; SerializeIntoXmlNode writes
        /// it and FromXmlNode reads it, so both must use this same name.
        /// </summary>
        private const string _keyAttributeName = "key";

        /// <summary>
        /// Sorted by key, and SortedList.Add refuses a duplicate key, so each key appears at most
        /// once.
        /// </summary>
        protected SortedList<string, T> _internalList = new SortedList<string, T>();

        #region constructors

        protected MITEBEX_XmlSerializablePropertyBag()
        {
        }

        /// <summary>
        /// With safeMode on, the indexer getter returns defaultValue for an absent key instead of
        /// throwing.
        /// </summary>
        protected MITEBEX_XmlSerializablePropertyBag(bool safeMode, T defaultValue)
        {
            SafeMode = safeMode;
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// Goes through Add, so a null key throws; no handler can be attached yet while the
        /// constructor runs.
        /// </summary>
        protected MITEBEX_XmlSerializablePropertyBag(string key, T value)
        {
            Add(key, value);
        }

        #endregion

        #region rules

        /// <summary>
        /// The pair whose value is the template each entry read from XML is read into.
        /// </summary>
        protected abstract KeyValuePair<string, T> GetNewKVPInstance();

        /// <summary>
        /// Element name for each entry; FromXmlNode skips child elements with any other name, so
        /// overriding it changes both writing and reading.
        /// </summary>
        public virtual string GetInnerElementTagName()
        {
            return "property";
        }

        /// <summary>
        /// When this returns false, SetValue returns false and Add throws for a null value.
        /// </summary>
        public virtual bool AllowNullItems()
        {
            return true;
        }

        /// <summary>
        /// When this returns true, Add rejects values that MITEBEX_Utils.IsValidByReflection judges
        /// invalid.
        /// </summary>
        public virtual bool CheckItemsValidityByReflectionInspection()
        {
            return false;
        }

        public bool SafeMode { get; set; }

        public T DefaultValue { get; set; }

        #endregion

        #region events

        public event EventHandler<MITEBEX_EventArgs<KeyValuePair<string, T>>> Added;
        public event EventHandler<MITEBEX_EventArgs<KeyValuePair<string, T>>> Removed;
        public event EventHandler<MITEBEX_EventArgs<KeyValuePair<string, T>>> Cleared;
        public event EventHandler<MITEBEX_EventArgs<KeyValuePair<string, T>>> Changed;

        /// <summary>
        /// Wraps the key and value in a KeyValuePair; nothing is raised when no handler is
        /// attached.
        /// </summary>
        private void Raise(EventHandler<MITEBEX_EventArgs<KeyValuePair<string, T>>> handler, string key, T value)
        {
            if (handler != null) { handler(this, new MITEBEX_EventArgs<KeyValuePair<string, T>>(new KeyValuePair<string, T>(key, value))); }
        }

        #endregion

        #region IDictionary<string, T>

        public T this[string key]
        {
            get
            {
                T value;
                // Example: in a bag of ints with SafeMode true and DefaultValue 0, reading an
                // absent key returns 0 and adds nothing to the bag.
                if (_internalList.TryGetValue(key, out value)) { return value; }
                if (SafeMode) { return DefaultValue; }
                throw new MITEBEX_ArgumentException(5930L, "The key '" + key + "' is not in " + GetType(), "key");
            }
            set { SetValue(key, value); }
        }

        /// <summary>
        /// Adds the entry or replaces its value; false when the bag refuses the value.
        /// </summary>
        public bool SetValue(string key, T value)
        {
            // Refusals return false instead of throwing, so Add(IEnumerable) and FromXmlNode skip
            // a null key or a refused null value without an error.
            if (key == null || (value == null && !AllowNullItems())) { return false; }
            // A new key goes through Add, which raises Added and then Changed; an existing key is
            // overwritten in place and raises only Changed.
            if (!_internalList.ContainsKey(key))
            {
                Add(key, value);
                return true;
            }
            _internalList[key] = value;
            Raise(Changed, key, value);
            return true;
        }

        public void Add(string key, T value)
        {
            // Unlike SetValue, Add throws on refusal; SortedList.Add also throws for a key already
            // present, before any event is raised.
            if (key == null) { throw new MITEBEX_ArgumentNullException(5931L, "key", "Cannot add a null key to " + GetType()); }
            if (value == null && !AllowNullItems()) { throw new MITEBEX_ArgumentNullException(5932L, "value", "Cannot add a null value to " + GetType()); }
            CheckItemValidity(value);
            _internalList.Add(key, value);
            Raise(Added, key, value);
            Raise(Changed, key, value);
        }

        public void Add(KeyValuePair<string, T> item)
        {
            Add(item.Key, item.Value);
        }

        public void Add(IEnumerable<KeyValuePair<string, T>> items)
        {
            if (items == null) { return; }
            // Uses SetValue, so existing keys are overwritten and refused entries are skipped
            // rather than stopping the loop.
            foreach (KeyValuePair<string, T> kvp in items) { SetValue(kvp.Key, kvp.Value); }
        }

        public void Add(MITEBEX_IXmlSerializablePropertyBag<T> srcBag)
        {
            // The cast selects the IEnumerable overload, so the source's entries are merged
            // through SetValue.
            Add((IEnumerable<KeyValuePair<string, T>>)srcBag);
        }

        public bool ContainsKey(string key)
        {
            // A null key gives false here, whereas SortedList.ContainsKey throws on null.
            return key != null && _internalList.ContainsKey(key);
        }

        public bool Contains(KeyValuePair<string, T> item)
        {
            return ((ICollection<KeyValuePair<string, T>>)_internalList).Contains(item);
        }

        public bool TryGetValue(string key, out T value)
        {
            return _internalList.TryGetValue(key, out value);
        }

        public bool Remove(string key)
        {
            T value;
            // The value is fetched before removal so that the Removed and Changed events can carry
            // it.
            if (key == null || !_internalList.TryGetValue(key, out value)) { return false; }
            _internalList.Remove(key);
            Raise(Removed, key, value);
            Raise(Changed, key, value);
            return true;
        }

        public bool Remove(KeyValuePair<string, T> item)
        {
            // Removes only when both the key and the value match the stored pair.
            return Contains(item) && Remove(item.Key);
        }

        public void Clear()
        {
            _internalList.Clear();
            // Cleared and Changed carry a null key and the default value, since no single entry is
            // involved.
            Raise(Cleared, null, default(T));
            Raise(Changed, null, default(T));
        }

        public ICollection<string> Keys
        {
            get { return _internalList.Keys; }
        }

        public ICollection<T> Values
        {
            get { return _internalList.Values; }
        }

        public int Count
        {
            get { return _internalList.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void CopyTo(KeyValuePair<string, T>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, T>>)_internalList).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<string, T>> GetEnumerator()
        {
            return _internalList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _internalList.GetEnumerator();
        }

        #endregion

        #region arrays, data sets and search

        public KeyValuePair<string, T>[] ToArray()
        {
            return _internalList.ToArray();
        }

        public string[] ToKeysArray()
        {
            return _internalList.Keys.ToArray();
        }

        public DataSet ToKeysDataSet()
        {
            return GetDataSet(_internalList, true, false);
        }

        public DataSet ToValuesDataSet()
        {
            return GetDataSet(_internalList, false, true);
        }

        /// <summary>
        /// The entries whose key or value text contains searchString, ignoring case; an empty
        /// string finds all.
        /// </summary>
        public KeyValuePair<string, T>[] FindAsArrayBySearchString(string searchString, MITEBEX_IIdentityProfile identity)
        {
            // When MITEBEX_Utils.HasReadableContent rejects the search text, every entry is
            // returned.
            if (!MITEBEX_Utils.HasReadableContent(searchString)) { return ToArray(); }
            // An entry matches on either its key or the string form of its value, and entries stay
            // in key order.
            return _internalList.Where(kvp => MITEBEX_Utils.ContainsIgnoreCase(kvp.Key, searchString) || MITEBEX_Utils.ContainsIgnoreCase(MITEBEX_Utils.SafeCastToString(kvp.Value), searchString)).ToArray();
        }

        public DataSet FindAsDataSetBySearchString(string searchString, MITEBEX_IIdentityProfile identity)
        {
            // The resulting table has both the Key and the Value columns.
            return GetDataSet(FindAsArrayBySearchString(searchString, identity), true, true);
        }

        /// <summary>
        /// Replaces the content with the entries of value.
        /// </summary>
        public void Initialize(MITEBEX_IXmlSerializablePropertyBag<T> value, MITEBEX_IIdentityProfile identity)
        {
            // Clearing first raises Cleared and Changed; each copied entry then raises its own
            // events through SetValue.
            Clear();
            Add(value);
        }

        #endregion

        #region xml

        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);
            foreach (KeyValuePair<string, T> kvp in _internalList)
            {
                // When SerializationProcessor returns no node, an empty element is appended so the
                // key is still written; a parentNode that is itself the XmlDocument serves as the
                // element factory, since its OwnerDocument is null.
                XmlNode entry = SerializationProcessor.SerializeIntoXmlNode(parentNode, kvp.Value, GetInnerElementTagName())
                    ?? parentNode.AppendChild((parentNode.OwnerDocument ?? (XmlDocument)parentNode).CreateElement(GetInnerElementTagName()));
                ((XmlElement)entry).SetAttribute(_keyAttributeName, kvp.Key);
            }
        }

        public override void FromXmlNode(XmlNode nodo)
        {
            if (nodo == null) { throw new MITEBEX_ArgumentNullException(5933L, "nodo", "Cannot deserialize " + GetType() + " from a null node"); }
            // The list is cleared directly, so no Cleared or Changed events fire for the old
            // entries; each loaded entry then raises events through SetValue.
            _internalList.Clear();
            string innerTagName = GetInnerElementTagName();
            foreach (XmlNode child in nodo.ChildNodes)
            {
                // Text, comments and elements with other names are ignored.
                if (child.NodeType != XmlNodeType.Element || child.Name != innerTagName) { continue; }
                // A missing key attribute gives null, which SetValue refuses, so that element is
                // dropped.
                string key = MITEBEX_UtilsXml.SafeAttributeGet(child, _keyAttributeName, null);
                T template = GetNewKVPInstance().Value;
                // A null template is stored as it is, subject to AllowNullItems, without reading
                // the element's content.
                SetValue(key, template == null ? template : SerializationProcessor.FromXmlNode<T>(child, template));
            }
        }

        #endregion

        #region private utils

        private void CheckItemValidity(T value)
        {
            // Null values skip the reflection check; otherwise the check runs only when the
            // subclass opts in.
            if (value != null && CheckItemsValidityByReflectionInspection() && !MITEBEX_Utils.IsValidByReflection(value))
            {
                throw new MITEBEX_ArgumentException(5934L, "Cannot add the invalid value '" + value + "' to " + GetType(), "value");
            }
        }

        private static DataSet GetDataSet(IEnumerable<KeyValuePair<string, T>> items, bool withKeys, bool withValues)
        {
            DataSet ds = new DataSet();
            // One table named "properties" with only the requested columns; values are stored as
            // text through SafeCastToString.
            DataTable table = ds.Tables.Add("properties");
            if (withKeys) { table.Columns.Add("Key", typeof(string)); }
            if (withValues) { table.Columns.Add("Value", typeof(string)); }
            foreach (KeyValuePair<string, T> kvp in items)
            {
                DataRow row = table.NewRow();
                if (withKeys) { row["Key"] = kvp.Key; }
                if (withValues) { row["Value"] = MITEBEX_Utils.SafeCastToString(kvp.Value); }
                table.Rows.Add(row);
            }
            return ds;
        }

        #endregion
    }
}
