/*
 * Encoding choices passed to ToXmlString and FromXmlString, with Base64 among them.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Xml {
	[ComVisible(true)]
	public enum MITEBEX_EncodingXml {		
		UTF8,
		UTF16,
		ISO88591,
		BASE64
	}
}
