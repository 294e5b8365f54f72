/*
 * A serializable list of text paragraphs that can be searched into arrays or DataSets, measured,
 * rendered with a chosen line break, rewritten by substitution rules and translated. Paragraphs
 * can be added by title, by body or as a title and body pair, and both removal methods return an
 * int.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Translations;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Text {
	[ComVisible(true)]
	public interface MITEBEX_ITextParagraphList : MITEBEX_IXmlSerializableDeserializableList<MITEBEX_ITextParagraph>,
		MITEBEX_IFindAsArrayBySearchString<MITEBEX_ITextParagraph>,
		MITEBEX_Initialize<MITEBEX_IXmlWeakTypedSerializableDeserializableList<MITEBEX_ITextParagraph>>,
		MITEBEX_IFindAsDataSetBySearchString, MITEBEX_IHasTextContentInfo, MITEBEX_IHasToString<string>, MITEBEX_IApplySubstitutionRules, MITEBEX_ITranslatableFromCulture {
		void AddParagraphTitle(string title);
		void AddParagraphBody(string body);
		void Add(string title, string body);
		int RemoveString(string txt);
		int RemovePlaceHolder(string placeHolderKey);
	}
}
