/*
 * Adds DataSet lookup to a list of XML serializable items. A search string goes through
 * MITEBEX_Utils.SafeCastToString, then this list's FindAsArrayBySearchString with the caller's
 * identity, and a new MITEBEX_DataAdapter turns the matching items into a DataSet.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Data;
using FenreTix.Classes.Security;
using FenreTix.Classes.DesignPatterns.Adapter;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Xml
{
    /// <summary>
    /// Exposed to COM, and abstract with only protected constructors, so it is used through derived
    /// classes.
    /// </summary>
    [ComVisible(true)]
    public abstract class MITEBEX_XmlSerializableDeserializableList<T> : MITEBEX_XmlWeakTypedSerializableDeserializableList<T>,
        MITEBEX_IXmlSerializableDeserializableList<T>, MITEBEX_IXmlWeakTypedSerializableDeserializableList<T>
        where T : MITEBEX_IXmlSerializableDeserializable
    {
        #region Constructor

        protected MITEBEX_XmlSerializableDeserializableList()
        {
            // Should be empty.
        }

        /// <summary>
        /// Each non-empty constructor hands its item, array, list or source list straight to the
        /// base class constructor.
        /// </summary>
        protected MITEBEX_XmlSerializableDeserializableList(T item)
            : base(item)
        {

        }

        protected MITEBEX_XmlSerializableDeserializableList(T[] array)
            : base(array)
        {

        }

        protected MITEBEX_XmlSerializableDeserializableList(List<T> list)
            : base(list)
        {

        }

        protected MITEBEX_XmlSerializableDeserializableList(MITEBEX_XmlWeakTypedSerializableDeserializableList<T> srcList)
            : base(srcList)
        {

        }

        #endregion

        #region MITEBEX_IFindAsDataSet Implementation

        public DataSet FindAsDataSet(MITEBEX_IIdentityProfile identity)
        {
            // Passes an empty search string, so what comes back depends on how
            // FindAsArrayBySearchString treats an empty filter.
            return FindAsDataSetBySearchString(string.Empty, identity);
        }

        public DataSet FindAsDataSetBySearchString(string searchString, MITEBEX_IIdentityProfile identity)
        {
            string strSearch = MITEBEX_Utils.SafeCastToString(searchString);

            T[] items =
                this.FindAsArrayBySearchString(strSearch, identity);

            MITEBEX_DataAdapter adapter =
                new MITEBEX_DataAdapter();

            return
                adapter.GetDataSet<T>(items);
        }

        #endregion
    }
}
