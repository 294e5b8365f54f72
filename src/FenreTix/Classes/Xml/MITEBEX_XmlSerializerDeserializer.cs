/*
 * A single shared instance turns values into child elements and reads them back, exposed through
 * the MITEBEX_IXmlSerializerDeserializer interface. Every typed writer overload funnels into one
 * SerializeIntoXmlNode, which checks its arguments, appends the element, optionally stamps a type
 * attribute and then dispatches on the kind of value. Every typed reader funnels into
 * FromParentXmlNode, which finds the child and hands it to FromXmlNode. ToText and FromText are
 * paired, so a format written by one must stay readable by the other. The class holds no per-call
 * state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;
using FenreTix.Classes.Utils;
using log4net;

namespace FenreTix.Classes.Xml
{
    /// <summary>
    /// The engine behind every SerializationProcessor. A writer adds the element tagName under the
    /// parent: an MITEBEX_IXmlSerializable fills it through its own SerializeIntoXmlNode, any other
    /// value becomes the element's text (invariant culture), a plain object an empty one. A null
    /// value or a SecureString writes nothing. A reader looks for the child tagName: when it is
    /// missing the default comes back, else an MITEBEX_IXmlDeserializable reads itself from it and
    /// other values are parsed from its text.
    /// </summary>
    [ComVisible(true)]
    public sealed class MITEBEX_XmlSerializerDeserializer : MITEBEX_IXmlSerializerDeserializer
    {
        /// <summary>
        /// Used only when FromText finds no conversion for a type.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_XmlSerializerDeserializer));

        /// <summary>
        /// Tag of each entry of a string list. SerializeIntoXmlNode_StringList writes it and
        /// FromXmlNode selects it, so both sides must use the same value.
        /// </summary>
        private const string _listItemTagName = "item";

        /// <summary>
        /// Created once when the type is initialised; the private constructor stops other code from
        /// making more instances.
        /// </summary>
        private static readonly MITEBEX_XmlSerializerDeserializer _instance = new MITEBEX_XmlSerializerDeserializer();

        private MITEBEX_XmlSerializerDeserializer()
        {
        }

        public static MITEBEX_IXmlSerializerDeserializer Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The attribute that records the type of a value written with a mode other than
        /// DontSerialize.
        /// </summary>
        public string TypeTagName
        {
            // Both WriteType and GetTargetType read this name, so changing it would make
            // GetTargetType ignore the type attributes already stored in files.
            get { return "type"; }
        }

        #region writers

        public XmlNode SerializeIntoXmlNode(XmlNode parentNode, object ogg, string tagName)
        {
            // With DontSerialize no type attribute is written, so a later reader falls back on the
            // runtime type of its ogg or on T.
            return SerializeIntoXmlNode(parentNode, ogg, tagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }

        public XmlNode SerializeIntoXmlNode(XmlNode parentNode, object ogg, string tagName, MITEBEX_TypeSerializationMode typeSerializationMode)
        {
            if (parentNode == null) { throw new MITEBEX_ArgumentNullException(5910L, "parentNode", "Cannot serialize '" + tagName + "' into a null parent node"); }
            // Whitespace-only tag names are rejected here as well, before any element is created.
            if (!MITEBEX_Utils.HasReadableContent(tagName)) { throw new MITEBEX_ArgumentException(5911L, "Cannot serialize using an empty tag name", "tagName"); }
            // Nothing is appended and null is returned, so a reader later sees a missing child and
            // answers with its default value.
            if (ogg == null || ogg is SecureString) { return null; }

            // A document has no OwnerDocument, so when the parent is the document itself, that
            // document creates the element.
            XmlDocument dom = parentNode as XmlDocument ?? parentNode.OwnerDocument;
            XmlElement element = dom.CreateElement(tagName);
            parentNode.AppendChild(element);
            // The attribute records the runtime type, not the declared one: an int passed through
            // the object overload with ClassName gets type="Int32".
            WriteType(element, ogg.GetType(), typeSerializationMode);

            MITEBEX_IXmlSerializable serializable = ogg as MITEBEX_IXmlSerializable;
            XmlDocument embedded = ogg as XmlDocument;
            // IXmlSerializable is tested before XmlDocument, so a type that is both writes itself.
            if (serializable != null)
            {
                serializable.SerializeIntoXmlNode(element);
            }
            else if (embedded != null)
            {
                // The root is imported as a child of the element, which is why FromXmlNode takes
                // the element's first child as the embedded root. An empty document leaves the
                // element empty.
                if (embedded.DocumentElement != null) { element.AppendChild(dom.ImportNode(embedded.DocumentElement, true)); }
            }
            else
            {
                // Everything else, including primitives, enums, dates and byte arrays, is stored
                // as text in the form FromText expects.
                element.InnerText = ToText(ogg);
            }
            return element;
        }

        public XmlNode SerializeIntoXmlNode_Legacy<T>(XmlNode parentNode, T ogg, string tagName, MITEBEX_TypeSerializationMode typeSerializationMode)
        {
            // T is boxed to object, so a null reference T writes nothing, while a value type
            // always writes an element.
            return SerializeIntoXmlNode(parentNode, ogg, tagName, typeSerializationMode);
        }

        public XmlNode SerializeIntoXmlNode_IXmlSerializable(XmlNode parentNode, MITEBEX_IXmlSerializable ogg, string tagName, MITEBEX_TypeSerializationMode typeSerializationMode)
        {
            return SerializeIntoXmlNode(parentNode, ogg, tagName, typeSerializationMode);
        }

        public XmlNode SerializeIntoXmlNode_String(XmlNode parentNode, string ogg, string tagName)
        {
            return SerializeIntoXmlNode(parentNode, ogg, tagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }

        public XmlNode SerializeIntoXmlNode_String(XmlNode parentNode, string ogg, string tagName, MITEBEX_TypeSerializationMode typeSerializationMode)
        {
            return SerializeIntoXmlNode(parentNode, ogg, tagName, typeSerializationMode);
        }

        public XmlNode SerializeIntoXmlNode_Double(XmlNode parentNode, double ogg, string tagName)
        {
            return SerializeIntoXmlNode(parentNode, ogg, tagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }

        public XmlNode SerializeIntoXmlNode_Double(XmlNode parentNode, double ogg, string tagName, MITEBEX_TypeSerializationMode typeSerializationMode)
        {
            return SerializeIntoXmlNode(parentNode, ogg, tagName, typeSerializationMode);
        }

        public XmlNode SerializeIntoXmlNode_Int32(XmlNode parentNode, int ogg, string tagName, MITEBEX_TypeSerializationMode typeSerializationMode)
        {
            return SerializeIntoXmlNode(parentNode, ogg, tagName, typeSerializationMode);
        }

        public XmlNode SerializeIntoXmlNode_Int64(XmlNode parentNode, long ogg, string tagName, MITEBEX_TypeSerializationMode typeSerializationMode)
        {
            return SerializeIntoXmlNode(parentNode, ogg, tagName, typeSerializationMode);
        }

        public XmlNode SerializeIntoXmlNode_Bool(XmlNode parentNode, bool ogg, string tagName, MITEBEX_TypeSerializationMode typeSerializationMode)
        {
            return SerializeIntoXmlNode(parentNode, ogg, tagName, typeSerializationMode);
        }

        public XmlNode SerializeIntoXmlNode_Float(XmlNode parentNode, float ogg, string tagName, MITEBEX_TypeSerializationMode typeSerializationMode)
        {
            return SerializeIntoXmlNode(parentNode, ogg, tagName, typeSerializationMode);
        }

        public XmlNode SerializeIntoXmlNode_Decimal(XmlNode parentNode, decimal ogg, string tagName, MITEBEX_TypeSerializationMode typeSerializationMode)
        {
            return SerializeIntoXmlNode(parentNode, ogg, tagName, typeSerializationMode);
        }

        public XmlNode SerializeIntoXmlNode_Version(XmlNode parentNode, Version ogg, string tagName, MITEBEX_TypeSerializationMode typeSerializationMode)
        {
            return SerializeIntoXmlNode(parentNode, ogg, tagName, typeSerializationMode);
        }

        public XmlNode SerializeIntoXmlNode_DateTime(XmlNode parentNode, DateTime ogg, string tagName, MITEBEX_TypeSerializationMode typeSerializationMode)
        {
            return SerializeIntoXmlNode(parentNode, ogg, tagName, typeSerializationMode);
        }

        public XmlNode SerializeIntoXmlNode_Char(XmlNode parentNode, char ogg, string tagName, MITEBEX_TypeSerializationMode typeSerializationMode)
        {
            return SerializeIntoXmlNode(parentNode, ogg, tagName, typeSerializationMode);
        }

        public XmlNode SerializeIntoXmlNode_BytesArray(XmlNode parentNode, byte[] ogg, string tagName, MITEBEX_TypeSerializationMode typeSerializationMode)
        {
            return SerializeIntoXmlNode(parentNode, ogg, tagName, typeSerializationMode);
        }

        public XmlNode SerializeIntoXmlNode_EmbeddedXmlDocumentRoot(XmlNode parentNode, XmlDocument ogg, string tagName, MITEBEX_TypeSerializationMode typeSerializationMode)
        {
            return SerializeIntoXmlNode(parentNode, ogg, tagName, typeSerializationMode);
        }

        /// <summary>
        /// Each string becomes an &lt;item&gt; child of the tag.
        /// </summary>
        public XmlNode SerializeIntoXmlNode_StringList(XmlNode parentNode, List<string> ogg, string tagName, MITEBEX_TypeSerializationMode typeSerializationMode)
        {
            if (ogg == null) { return null; }
            // Passing an empty string creates the container element with no text, and the items
            // are then added to it. For example, ["a","b"] under "tags" gives
            // <tags><item>a</item><item>b</item></tags>.
            XmlNode element = SerializeIntoXmlNode(parentNode, string.Empty, tagName, typeSerializationMode);
            foreach (string s in ogg)
            {
                // Items never carry a type attribute, whatever mode the list uses. A null item
                // writes nothing, so it is missing when the list is read back.
                SerializeIntoXmlNode(element, s, _listItemTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            }
            return element;
        }

        #endregion

        #region readers

        public T FromParentXmlNode<T>(XmlNode nodoPadre, T ogg, string nomeTag)
        {
            // ogg doubles as the default, so a missing child returns the object that was passed
            // in, untouched.
            return FromParentXmlNode<T>(nodoPadre, ogg, nomeTag, ogg);
        }

        public T FromParentXmlNode<T>(XmlNode nodoPadre, T ogg, string nomeTag, T defval)
        {
            XmlNode child = GetChild(nodoPadre, nomeTag);
            // Only the first element child with the exact, case-sensitive name is read. When none
            // exists, defval comes back and ogg is not touched.
            return child == null ? defval : FromXmlNode<T>(child, ogg);
        }

        /// <summary>
        /// Reads the node itself into ogg (or into a new instance when ogg is null).
        /// </summary>
        public T FromXmlNode<T>(XmlNode nodo, T ogg)
        {
            if (nodo == null) { throw new MITEBEX_ArgumentNullException(5912L, "nodo", "Cannot deserialize a " + typeof(T) + " from a null node"); }
            // The type is settled before the try block, so the wrapping message below can name it.
            Type type = GetTargetType(nodo, typeof(T), ogg);
            try
            {
                if (typeof(MITEBEX_IXmlDeserializable).IsAssignableFrom(type))
                {
                    // A given ogg is filled in place and returned. Otherwise a new instance is
                    // built, and the true argument allows a non-public parameterless constructor.
                    object target = (object)ogg ?? Activator.CreateInstance(type, true);
                    ((MITEBEX_IXmlDeserializable)target).FromXmlNode(nodo);
                    return (T)target;
                }
                if (type == typeof(XmlDocument))
                {
                    // This mirrors the writer, where the embedded root is the element's first
                    // child. An empty element, or a first child that is not an element such as a
                    // comment, gives null.
                    XmlElement root = nodo.FirstChild as XmlElement;
                    return (T)(object)(root == null ? null : MITEBEX_UtilsXml.WrapNodeIntoDom(root));
                }
                if (type == typeof(List<string>))
                {
                    List<string> list = new List<string>();
                    // Only direct item children are read. An empty container gives an empty list,
                    // not null.
                    foreach (XmlNode item in nodo.SelectNodes(_listItemTagName)) { list.Add(item.InnerText); }
                    return (T)(object)list;
                }
                // The whole InnerText is parsed, including the text of any nested elements.
                return (T)FromText(nodo.InnerText, type);
            }
            catch (MITEBEX_Exception)
            {
                // Library errors pass through unchanged, so their codes survive. Anything else
                // from construction or parsing is wrapped together with the node name and its raw
                // text.
                throw;
            }
            catch (Exception ex)
            {
                throw new MITEBEX_DeserializationException(5913L, "Cannot read a " + type + " from '" + nodo.Name + "'", ex, nodo.Name, nodo.InnerText);
            }
        }

        public T FromParentXmlNode_Legacy<T>(XmlNode parentNode, string tagName, T defVal)
        {
            // Passing default(T) as ogg means a fresh instance or a parse of the text; defVal is
            // used only when the child is missing.
            return FromParentXmlNode<T>(parentNode, default(T), tagName, defVal);
        }

        /// <summary>
        /// The child is read into defVal when one is given, else into a new T.
        /// </summary>
        public T FromParentXmlNode_IXmlDeserializable<T>(XmlNode parentNode, string tagName, T defVal) where T : MITEBEX_IXmlDeserializable
        {
            // defVal is both target and fallback: a present child is read into that very object,
            // so the caller's instance is changed.
            return FromParentXmlNode<T>(parentNode, defVal, tagName, defVal);
        }

        public byte[] FromParentXmlNode_BytesArray(XmlNode parentNode, string tagName, byte[] defVal)
        {
            return FromParentXmlNode<byte[]>(parentNode, null, tagName, defVal);
        }

        public List<string> FromParentXmlNode_StringList(XmlNode parentNode, string tagName, List<string> defVal)
        {
            return FromParentXmlNode<List<string>>(parentNode, null, tagName, defVal);
        }

        public string FromParentXmlNode_String(XmlNode parentNode, string tagName, string defVal)
        {
            // A null ogg lets GetTargetType consult a recorded type attribute. An empty element
            // gives "", not defVal.
            return FromParentXmlNode<string>(parentNode, null, tagName, defVal);
        }

        public int FromParentXmlNode_Int32(XmlNode parentNode, string tagName, int defVal)
        {
            // For value types ogg is never null, so GetTargetType takes its runtime type, here
            // int, and ignores any type attribute in the file.
            return FromParentXmlNode<int>(parentNode, defVal, tagName, defVal);
        }

        public double FromParentXmlNode_Double(XmlNode parentNode, string tagName, double defVal)
        {
            return FromParentXmlNode<double>(parentNode, defVal, tagName, defVal);
        }

        public char FromParentXmlNode_Char(XmlNode parentNode, string tagName, char defVal)
        {
            return FromParentXmlNode<char>(parentNode, defVal, tagName, defVal);
        }

        public float FromParentXmlNode_Float(XmlNode parentNode, string tagName, float defVal)
        {
            return FromParentXmlNode<float>(parentNode, defVal, tagName, defVal);
        }

        public bool FromParentXmlNode_Bool(XmlNode parentNode, string tagName, bool defVal)
        {
            return FromParentXmlNode<bool>(parentNode, defVal, tagName, defVal);
        }

        public DateTime FromParentXmlNode_DateTime(XmlNode parentNode, string tagName, DateTime defVal)
        {
            return FromParentXmlNode<DateTime>(parentNode, defVal, tagName, defVal);
        }

        public Version FromParentXmlNode_Version(XmlNode parentNode, string tagName, Version defVal)
        {
            return FromParentXmlNode<Version>(parentNode, null, tagName, defVal);
        }

        public XmlDocument FromParentXmlNode_EmbeddedXmlDocumentRoot(XmlNode parentNode, string tagName, XmlDocument defVal)
        {
            return FromParentXmlNode<XmlDocument>(parentNode, null, tagName, defVal);
        }

        #endregion

        #region utils

        private static XmlNode GetChild(XmlNode parentNode, string tagName)
        {
            // A document is searched below its root element, not among its own top-level nodes.
            if (parentNode == null) { throw new MITEBEX_ArgumentNullException(5914L, "parentNode", "Cannot deserialize '" + tagName + "' from a null parent node"); }
            XmlNode parent = parentNode is XmlDocument ? ((XmlDocument)parentNode).DocumentElement : parentNode;
            foreach (XmlNode child in parent.ChildNodes)
            {
                // Text, comment and other non-element children are skipped, and names are compared
                // exactly.
                if (child.NodeType == XmlNodeType.Element && child.Name == tagName) { return child; }
            }
            return null;
        }

        private void WriteType(XmlElement element, Type type, MITEBEX_TypeSerializationMode mode)
        {
            string typeName;
            switch (mode)
            {
                case MITEBEX_TypeSerializationMode.ClassName: typeName = type.Name; break;
                case MITEBEX_TypeSerializationMode.ClassFullName: typeName = type.FullName; break;
                case MITEBEX_TypeSerializationMode.ClassAssemblyQualifiedName: typeName = type.AssemblyQualifiedName; break;
                // DontSerialize, and any mode not listed, adds no attribute.
                default: return;
            }
            element.SetAttribute(TypeTagName, typeName);
        }

        /// <summary>
        /// The type to build: the one the node records when it can be resolved and fits, else the
        /// runtime type of ogg, else T.
        /// </summary>
        private Type GetTargetType(XmlNode nodo, Type declared, object ogg)
        {
            // A given ogg always decides the type, even when the node records another one.
            if (ogg != null) { return ogg.GetType(); }
            string typeName = MITEBEX_UtilsXml.SafeAttributeGet(nodo, TypeTagName, null);
            // Type.GetType resolves full names from mscorlib or the calling assembly, and
            // assembly-qualified names. A bare name written by ClassName mode, such as "Int32",
            // gives null here, so T is used.
            Type recorded = typeName == null ? null : Type.GetType(typeName, false);
            if (recorded != null && declared.IsAssignableFrom(recorded)) { return recorded; }
            // A nullable T such as int? is parsed as int, which boxes back into int?.
            return Nullable.GetUnderlyingType(declared) ?? declared;
        }

        private static string ToText(object ogg)
        {
            if (ogg is string) { return (string)ogg; }
            // A plain object instance has no content, so its element stays empty.
            if (ogg.GetType() == typeof(object)) { return string.Empty; }
            // RoundtripKind keeps the DateTimeKind, so a UTC time ends in "Z" and reads back as
            // UTC.
            if (ogg is DateTime) { return XmlConvert.ToString((DateTime)ogg, XmlDateTimeSerializationMode.RoundtripKind); }
            // The "R" format keeps enough digits for the text to parse back to the same value.
            if (ogg is double) { return ((double)ogg).ToString("R", CultureInfo.InvariantCulture); }
            if (ogg is float) { return ((float)ogg).ToString("R", CultureInfo.InvariantCulture); }
            // XmlConvert writes lowercase "true" or "false". FromText lowercases before reading,
            // so "True" is also accepted.
            if (ogg is bool) { return XmlConvert.ToString((bool)ogg); }
            if (ogg is byte[]) { return Convert.ToBase64String((byte[])ogg); }
            if (ogg is FileSystemInfo) { return ((FileSystemInfo)ogg).FullName; }
            if (ogg is Encoding) { return ((Encoding)ogg).WebName; }
            // Enums implement IConvertible, so they must be tested before it to be written by
            // name, for example "Red", or "Read, Write" for flags.
            if (ogg is Enum) { return ogg.ToString(); }
            if (ogg is IConvertible) { return Convert.ToString(ogg, CultureInfo.InvariantCulture); }
            TypeConverter converter = TypeDescriptor.GetConverter(ogg);
            // Types with no IConvertible support, such as Version, use their TypeConverter in the
            // invariant culture, or fall back to ToString.
            if (converter != null && converter.CanConvertTo(typeof(string))) { return converter.ConvertToInvariantString(ogg); }
            return ogg.ToString();
        }

        private static object FromText(string text, Type type)
        {
            // Target object returns the raw text, since nothing records what the value was.
            if (type == typeof(string) || type == typeof(object)) { return text; }
            if (type == typeof(DateTime)) { return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind); }
            if (type == typeof(Version)) { return new Version(text); }
            // Surrounding spaces are trimmed and case is lowered, so " True " reads as true.
            if (type == typeof(bool)) { return XmlConvert.ToBoolean(text.Trim().ToLowerInvariant()); }
            if (type == typeof(byte[])) { return Convert.FromBase64String(text); }
            // An empty text means no file or folder and gives null.
            if (type == typeof(FileInfo)) { return text.Length == 0 ? null : new FileInfo(text); }
            if (type == typeof(DirectoryInfo)) { return text.Length == 0 ? null : new DirectoryInfo(text); }
            // Encoding.GetEncoding takes the WebName that ToText wrote, for example "utf-8".
            if (typeof(Encoding).IsAssignableFrom(type)) { return text.Length == 0 ? null : Encoding.GetEncoding(text); }
            // Names are matched ignoring case, and a numeric text such as "2" also parses.
            if (type.IsEnum) { return Enum.Parse(type, text, true); }
            // Numbers are read with the invariant culture, so "1.5" means one and a half in every
            // locale.
            if (typeof(IConvertible).IsAssignableFrom(type)) { return Convert.ChangeType(text, type, CultureInfo.InvariantCulture); }
            TypeConverter converter = TypeDescriptor.GetConverter(type);
            if (converter != null && converter.CanConvertFrom(typeof(string))) { return converter.ConvertFromInvariantString(text); }
            _log.Warn("No conversion from text to " + type);
            // This is reached only when neither IConvertible nor a TypeConverter that accepts
            // strings applies. As an MITEBEX_Exception, it passes through the catch in FromXmlNode
            // without being wrapped.
            throw new MITEBEX_InvalidOperationException(5915L, "Cannot convert a text into a " + type);
        }

        #endregion
    }
}
