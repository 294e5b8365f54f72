/*
 * Translates text between two cultures, with a content type passed alongside the text.
 */
using System.Globalization;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Translations {

	[ComVisible(true)]
	public interface MITEBEX_ITranslatorService {
		string Translate(string text, CultureInfo from, CultureInfo to, string contentType);
	}
}
