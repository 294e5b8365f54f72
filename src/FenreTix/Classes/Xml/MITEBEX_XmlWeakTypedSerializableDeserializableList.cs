/*
 * Keeps an ordered list of T that enforces its subclass's rules and reads and writes itself as
 * XML. Add, Insert and the indexer all check an item with CheckItemValue and then look for a
 * duplicate through Contains before _items changes, so a rejected item leaves the list and its
 * events untouched. Each call that changes the list raises its own event and then Changed.
 * FromXmlNode clears the list and rebuilds it through the same Add, so items read from XML meet
 * the same rules as items added in code. SerializeIntoXmlNode writes the base content first, then
 * each item in list order under the inner tag name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.Security;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Xml
{
    /// <summary>
    /// A list that writes itself as &lt;tag&gt;&lt;inner/&gt;...&lt;/tag&gt; and reads itself back.
    /// Every way in (add, insert, assign) applies the subclass rules: no nulls unless
    /// AllowNullItems, no duplicates unless AllowDuplicatedItems, and, when
    /// CheckItemsValidityByReflectionInspection, no item whose IsValid property is false.
    /// </summary>
    [ComVisible(true)]
    [Serializable]
    public abstract class MITEBEX_XmlWeakTypedSerializableDeserializableList<T> : MITEBEX_XmlSerializableDeserializable,
        MITEBEX_IXmlWeakTypedSerializableDeserializableList<T>
    {
        /// <summary>
        /// The only storage. Its order is the order of enumeration, of serialization and of the
        /// DataSet rows.
        /// </summary>
        private readonly List<T> _items = new List<T>();

        #region constructors

        protected MITEBEX_XmlWeakTypedSerializableDeserializableList()
        {
        }

        protected MITEBEX_XmlWeakTypedSerializableDeserializableList(T item)
        {
            // This Add runs inside the base constructor, so the subclass's rule methods are called
            // before the subclass constructor body has run. They must not depend on anything that
            // body sets. The same holds for the other constructors below.
            Add(item);
        }

        protected MITEBEX_XmlWeakTypedSerializableDeserializableList(T[] array)
        {
            Add(array);
        }

        protected MITEBEX_XmlWeakTypedSerializableDeserializableList(List<T> list)
        {
            Add(list);
        }

        protected MITEBEX_XmlWeakTypedSerializableDeserializableList(MITEBEX_IXmlWeakTypedSerializableDeserializableList<T> srcList)
        {
            Add(srcList);
        }

        #endregion

        #region rules given by the subclasses

        /// <summary>
        /// Creates the item for one inner element; the list then reads the element into it.
        /// </summary>
        protected abstract T GetNewItemInstance(XmlNode n);

        /// <summary>
        /// The rule methods are called again on every check and never cached, so a subclass may
        /// change its answers at run time.
        /// </summary>
        public abstract bool AllowDuplicatedItems();

        public abstract bool AllowNullItems();

        public abstract bool CheckItemsValidityByReflectionInspection();

        /// <summary>
        /// The same name marks each written item, selects the children FromXmlNode reads, and names
        /// the table and its column in GetAllDataSet.
        /// </summary>
        public abstract string GetInnerElementTagName();

        /// <summary>
        /// Throws when the item breaks the null or validity rule.
        /// </summary>
        protected virtual void CheckItemValue(T item)
        {
            // For a value-type T this test is never true, so the null rule never applies to value
            // types.
            if (item == null)
            {
                if (!AllowNullItems()) { throw new MITEBEX_ArgumentNullException(5920L, "item", "Cannot add a null item to " + GetType()); }
                // An allowed null returns here, so the reflection check never receives null.
                return;
            }

            if (CheckItemsValidityByReflectionInspection() && !MITEBEX_Utils.IsValidByReflection(item))
            {
                throw new MITEBEX_ArgumentException(5921L, "Cannot add the invalid item '" + item + "' to " + GetType(), "item");
            }
        }

        protected virtual void SerializeItem(XmlNode parentNode, T item)
        {
            // Each item becomes its own child of parentNode.
            SerializationProcessor.SerializeIntoXmlNode(parentNode, item, GetInnerElementTagName(), MITEBEX_TypeSerializationMode.DontSerialize);
        }

        #endregion

        #region events

        public event EventHandler<MITEBEX_EventArgs<T>> Inserted;
        public event EventHandler<MITEBEX_EventArgs<T>> Added;
        public event EventHandler<MITEBEX_EventArgs<T>> AddedOrInserted;
        public event EventHandler<MITEBEX_EventArgs<T>> Removed;
        public event EventHandler<MITEBEX_EventArgs<T>> Cleared;
        public event EventHandler<MITEBEX_EventArgs<T>> Changed;
        public event EventHandler<MITEBEX_EventArgs<int>> PreAssign;
        public event EventHandler<MITEBEX_EventArgs<int>> PostAssign;

        private void Raise<TArg>(EventHandler<MITEBEX_EventArgs<TArg>> handler, TArg value)
        {
            // handler is null when nothing is subscribed.
            if (handler != null) { handler(this, new MITEBEX_EventArgs<TArg>(value)); }
        }

        #endregion

        #region IList<T>

        public T this[int index]
        {
            get { return _items[index]; }
            set
            {
                // The checks run before any event is raised. Example: for [a, b], setting [1] = b
                // passes because b equals the current item, while setting [1] = a throws because a
                // is already at 0. Assignment raises PreAssign and PostAssign with the index, not
                // Added.
                CheckItemValue(value);
                // Assigning an item equal to the one already at index is no duplicate.
                if (!AllowDuplicatedItems() && value != null && !Equals(_items[index], value) && Contains(value)) { throw Duplicate(value); }
                Raise(PreAssign, index);
                _items[index] = value;
                Raise(PostAssign, index);
                Raise(Changed, value);
            }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(T item)
        {
            // CheckNew throws before _items changes. Handlers then see Added, AddedOrInserted and
            // Changed, in that order.
            CheckNew(item);
            _items.Add(item);
            Raise(Added, item);
            Raise(AddedOrInserted, item);
            Raise(Changed, item);
        }

        public void Insert(int index, T item)
        {
            CheckNew(item);
            // An index out of range is rejected by List.Insert only after the rule checks have
            // passed.
            _items.Insert(index, item);
            Raise(Inserted, item);
            Raise(AddedOrInserted, item);
            Raise(Changed, item);
        }

        public bool Remove(T item)
        {
            // Only the first equal item is removed. IndexOf is not virtual and compares as List
            // does, even where Contains is overridden.
            int index = IndexOf(item);
            if (index < 0) { return false; }
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            // The item is read before removal so that Removed and Changed can carry it.
            T item = _items[index];
            _items.RemoveAt(index);
            Raise(Removed, item);
            Raise(Changed, item);
        }

        public void Clear()
        {
            // No per-item Removed event is raised. Cleared and Changed carry default(T), not the
            // removed items.
            _items.Clear();
            Raise(Cleared, default(T));
            Raise(Changed, default(T));
        }

        /// <summary>
        /// Overriding this changes how CheckNew and the indexer detect duplicates.
        /// </summary>
        public virtual bool Contains(T item)
        {
            return _items.Contains(item);
        }

        public int IndexOf(T item)
        {
            return _items.IndexOf(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        #endregion

        #region bulk and order

        public void Add(T[] array)
        {
            if (array == null) { return; }
            // Items are added one at a time. For [a, b, a] with duplicates refused, a and b stay
            // added and the second a throws. A null array adds nothing.
            foreach (T item in array) { Add(item); }
        }

        public void Add(List<T> list)
        {
            if (list == null) { return; }
            foreach (T item in list) { Add(item); }
        }

        public void Add(MITEBEX_IXmlWeakTypedSerializableDeserializableList<T> srcList)
        {
            if (srcList == null) { return; }
            foreach (T item in srcList) { Add(item); }
        }

        /// <summary>
        /// Moves the item by step places, stopping at either end, and returns where it ends up.
        /// </summary>
        public int MoveByStep(int index, int step)
        {
            T item = _items[index];
            // The index is clamped to the ends. Count 5, index 3, step 4: min(4, 7) = 4, so the
            // item moves to 4. Index 0, step -1: max(0, -1) = 0, no move and no Changed. An
            // invalid index throws at the read above.
            int newIndex = Math.Max(0, Math.Min(_items.Count - 1, index + step));
            if (newIndex != index)
            {
                _items.RemoveAt(index);
                _items.Insert(newIndex, item);
                Raise(Changed, item);
            }
            return newIndex;
        }

        public int MoveUp(int index)
        {
            // Up means toward index 0.
            return MoveByStep(index, -1);
        }

        public int MoveDown(int index)
        {
            return MoveByStep(index, 1);
        }

        public void Reverse()
        {
            _items.Reverse();
            // Changed carries default(T) here because no single item is involved.
            Raise(Changed, default(T));
        }

        public void Reverse(int index, int count)
        {
            _items.Reverse(index, count);
            Raise(Changed, default(T));
        }

        public T[] ToArray()
        {
            return _items.ToArray();
        }

        public List<T> ToList()
        {
            return new List<T>(_items);
        }

        public string[] ToStringArray()
        {
            return _items.ConvertAll(i => MITEBEX_Utils.SafeCastToString(i)).ToArray();
        }

        /// <summary>
        /// One table with one "item" column holding the text of each item.
        /// </summary>
        public DataSet GetAllDataSet()
        {
            DataSet ds = new DataSet();
            // The table and its only column are both named by GetInnerElementTagName. Each row
            // holds one item's text, in list order.
            DataTable table = ds.Tables.Add(GetInnerElementTagName());
            table.Columns.Add(GetInnerElementTagName(), typeof(string));
            foreach (string s in ToStringArray()) { table.Rows.Add(s); }
            return ds;
        }

        #endregion

        #region search and initialization

        /// <summary>
        /// The items whose text contains searchString, ignoring case; an empty string finds all.
        /// </summary>
        public virtual T[] FindAsArrayBySearchString(string searchString, MITEBEX_IIdentityProfile identity)
        {
            // When HasReadableContent rejects searchString, the result is a copy of every item.
            if (!MITEBEX_Utils.HasReadableContent(searchString)) { return ToArray(); }
            return _items.FindAll(i => MITEBEX_Utils.ContainsIgnoreCase(MITEBEX_Utils.SafeCastToString(i), searchString)).ToArray();
        }

        /// <summary>
        /// Replaces the content with the items of value.
        /// </summary>
        public void Initialize(MITEBEX_IXmlWeakTypedSerializableDeserializableList<T> value, MITEBEX_IIdentityProfile identity)
        {
            // Clear raises Cleared and Changed first. A null value leaves the list empty. An item
            // that breaks a rule throws and leaves the items before it added.
            Clear();
            Add(value);
        }

        #endregion

        #region xml

        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);
            // Items are appended to the same parentNode after whatever the base wrote there.
            foreach (T item in _items) { SerializeItem(parentNode, item); }
        }

        public override void FromXmlNode(XmlNode nodo)
        {
            if (nodo == null) { throw new MITEBEX_ArgumentNullException(5922L, "nodo", "Cannot deserialize " + GetType() + " from a null node"); }
            // Clearing happens only after the null check, so a null node leaves the content as it
            // was.
            Clear();
            string innerTagName = GetInnerElementTagName();
            foreach (XmlNode child in nodo.ChildNodes)
            {
                // Text, comments and elements with other names are skipped.
                if (child.NodeType != XmlNodeType.Element || child.Name != innerTagName) { continue; }
                T item = GetNewItemInstance(child);
                // A null instance is added without reading the element, and Add accepts it only
                // when AllowNullItems. A duplicate in the XML throws partway through, keeping the
                // items read before it.
                Add(item == null ? item : SerializationProcessor.FromXmlNode<T>(child, item));
            }
        }

        public override string ToString()
        {
            return GetType() + "(" + MITEBEX_Utils.GetCSV(_items) + ")";
        }

        #endregion

        #region private utils

        private void CheckNew(T item)
        {
            CheckItemValue(item);
            // Nulls are left out of the duplicate test, so once AllowNullItems allows them,
            // several nulls may be stored.
            if (!AllowDuplicatedItems() && item != null && Contains(item)) { throw Duplicate(item); }
        }

        private MITEBEX_ArgumentException Duplicate(T item)
        {
            return new MITEBEX_ArgumentException(5923L, "The item '" + item + "' is already in " + GetType() + ", which doesn't allow duplicated items", "item");
        }

        #endregion
    }
}
