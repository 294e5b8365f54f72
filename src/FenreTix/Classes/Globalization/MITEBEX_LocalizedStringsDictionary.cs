/*
 * Holds localized strings as an XML-serializable bag of inner property bags keyed by string, with
 * each inner entry written under the tag name "c". A new entry starts keyed by
 * MITEBEX_Utils.DEFAULT_CULTURE_NAME, holding an empty inner bag.
 */
using System.Web;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Xml;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Security;
using FenreTix.Classes.DataSource;

namespace FenreTix.Classes.Globalization
{
	/// <summary>
	/// Localized strings dictionary class.
	/// </summary>
	[ComVisible(true)]
	public class MITEBEX_LocalizedStringsDictionary : MITEBEX_XmlSerializablePropertyBag<MITEBEX_XmlSerializablePropertyBag>
	{
		#region Protected Function
		protected override KeyValuePair<string, MITEBEX_XmlSerializablePropertyBag> GetNewKVPInstance()
		{
			return new KeyValuePair<string, MITEBEX_XmlSerializablePropertyBag>
				(MITEBEX_Utils.DEFAULT_CULTURE_NAME, new MITEBEX_XmlSerializablePropertyBag());
		}

		public override string GetInnerElementTagName()
		{
			return "c";
		}
		#endregion
	}
}
