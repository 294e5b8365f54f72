/*
 * Base for lists of codes, with a string-code list built on it. The overrides tell the base list
 * to refuse duplicates and nulls, to skip the reflection-based item check, and to use "code" as
 * each item's element name. Membership depends on equal Value strings, not on being the same
 * instance.
 */
using System.Xml;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;
using log4net;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Codes
{
    [ComVisible(true)]
    public abstract class MITEBEX_CodesList<T> : MITEBEX_XmlSerializableDeserializableList<T> where T : MITEBEX_ICode
    {
        public override bool AllowDuplicatedItems()
        {
            return false;
        }

        public override bool AllowNullItems()
        {
            return false;
        }

        /// <summary>
        /// A null item is never contained. Null entries are skipped, and the first entry with the
        /// same Value returns true.
        /// </summary>
        public override bool Contains(T item)
        {
            if (item == null) { return false; }
            foreach (T iCode in this)
            {
                if (iCode != null)
                {
                    if (iCode.Value == item.Value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override bool CheckItemsValidityByReflectionInspection()
        {
            return false;
        }

        public override string GetInnerElementTagName()
        {
            return "code";
        }
    }

    [ComVisible(true)]
    public class MITEBEX_StringCodesList : MITEBEX_CodesList<MITEBEX_StringCode>
    {
        protected override MITEBEX_StringCode GetNewItemInstance(XmlNode n)
        {
            return new MITEBEX_StringCode();
        }
    }
}
