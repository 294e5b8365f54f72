/*
 * Holds items in a list until MaxSize is reached, then writes the list as XML to Writer, flushes
 * and closes it, and clears the list. A subclass supplies the empty list through GetNewItemsList
 * and must assign Writer before each flush. The buffered items are also serialized with the object
 * itself, under an "items" element.
 */
using System;
using System.IO;
using System.Xml;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Xml {
    [System.Runtime.InteropServices.ComVisible(true)]
    public abstract class MITEBEX_XmlSerializableBufferedWriter<T> : MITEBEX_XmlSerializableDeserializable
        where T : MITEBEX_IXmlSerializableDeserializable
    {
        #region membri statici

        private const string _itemsTagName = "items";

        #endregion

        #region Membri di istanza

        private StreamWriter _writer = null;
        private MITEBEX_XmlSerializableDeserializableList<T> _items = null;

        #endregion


        /// <summary>
        /// Questa implementazione deve restituire un nuovo oggetto MITEBEX_XmlSerializableDeserializableList oppure sottoclasse
        /// </summary>
        protected abstract object GetNewItemsList();

        #region Costruttori
        public MITEBEX_XmlSerializableBufferedWriter() {
            // The abstract factory runs from this base constructor, before the derived constructor
            // body, so the override cannot rely on state set there. A result of any other type
            // fails this cast.
            this._items = (MITEBEX_XmlSerializableDeserializableList<T>)GetNewItemsList();
        }
        #endregion

        private int _maxSize = 100;

        #region Proprietà
        public int MaxSize {
            get {
                return _maxSize;
            }
            set {
                // With 5 pending items, setting 0 or 3 throws. Setting 5 is allowed, and the next
                // Add then flushes at 6 items.
                if (value <= 0) {
                    throw new MITEBEX_ArgumentException(573L, "The max size must be greater that zero", "value");
                }

                if (value < Items.Count) {
                    throw new MITEBEX_ArgumentException(574L, "Cannot set a MaxSize lower that the current number of items", "value");
                }

                _maxSize = value;
            }
        }

        public StreamWriter Writer {
            get {
                return _writer;
            }
            set {
                if (value == null) {
                    throw new MITEBEX_ArgumentNullException(575L,"value","Cannot set a null writer");
                }
                _writer = value;
            }
        }

        protected MITEBEX_XmlSerializableDeserializableList<T> Items {
            get {
                return _items;
            }
        }
        #endregion

        #region Metodi Pubblici

        public virtual void Add(T newItem) {
            Items.Add(newItem);
            // The flush happens inside the Add that reaches the limit: with MaxSize 100, the 100th
            // Add writes all 100 items and leaves the buffer empty.
            if (Items.Count >= MaxSize) {
                Flush();
            }
        }

        public virtual void Flush() {

            if (Writer == null) {
                throw new MITEBEX_InvalidOperationException(576L, "Cannot flush the buffer since the writer was not set");
            }

            Writer.Write(GetPendingContent());
            Writer.Flush();
            // The writer is closed after every batch, so a new Writer has to be assigned before
            // the next Flush writes.
            Writer.Close();

            // Items are cleared only after the write succeeds; if writing throws, they stay
            // buffered.
            Items.Clear();
        }

        protected virtual string GetPendingContent() {
           // The list serializes itself through ToXmlDom, so the whole batch becomes one XML
           // document string.
           return Items.ToXmlDom().OuterXml;
        }

        #endregion

        #region Overrides di MITEBEX_XmlSerializableDeserializable

        public override void SerializeIntoXmlNode(XmlNode parentNode) {
            base.SerializeIntoXmlNode(parentNode);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, Items, _itemsTagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }

        public override void FromXmlNode(XmlNode nodo) {
            if(nodo ==null){
                throw new MITEBEX_ArgumentNullException(577L,"nodo","Unable to deserialize because the given xml node is null");
            }

            // Replaces the buffer with the list read from the "items" child of the given node.
            _items = SerializationProcessor.FromParentXmlNode<MITEBEX_XmlSerializableDeserializableList<T>>(nodo, this.Items, _itemsTagName);
        }

        #endregion
    }
}
