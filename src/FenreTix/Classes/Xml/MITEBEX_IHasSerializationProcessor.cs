using System.Runtime.InteropServices;

namespace FenreTix.Classes.Xml {
	/// <summary>
	/// Classes implementing this interface (and its accompanying methods/properties) may have to serialize/deserialize something. 
	/// The 'SerializationProcessor' implements an utility that can be used to extend the serialization/deserialization process of data.
	/// </summary>
	[ComVisible(true)]
	public interface MITEBEX_IHasSerializationProcessor {
		/// <summary>
		/// Get the MITEBEX_IXmlSerializerDeserializer instance managing the serialization/deserialization of the object
		/// </summary>
		MITEBEX_IXmlSerializerDeserializer SerializationProcessor { get; }
	}

}
