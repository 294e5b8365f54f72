/*
 * Translates an object's content into a target culture through a given translator service.
 */
using System.Globalization;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Translations {
	[ComVisible(true)]
	public interface MITEBEX_ITranslatable {
		void TranslateTo(CultureInfo destinationCultureInfo, MITEBEX_ITranslatorService translationService);
	}
}
