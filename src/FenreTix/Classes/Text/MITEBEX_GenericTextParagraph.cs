/*
 * Keeps a paragraph's title and body, whose types are generic, fills both from the subclass
 * defaults, and reads and writes them as title and body children of a node. Text operations act
 * only on parts that are strings, or use a part's ToString text, and treat null parts as empty.
 * Equality needs the same runtime type and equal parts, and the hash comes from the joined text,
 * so equal paragraphs hash alike. Every constructor chains to the parameterless one, so defaults
 * are set first and given parts then overwrite them.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Text
{
    /// <summary>
    /// Base of the paragraphs: a title and a body, written as the &lt;title&gt; and &lt;body&gt;
    /// children of the paragraph's element. Two paragraphs of the same type with equal title and
    /// body are equal, so lists that refuse duplicates compare their content.
    /// </summary>
    [ComVisible(true)]
    public abstract class MITEBEX_GenericTextParagraph<TTitle, TBody> : MITEBEX_XmlSerializableDeserializable, MITEBEX_ITextParagraph<TTitle, TBody>
        where TTitle : class
        where TBody : class
    {
        private const string _titleTagName = "title";
        private const string _bodyTagName = "body";

        protected TTitle _title;
        protected TBody _body;

        #region Construction
        protected MITEBEX_GenericTextParagraph()
        {
            // Both parts take the subclass defaults here, before any derived constructor body
            // runs; a null passed to the chained constructors replaces the default with null.
            Reset();
        }

        protected MITEBEX_GenericTextParagraph(TTitle title)
            : this()
        {
            _title = title;
        }

        protected MITEBEX_GenericTextParagraph(TTitle title, TBody body)
            : this(title)
        {
            _body = body;
        }
        #endregion

        protected abstract TTitle GetDefaultTitle();

        protected abstract TBody GetDefaultBody();

        public TTitle Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public TBody Body
        {
            get { return _body; }
            set { _body = value; }
        }

        #region Text
        /// <summary>
        /// Removes every occurrence of txt from a string title and body and returns how many
        /// were removed.
        /// </summary>
        public virtual int RemoveString(string txt)
        {
            if (string.IsNullOrEmpty(txt))
                return 0;

            int occurrences = 0;
            // A part whose type is not string gives null from the cast, so it is left unchanged
            // and adds nothing to the count.
            string title = _title as string;
            if (title != null)
            {
                // The count is taken on the text before Replace removes the occurrences.
                occurrences += MITEBEX_Utils.NumberOfOccurrences(title, txt, true);
                // Casting through object lets a string be stored in the unconstrained TTitle; it
                // is reached only when the title really is a string.
                _title = (TTitle)(object)title.Replace(txt, string.Empty);
            }

            string body = _body as string;
            if (body != null)
            {
                occurrences += MITEBEX_Utils.NumberOfOccurrences(body, txt, true);
                _body = (TBody)(object)body.Replace(txt, string.Empty);
            }

            return occurrences;
        }

        /// <summary>
        /// A placeholder is its key in braces: RemovePlaceHolder("name") removes "{name}".
        /// </summary>
        public int RemovePlaceHolder(string placeHolderKey)
        {
            if (string.IsNullOrEmpty(placeHolderKey))
                return 0;

            return RemoveString("{" + placeHolderKey + "}");
        }

        public int GetTextContentLength()
        {
            // A null part adds zero, and a non-string part adds the length of its ToString text.
            return GetText(_title).Length + GetText(_body).Length;
        }

        public int TextContentLength
        {
            get { return GetTextContentLength(); }
        }

        /// <summary>
        /// The title, then the body on the next line; an empty part is left out with its line
        /// break.
        /// </summary>
        public virtual string ToString(string lineBreak)
        {
            string title = GetText(_title);
            string body = GetText(_body);
            // For example, title "Intro" with body "" gives "Intro", and title "Intro" with body
            // "Text" and break "\n" gives "Intro\nText".
            if (title.Length == 0)
                return body;
            if (body.Length == 0)
                return title;
            return title + lineBreak + body;
        }

        public override string ToString()
        {
            return ToString(Environment.NewLine);
        }

        public override bool Equals(object obj)
        {
            MITEBEX_GenericTextParagraph<TTitle, TBody> other = obj as MITEBEX_GenericTextParagraph<TTitle, TBody>;
            // The exact type check keeps a derived paragraph from equaling a base one with the
            // same parts; object.Equals treats two null parts as equal.
            return other != null && other.GetType() == GetType() && Equals(_title, other._title) && Equals(_body, other._body);
        }

        public override int GetHashCode()
        {
            // Equal paragraphs give equal text and so equal hashes; different ones can still
            // collide, as title "a b" with body "" and title "a" with body "b" both give "a b".
            return ToString(" ").GetHashCode();
        }

        private static string GetText(object part)
        {
            return part == null ? string.Empty : part.ToString();
        }
        #endregion

        #region MITEBEX_IResettable, MITEBEX_IFromInstance
        public void Reset()
        {
            _title = GetDefaultTitle();
            _body = GetDefaultBody();
        }

        public void FromInstance(MITEBEX_ITextParagraph<TTitle, TBody> source)
        {
            if (source == null)
            {
                throw new MITEBEX_ArgumentNullException(2111L, "source", "Cannot copy a paragraph from a null instance");
            }

            // The source's parts are assigned as they are, so reference-type parts become shared
            // with the source.
            _title = source.Title;
            _body = source.Body;
        }
        #endregion

        #region Xml
        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _title, _titleTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _body, _bodyTagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }

        /// <summary>
        /// A missing title or body takes its default.
        /// </summary>
        public override void FromXmlNode(XmlNode nodo)
        {
            if (nodo == null)
            {
                throw new MITEBEX_ArgumentNullException(2112L, "nodo", "Unable to deserialize because the given xml node is null");
            }

            // Both parts are always replaced, and the given node is read as the parent of the
            // title and body elements, the same node SerializeIntoXmlNode writes them under.
            _title = SerializationProcessor.FromParentXmlNode<TTitle>(nodo, GetDefaultTitle(), _titleTagName);
            _body = SerializationProcessor.FromParentXmlNode<TBody>(nodo, GetDefaultBody(), _bodyTagName);
        }
        #endregion
    }
}
