using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace FenreTix.Classes.Text
{
    /// <summary>
    /// Represents a list of <see cref="T:MITEBEX_ITextParagraph"/>.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public sealed class MITEBEX_TextParagraphList : FenreTix.Classes.Xml.MITEBEX_XmlSerializableDeserializableList<MITEBEX_ITextParagraph>, MITEBEX_ITextParagraphList
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public MITEBEX_TextParagraphList()
            : base()
        {
        }

        /// <summary>
        /// Parameterized constructor #1
        /// </summary>
        /// <param name="item">a single <see cref="T:MITEBEX_ITextParagraph"/></param>
        public MITEBEX_TextParagraphList(MITEBEX_ITextParagraph item)
            : base(item)
        {
        }

        /// <summary>
        /// Parameterized constructor #2
        /// </summary>
        /// <param name="array">an array of <see cref="T:MITEBEX_ITextParagraph"/></param>
        public MITEBEX_TextParagraphList(MITEBEX_ITextParagraph[] array)
            : base(array)
        {
        }

        /// <summary>
        /// Parameterized constructor #3
        /// </summary>
        /// <param name="list">a list of <see cref="T:MITEBEX_ITextParagraph"/></param>
        public MITEBEX_TextParagraphList(List<MITEBEX_ITextParagraph> list)
            : base(list)
        {
        }

        /// <summary>
        /// Parameterized constructor #4
        /// </summary>
        /// <param name="srcList">a source list of <see cref="T:MITEBEX_ITextParagraph"/></param>
        public MITEBEX_TextParagraphList(FenreTix.Classes.Xml.MITEBEX_XmlWeakTypedSerializableDeserializableList<MITEBEX_ITextParagraph> srcList)
            : base(srcList)
        {
        }

        /// <summary>
        /// Adds an a title <see cref="T:MITEBEX_TextParagraph"/> item
        /// </summary>
        /// <param name="title">a <see cref="T:System.String"/> that represents the title</param>
        public void AddParagraphTitle(string title)
        {
            // Only the title is set; the body is the empty string, so the paragraph renders with
            // no body text.
            this.Add(new MITEBEX_TextParagraph(title, String.Empty));
        }

        /// <summary>
        /// Adds a body <see cref="T:MITEBEX_TextParagraph"/> item
        /// </summary>
        /// <param name="body">a <see cref="T:System.String"/> that represents the body</param>
        public void AddParagraphBody(string body)
        {
            // Only the body is set; the title is the empty string.
            this.Add(new MITEBEX_TextParagraph(String.Empty, body));
        }

        /// <summary>
        /// Adds a <see cref="T:MITEBEX_TextParagraph"/> item
        /// </summary>
        /// <param name="title">a <see cref="T:System.String"/> that represents the title</param>
        /// <param name="body">a <see cref="T:System.String"/> that represents the body</param>
        public void Add(string title, string body)
        {
            this.Add(new MITEBEX_TextParagraph(title, body));
        }

        /// <summary>
        /// Overriden ToString method
        /// </summary>
        /// <returns>the <see cref="T:System.String"/> that represents this object</returns>
        public override string ToString()
        {
            // Uses the platform newline as the separator both between paragraphs and inside each
            // paragraph's own rendering.
            return this.ToString(Environment.NewLine);
        }

        /// <summary>
        /// Overload of ToString method
        /// </summary>
        /// <returns>the <see cref="T:System.String"/> that represents this object</returns>
        public string ToString(string lineBreak)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < this.Count; i++)
            {
                MITEBEX_ITextParagraph current = this[i];
                // The separator goes only between paragraphs, never before the first or after the
                // last: three paragraphs give two separators, and an empty list gives an empty
                // string.
                if (i > 0)
                    sb.Append(lineBreak);

                // Each item is cast to MITEBEX_IHasToString<string> so the same lineBreak is
                // passed down; an item that does not implement it throws InvalidCastException
                // here.
                sb.Append(((MITEBEX_IHasToString<string>)current).ToString(lineBreak));
            }
            return sb.ToString();
        }

        #region MITEBEX_XmlSerializableSimpleIndexedList<MITEBEX_ITextParagraph> - generic stuff

        /// <summary>
        /// Returns the inner element tag name to be used during serialization
        /// </summary>
        public override string GetInnerElementTagName()
        {
            return "textParagraph";
        }

        /// <summary>
        /// Removes a <see cref="T:System.String"/> in all texts of paragraphs
        /// </summary>
        /// <param name="txt">a generic <see cref="T:System.String"/></param>
        /// <returns>the count of matches</returns>
        public int RemoveString(string txt)
        {
            // A null or empty search string is a no-op and reports zero matches, so items are
            // never asked to remove nothing.
            if (String.IsNullOrEmpty(txt))
                return 0;

            int matches = 0;

            // The foreach casts each item to the concrete MITEBEX_TextParagraph, so any other
            // MITEBEX_ITextParagraph implementation in the list throws InvalidCastException.
            foreach (MITEBEX_TextParagraph p in this)
            {
                // The result is the sum of per-paragraph match counts, e.g. 2 in one paragraph
                // plus 1 in another gives 3.
                matches += p.RemoveString(txt);
            }

            return matches;
        }

        /// <summary>
        /// Removes a placeholder in all texts of paragraphs
        /// </summary>
        /// <param name="placeHolderKey">the key of the placeholder</param>
        /// <returns>the count of matches</returns>
        public int RemovePlaceHolder(string placeHolderKey)
        {
            // A null or empty key is a no-op and returns zero.
            if (String.IsNullOrEmpty(placeHolderKey))
                return 0;

            int matches = 0;

            // As in RemoveString, every item must be a concrete MITEBEX_TextParagraph.
            foreach (MITEBEX_TextParagraph p in this)
            {
                matches += p.RemovePlaceHolder(placeHolderKey);
            }

            return matches;
        }

        /// <summary>
        /// Gets a new item instance
        /// </summary>
        /// <param name="n">the <see cref="T:System.Xml.XmlNode"/> that represents the item requested</param>
        /// <returns>a new item instance</returns>
        protected override MITEBEX_ITextParagraph GetNewItemInstance(XmlNode n)
        {
            // The node is ignored; an empty paragraph is returned and the base list is expected to
            // fill it from the node.
            return new MITEBEX_TextParagraph();
        }

        /// <summary>
        /// Gets a <see cref="T:Boolean"/> that represents if duplicated items are permitted or not
        /// </summary>
        /// <returns>true if duplicated items are allowed, false otherwise</returns>
        public override bool AllowDuplicatedItems()
        {
            // Duplicated items are rejected by the base list.
            return false;
        }

        /// <summary>
        /// Gets a <see cref="T:Boolean"/> that represents if null items are permitted or not
        /// </summary>
        /// <returns>true if null items are allowed, false otherwise</returns>
        public override bool AllowNullItems()
        {
            // Null items are rejected by the base list.
            return false;
        }

        /// <summary>
        /// Gets a <see cref="T:Boolean"/> that represents if the items are checked or not while Add() operations
        /// </summary>
        /// <returns>true if the items are checked through reflection inspection, false otherwise</returns>
        public override bool CheckItemsValidityByReflectionInspection()
        {
            // Items are added without reflection-based validity checks.
            return false;
        }

        /// <summary>
        /// Returns the text content length declared in all paragraphs inside this <see cref="T:MITEBEX_TextParagraphList"/>
        /// </summary>
        /// <returns>an <see cref="T:System.Int32"/> that represents the declared length</returns>
        public int GetTextContentLength()
        {
            int count = 0;
            // Sums each paragraph's declared length; an empty list gives 0. Items must be concrete
            // MITEBEX_TextParagraph instances.
            foreach (MITEBEX_TextParagraph p in this)
            {
                count += p.TextContentLength;
            }
            return count;
        }

        /// <summary>
        /// Recomputed on every read, so it always reflects the current paragraphs.
        /// </summary>
        public int TextContentLength
        {
            get
            {
                return this.GetTextContentLength();
            }
        }

        #endregion
        #region MITEBEX_ICanApplySubstitutionRules Membri di

        /// <summary>
        /// The same rules are applied to each paragraph in list order.
        /// </summary>
        public void ApplySubstitutionRules(MITEBEX_ISubstitutionRulesList rules)
        {
            foreach (MITEBEX_ITextParagraph p in this)
            {
                p.ApplySubstitutionRules(rules);
            }
        }

        #endregion
        #region MITEBEX_ITranslatableFromCulture Membri di

        /// <summary>
        /// Each paragraph is translated in place with the same cultures, content type and service.
        /// </summary>
        public void TranslateTo(System.Globalization.CultureInfo sourceCultureInfo, System.Globalization.CultureInfo destinationCultureInfo, string contentType, FenreTix.Classes.Translations.MITEBEX_ITranslatorService translationService)
        {
            foreach (MITEBEX_ITextParagraph p in this)
            {
                p.TranslateTo(sourceCultureInfo, destinationCultureInfo, contentType, translationService);
            }
        }

        #endregion

        /// <summary>
        /// Gets a MITEBEX_TextParagraphList <see cref="T:System.Object"/> passing an array of <see cref="T:System.Xml.XmlElement"/> as a param.
        /// </summary>
        /// <param name="description">an array of <see cref="T:System.Xml.XmlElement"/> that represents the Paragraphs</param>
        /// <returns>an initialized <see cref="T:MITEBEX_TextParagraphList"/> with data handed over by <paramref name="description"/></returns>
        public static MITEBEX_TextParagraphList GetParagraphsList(XmlElement[] description)
        {
            // A null input yields null rather than an empty list; callers must tell these apart.
            MITEBEX_TextParagraphList list = null;

            if (description != null)
            {
                list = new MITEBEX_TextParagraphList();

                // The output keeps the element order; each element is loaded into a fresh
                // paragraph before Add, so Add's duplicate check sees the loaded content.
                for (int i = 0; i < description.Length; i++)
                {
                    MITEBEX_TextParagraph tPar = new MITEBEX_TextParagraph();
                    tPar.FromXmlNode(description[i]);
                    list.Add(tPar);
                }
            }

            return list;
        }
    }
}
