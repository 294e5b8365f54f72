/*
 * A list of strings written to XML with each string in an "item" element. It tells the base list
 * to refuse duplicates and nulls and to skip reflection-based item checks. It also adds a bulk Add
 * that feeds a sequence through the single-item Add one string at a time.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Xml
{
    [ComVisible(true)]
    public class MITEBEX_XmlSerializableStringList : MITEBEX_XmlWeakTypedSerializableDeserializableList<string>
    {
        #region constructors

        public MITEBEX_XmlSerializableStringList()
            : base()
        {
        }

        public MITEBEX_XmlSerializableStringList(string item)
            : base(item)
        {
        }

        public MITEBEX_XmlSerializableStringList(string[] array)
            : base(array)
        {
        }

        public MITEBEX_XmlSerializableStringList(List<string> list)
            : base(list)
        {
        }

        public MITEBEX_XmlSerializableStringList(MITEBEX_XmlWeakTypedSerializableDeserializableList<string> srcList)
            : base(srcList)
        {
        }

        /// <summary>
        /// Starting value for an item read from XML. The node is not read here.
        /// </summary>
        protected override string GetNewItemInstance(System.Xml.XmlNode n)
        {
            return string.Empty;
        }

        #endregion

        #region utils

        public override bool AllowDuplicatedItems()
        {
            return false;
        }

        public override bool AllowNullItems()
        {
            return false;
        }

        public override string GetInnerElementTagName()
        {
            return "item";
        }

        public override bool CheckItemsValidityByReflectionInspection()
        {
            return false;
        }

        /// <summary>
        /// Items go through the single-item Add in sequence order, so its rules apply to each one.
        /// A null sequence throws when enumerated.
        /// </summary>
        public void Add(IEnumerable<string> list)
        {
            foreach (string iStr in list)
            {
                this.Add(iStr);
            }
        }

        #endregion
    }
}
