/*
 * A bag of string values keyed by strings that adds substitution rules, extraction of an object's
 * properties under a key, a round trip through a native XML DOM, and bulk adding from object
 * pairs.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using FenreTix.Classes.Text;

namespace FenreTix.Classes.Xml {
	[ComVisible(true)]
	public interface MITEBEX_IXmlSerializablePropertyBag : MITEBEX_IXmlSerializablePropertyBag<String>, MITEBEX_IApplySubstitutionRules {
		string[] AddObjectProperties(string key, object obj);
        XmlDocument ToNativeXmlDom();
        void FromNativeXmlDom(XmlDocument dom);

		void Add(IEnumerable<KeyValuePair<object, object>> info);
	}
}
