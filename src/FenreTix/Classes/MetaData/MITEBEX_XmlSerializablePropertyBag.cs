/*
 * A string-to-string property bag built on the generic base class. It adds bulk merging,
 * flattening of an object's public properties into dotted keys, XML conversion and value
 * substitution through a rules list. Entries live in the base's _internalList and are written
 * through the base indexer or Add. ToNativeXmlDom writes one child element per entry under a root
 * named by XmlNativeNodeTagName, and FromNativeXmlDom reads that same flat shape back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;

using FenreTix.Classes.Utils;
using FenreTix.Classes.Text;

using FenreTix.Classes.Xml;
using System.Reflection;

namespace FenreTix.Classes.MetaData
{
    [ComVisible(true)]
    public class MITEBEX_XmlSerializablePropertyBag : MITEBEX_XmlSerializablePropertyBag<string>,
                                                  MITEBEX_IXmlSerializablePropertyBag,
                                                  MITEBEX_IApplySubstitutionRules

    {
        #region Constructors

            #region Constructor : Default
    
                public MITEBEX_XmlSerializablePropertyBag()
                {

                }

            #endregion

            #region Constructor : Key + Value

                /// <summary>
                /// Both arguments go unchanged to the base constructor.
                /// </summary>
                public MITEBEX_XmlSerializablePropertyBag(bool safeMode, string defaultValue)
                    : base(safeMode, defaultValue)
                {

                }

                public MITEBEX_XmlSerializablePropertyBag(string key, string value)
                    : base(key, value)
                {

                }

            #endregion

        #endregion


        #region MITEBEX_ISerializablePropertyBag<string, string>

            #region GetNewPair
    
                /// <summary>
                /// Overrides the base hook for a fresh pair; here key and value both start as
                /// String.Empty rather than null.
                /// </summary>
                protected override KeyValuePair<string, string> GetNewKVPInstance()
                {
                    return new KeyValuePair<string,string>(String.Empty, String.Empty);
                }

            #endregion


            #region Add

                /// <summary>
                /// Null input returns at once. Keys and values are converted with SafeCastToString.
                /// Keys already present are overwritten through the indexer and new ones go through
                /// Add, so if info repeats a key the last value wins.
                /// </summary>
                public void Add(IEnumerable<KeyValuePair<object, object>> info)
                {
                    if (info == null)
                    {
                        return;
                    }

                    foreach (KeyValuePair<object, object> kvp in info)
                    {
                        string key = MITEBEX_Utils.SafeCastToString(kvp.Key);
                        string value = MITEBEX_Utils.SafeCastToString(kvp.Value);

                        if (ContainsKey(key))
                        {
                            this[key] = value;

                            continue;
                        }

                        Add(key, value);
                    }
                }

            #endregion

            #region AddObjectProperties

                /// <summary>
                /// obj must not be null, because GetType is called on it. Each public property is
                /// read and stored as text under key plus a dot plus the property name. For
                /// example, key "user" and a property Name give "user.Name". The returned array
                /// lists the keys in the order reflection gave the properties.
                /// </summary>
                public string[] AddObjectProperties(string key, object obj)
                {
                    List<string> keysCreatedList = new List<string>();

                    Type type = obj.GetType();

                    PropertyInfo[] properties = type.GetProperties();

                    foreach (PropertyInfo info in properties)
                    {
                        string infoName = info.Name;
                        string fullKey = key + "." + infoName;

                        this[fullKey] = MITEBEX_Utils.SafeCastToString(info.GetValue(obj, null));

                        keysCreatedList.Add(fullKey);
                    }

                    return keysCreatedList.ToArray();
                }

            #endregion

        #endregion

        #region MITEBEX_IXmlSerializable

            #region ToXmlDom

            /// <summary>
            /// Virtual, so a subclass can rename the root element; by default it reuses the base's
            /// XmlNodeTagName.
            /// </summary>
            public virtual string XmlNativeNodeTagName
            {
                get
                {
                    return XmlNodeTagName;
                }
            }


                /// <summary>
                /// Each key becomes an element name, so a key that is not a valid XML name, such as
                /// one containing a space, makes CreateElement throw XmlException. Dotted keys like
                /// "user.Name" are valid.
                /// </summary>
                public XmlDocument ToNativeXmlDom()
                {
                    XmlDocument dom = new XmlDocument();

                    XmlNode mainNode = dom.CreateElement(XmlNativeNodeTagName);

                    dom.AppendChild(mainNode);

                    foreach(KeyValuePair<string, string> kvp in _internalList)
                    {
                        XmlNode node = dom.CreateElement(kvp.Key);

                        node.InnerText = kvp.Value;

                        mainNode.AppendChild(node);
                    }

                    return dom;
                }

            #endregion

            #region FromXmlDom

                /// <summary>
                /// Existing entries are not cleared first. A document with no root element makes
                /// mainNode null, and the loop then throws NullReferenceException.
                /// </summary>
                public void FromNativeXmlDom(XmlDocument dom)
                {
                    XmlNode mainNode = dom.DocumentElement;

                    // ChildNodes yields every child node, so text or comment nodes directly under
                    // the root are also passed to Add under names such as "#text".
                    foreach (XmlNode node in mainNode.ChildNodes)
                    {
                        Add(node.Name, node.InnerText);
                    }
                }

            #endregion
        #endregion

        #region MITEBEX_IApplySubstitutionRules

            /// <summary>
            /// A null list throws with code 1345 before anything changes.
            /// </summary>
            public void ApplySubstitutionRules(MITEBEX_ISubstitutionRulesList rules)
            {
                if (rules == null)
                {
                    throw new MITEBEX_ArgumentNullException(1345, "rules", "Cannot apply substitutions for a null rules list");
                }

                //La lista interna viene clonata per evitare di modificare la collezione durante l'iterazione

                SortedList<string, string> list = new SortedList<string, string>(_internalList);

                // Keys stay the same; only each value is replaced by what rules.Apply returns for
                // it.
                foreach (KeyValuePair<string, string> kvp in list)
                {
                    this[kvp.Key] = rules.Apply(kvp.Value);                    
                }

            }

        #endregion
    }
}
