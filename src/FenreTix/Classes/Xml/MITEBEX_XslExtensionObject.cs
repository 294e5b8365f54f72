/*
 * Holds a namespace URI together with a value object; the URI can be replaced later, but the value
 * is fixed at construction.
 */
using System.Runtime.InteropServices;
using FenreTix.Classes.GenericInterfaces;

namespace FenreTix.Classes.Xml {
	[ComVisible(true)]
	public class MITEBEX_XslExtensionObject : MITEBEX_IHasValue<object> {
		private string _namespaceUri = string.Empty;
		public string NamespaceUri {
			get { return _namespaceUri; }
			set { _namespaceUri = value; }
		}
		/// <summary>
		/// Readonly, so it is assigned only by the constructor and Value has no setter.
		/// </summary>
		private readonly object _value;

		public object Value {
			get { return _value; }
		}

		public MITEBEX_XslExtensionObject (string namespaceUri, object value) {
			_namespaceUri = namespaceUri;
			_value = value;
		}
	}
}
