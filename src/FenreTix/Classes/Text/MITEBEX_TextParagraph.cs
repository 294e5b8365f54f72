/*
 * Defines a plain-text paragraph whose title and body both default to empty strings. The paragraph
 * can rewrite its own title and body in place, either through substitution rules or through a
 * translation service.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using FenreTix.Classes.Translations;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Text
{
    /// <summary>
    /// A paragraph of plain text: a string title and a string body, both empty by default.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_TextParagraph : MITEBEX_GenericTextParagraph<string, string>, MITEBEX_ITextParagraph
    {
        public MITEBEX_TextParagraph()
        {
        }

        public MITEBEX_TextParagraph(string title, string body)
            : base(title, body)
        {
        }

        /// <summary>
        /// Supplies the base class default title, which is an empty string rather than null.
        /// </summary>
        protected override string GetDefaultTitle()
        {
            return string.Empty;
        }

        protected override string GetDefaultBody()
        {
            return string.Empty;
        }

        public void ApplySubstitutionRules(MITEBEX_ISubstitutionRulesList rules)
        {
            if (rules == null)
            {
                // Error code 2113 identifies a null rules list.
                throw new MITEBEX_ArgumentNullException(2113L, "rules", "Cannot apply substitutions for a null rules list");
            }

            // The title is replaced before the body, so if applying the rules to the body throws,
            // the title has already changed.
            _title = rules.Apply(_title);
            _body = rules.Apply(_body);
        }

        public void TranslateTo(CultureInfo sourceCultureInfo, CultureInfo destinationCultureInfo, string contentType, MITEBEX_ITranslatorService translationService)
        {
            if (translationService == null)
            {
                // Error code 2114 identifies a missing translation service.
                throw new MITEBEX_ArgumentNullException(2114L, "translationService", "Cannot translate a paragraph without a translation service");
            }

            // The same source and target cultures and the same content type are used for both
            // title and body; as with the rules, the title is changed first.
            _title = translationService.Translate(_title, sourceCultureInfo, destinationCultureInfo, contentType);
            _body = translationService.Translate(_body, sourceCultureInfo, destinationCultureInfo, contentType);
        }
    }
}
