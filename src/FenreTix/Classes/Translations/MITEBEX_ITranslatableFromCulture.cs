using System.Globalization;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Translations {
	/// <summary>
	/// Like MITEBEX_ITranslatable, but the source culture and content type are given explicitly.
	/// </summary>
	[ComVisible(true)]
	public interface MITEBEX_ITranslatableFromCulture {
		void TranslateTo(CultureInfo sourceCultureInfo, CultureInfo destinationCultureInfo, string contentType, MITEBEX_ITranslatorService translationService);
	}
}
