using System.Runtime.InteropServices;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Translations;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Text {
	/// <summary>
	/// A paragraph with a title and a body, each of a reference type. It is XML serializable and
	/// resettable.
	/// </summary>
	[ComVisible(true)]
	public interface MITEBEX_ITextParagraph<TTitle, TBody> : MITEBEX_IXmlSerializableDeserializable, MITEBEX_IHasTextContentInfo, MITEBEX_IResettable, MITEBEX_IFromInstance<MITEBEX_ITextParagraph<TTitle,TBody>>, MITEBEX_IHasToString<string> where TTitle : class where TBody : class {
		TBody Body { get; set; }
		TTitle Title { get; set; }
		int RemovePlaceHolder(string placeHolderKey);
		int RemoveString(string txt);
	}

	/// <summary>
	/// The plain-text paragraph the paragraph lists hold: a string title and body that can be
	/// rewritten by substitution rules and translated.
	/// </summary>
	[ComVisible(true)]
	public interface MITEBEX_ITextParagraph : MITEBEX_ITextParagraph<string, string>, MITEBEX_IApplySubstitutionRules, MITEBEX_ITranslatableFromCulture {
	}
}
