/*
 * Declares a generic XML-serializable dictionary that raises events on changes, can be searched
 * into arrays or DataSets, and exports its pairs, keys and values as arrays or DataSets. The
 * string-keyed form at the end closes the key type, and bags of that form are what the generic bag
 * merges from and initializes from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Text;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Xml {
	[ComVisible(true)]
	public interface MITEBEX_IXmlSerializablePropertyBag<K, T> : MITEBEX_IXmlSerializableDeserializable,
		MITEBEX_IFindAsArrayBySearchString<KeyValuePair<K,T>>,
		MITEBEX_Initialize<MITEBEX_IXmlSerializablePropertyBag<T>>,
		MITEBEX_IFindAsDataSetBySearchString, 
		IDictionary<K, T> {

		bool SafeMode { get; set; }
		T DefaultValue { get; set; }
		string GetInnerElementTagName();
		bool SetValue(K key, T value);

		void Add(IEnumerable<KeyValuePair<K,T>> items);
        /// <summary>
        /// Subscribers receive the affected pair wrapped in MITEBEX_EventArgs.
        /// </summary>
        event EventHandler<MITEBEX_EventArgs<KeyValuePair<K, T>>> Added;
        event EventHandler<MITEBEX_EventArgs<KeyValuePair<K, T>>> Removed;
        event EventHandler<MITEBEX_EventArgs<KeyValuePair<K, T>>> Cleared;
        event EventHandler<MITEBEX_EventArgs<KeyValuePair<K, T>>> Changed;

		/// <summary>
		/// The source bag is always string-keyed, whatever K is for this bag.
		/// </summary>
		void Add(MITEBEX_IXmlSerializablePropertyBag<T> srcBag);
	

        KeyValuePair<K, T>[] ToArray();
	
        /// <summary>
        /// DataObjectMethodAttribute lets data-source designers such as ObjectDataSource offer
        /// these as Select methods; the true flag makes ToValuesDataSet the default one.
        /// </summary>
        [DataObjectMethodAttribute(DataObjectMethodType.Select, true)]
        DataSet ToValuesDataSet();
        [DataObjectMethodAttribute(DataObjectMethodType.Select, false)]
        DataSet ToKeysDataSet();
        K[] ToKeysArray();


        bool AllowNullItems();
        bool CheckItemsValidityByReflectionInspection();
	}
        
}

namespace FenreTix.Classes.Xml {
	/// <summary>
	/// A property bag keyed by strings.
	/// </summary>
	[ComVisible(true)]
	public interface MITEBEX_IXmlSerializablePropertyBag<T> : MITEBEX_IXmlSerializablePropertyBag<string, T> {
	}
}
