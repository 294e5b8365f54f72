using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Collections.Generic;
using FenreTix.Classes.Xml;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Globalization {
    /// <summary>
    /// Defines a published interface of a provider of culture name list
    /// </summary>
    public interface MITEBEX_ICultureNamesList : IList<string> {
        /// <summary>
        /// Gets a valid CultureInfo instance for a culture name.
        /// If the array is null or empty, then a null is returned.
        /// If the given culture name is not defined then the first culture name
        /// (previously checked during the load) is used.
        /// </summary>
        /// <param name="cultureName"></param>
        /// <returns>a valid culture info or null.</returns>
        CultureInfo GetCultureInfoFallBack(string cultureName);
    }

    /// <summary>
    /// A simple culture name list.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_CultureNamesList : MITEBEX_XmlSerializableStringList, MITEBEX_ICultureNamesList {

        /// <summary>
        /// Creates a new instance of <see cref="MITEBEX_CultureNamesList"/>.
        /// </summary>
        public MITEBEX_CultureNamesList() { }
        /// <summary>
        /// Creates a new instance of <see cref="MITEBEX_CultureNamesList"/> using
        /// a single initial item.
        /// <param name="item">the first item that will be used to populate the internal list</param>
        /// </summary>
        public MITEBEX_CultureNamesList(string item) : base(item) {
        }
        /// <summary>
        /// <para>Initializes a new instance copying up to the System.Int32.MaxValue
        /// items from the given array.</para>
        /// </summary>
        public MITEBEX_CultureNamesList(string[] array) : base(array) { }
        /// <summary>
        /// <para>Initializes a new instance copying up to the System.Int32.MaxValue
        /// items from the given list.</para>
        /// </summary>
        public MITEBEX_CultureNamesList(List<string> list) : base(list) { }

        /// <summary>
        /// Initialize a new instance copying up to the System.Int32.MaxValue
        /// items from the given source list.
        /// </summary>
        public MITEBEX_CultureNamesList(MITEBEX_XmlWeakTypedSerializableDeserializableList<string> srcList) : base(srcList) { }

        /// <summary>
        /// Add a culture info to the culture name list
        /// </summary>
        /// <param name="ci">culture info to be added to the list</param>
        public void Add(CultureInfo ci) {
            // A null argument is rejected here rather than later, so the list never gets an entry
            // that would fail the culture name check.
            if (ci == null) {
                throw new MITEBEX_ArgumentNullException(809L, "ci", "Cannot add a null culture info");
            }
            // Only the culture name is stored, so two CultureInfo objects with the same name give
            // the same entry and any other state of the instance is lost.
            Add(ci.Name);
        }

        /// <summary>
        /// Safe check of the culture name. It will never returns an exception
        /// </summary>
        /// <param name="v">value to be checked</param>
        /// <returns>true for valid culture name, false otherwise</returns>
        public static bool CheckCultureName(string v) {
            try {
                // Used only for its exception: an unknown or malformed name throws, and any
                // exception counts as invalid, so the method returns false and never throws.
                CultureInfo.GetCultureInfo(v);
            } catch (Exception e) {
                Console.Write("Safe try-catch test. Ignore this exception:" + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get the first culture name in the array.
        /// If the array is null or empty, then an empty string is returned.
        /// </summary>
        /// <returns>a valid string instance representing the culture name or
        /// an empty string for null or empty arrays.</returns>
        public string GetFirstCultureName() {
            // An empty list gives an empty string instead of throwing; callers have to treat the
            // empty string as "no culture".
            if (Count <= 0) {
                return String.Empty;
            }
            return this[0];
        }

        /// <summary>
        /// Gets a valid CultureInfo instance for culture name found at index 0.
        /// If the array is null or empty, then a null is returned.
        /// </summary>
        /// <returns>a valid culture information or null</returns>
        public CultureInfo GetFirstCultureInfo() {
            if (Count <= 0) {
                return null;
            }
            return GetCultureInfo(0);
        }

        /// <summary>
        /// Get a culture info instance inside this culture name list. If the given index
        /// is out of range, an exception IndexOutOfRange is thrown.
        /// </summary>
        /// <param name="index">the culture name index</param>
        /// <returns>the culture info instance</returns>
        public CultureInfo GetCultureInfo(int index) {
            // A new CultureInfo is built on every call, and an index outside 0..Count-1 throws
            // from the indexer.
            return new CultureInfo(this[index]);
        }

        /// <summary>
        /// Gets a valid CultureInfo instance for a culture name.
        /// If the array is null or empty, then a null is returned.
        /// If the given culture name is not defined then the first culture name
        /// (previously checked during the load) is used.
        /// </summary>
        /// <param name="cultureName">culture name to be used to build the culture info instance, in the way CultureInfo(cultureName)</param>
        /// <returns>a valid culture info or null.</returns>
        public CultureInfo GetCultureInfoFallBack(string cultureName) {
            string myName = GetCultureFallBack(cultureName);
            // An empty list makes GetCultureFallBack return an empty string, and that case maps to
            // null here instead of a constructor exception.
            if (MITEBEX_Utils.HasReadableContent(myName)) {
                return new CultureInfo(myName);
            } else {
                return null;
            }
        }

        /// <summary>
        /// Same as GetCultureInfoFallBack() without returning exceptions.
        /// If there is a problem, then a null instance is returned.
        /// </summary>
        /// <param name="cultureName">culture name to be used to build the culture info instance, in the way CultureInfo(cultureName)</param>
        /// <returns>the culture info instance</returns>
        public CultureInfo SafeGetCultureInfoFallBack(string cultureName) {
            // An empty or unreadable name skips the lookup and goes straight to the first entry,
            // or to null when the list is empty.
            if (!MITEBEX_Utils.HasReadableContent(cultureName)) {
                if (this.Count == 0) {
                    return null;
                }
                return new CultureInfo(this[0]);
            }
            return GetCultureInfoFallBack(cultureName);
        }

        /// <summary>
        /// Get culture info from the given culture name or from
        /// the first culture name in this collection if the given culture name
        /// isn't available.
        /// </summary>
        /// <param name="ci">the culture info instance</param>
        /// <returns>the culture info instance or null</returns>
        public CultureInfo GetCultureInfoFallBack(CultureInfo ci) {
            // A null culture info becomes an empty string, which is never a list entry, so the
            // result is the first culture name or null.
            String cultureName = ci != null ? ci.Name : String.Empty;
            return GetCultureInfoFallBack(cultureName);
        }

        /// <summary>
        /// Returns the given culture name if it is contained in this list,
        /// otherwise the first culture name of the list.
        /// </summary>
        /// <returns>the culture name fallback or an empty string for an empty list</returns>
        public string GetCultureFallBack(string cultureName) {
            if (Count == 0) {
                return String.Empty;
            }
            // The match is exact and case-sensitive, so "en-us" does not match a stored "en-US"
            // and falls back to this[0].
            if (Contains(cultureName)) {
                return cultureName;
            }
            return this[0];
        }
        /// <summary>
        /// Check if the culture list contains a culture info name.
        /// </summary>
        public bool Contains(CultureInfo ci) {
            if (ci == null) {
                return false;
            }
            foreach (String s in this) {
                // Names are compared by string equality on CultureInfo.Name, the same form that
                // Add(CultureInfo) stores.
                if (s == ci.Name) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// <para>Output a CSV version of this object</para>
        /// </summary>
        public override string ToString() {
            return this.GetType() + "(" + MITEBEX_Utils.GetCSV<String>(this) + ")";
        }

        /// <summary>
        /// <para>Return the inner element name used to contain the single string.</para>
        /// <para>This is an extra configuration.</para>
        /// </summary>
        public override string GetInnerElementTagName() {
            // Each item is written inside an element with this tag, so changing it makes lists
            // stored under the old tag unreadable.
            return "cultureName";
        }

        /// <summary>
        /// Check if the given string is a valid culture info name.
        /// </summary>
        /// <param name="item">string to be checked</param>
        // This code is safe against null items.
        protected override void CheckItemValue(string item) {
            // The base checks run first, and only then is the name tested as a culture; an item
            // that fails either check is rejected with an exception.
            base.CheckItemValue(item);
            if (!CheckCultureName(item)) {
                throw new MITEBEX_Exception(810L, String.Format("'{0}' is not a valid RFC1766 Culture Name", MITEBEX_Utils.SafeCastToString(item)));
            }
        }
        
        /// <summary>
        /// Disable new item checks (no reflection service is used).
        /// </summary>
        /// <returns></returns>
        override public bool CheckItemsValidityByReflectionInspection() {
            // Returning false turns off reflection-based validation, so CheckItemValue is the only
            // per-item check.
            return false;
        }
    }
}
