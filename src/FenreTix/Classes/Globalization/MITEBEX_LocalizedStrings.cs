using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Globalization
{
    /// <summary>
    /// Strings for specific cultures
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_LocalizedStrings : MITEBEX_XmlSerializablePropertyBag
    {
        public MITEBEX_LocalizedStrings() : base()
        {
        }

        public MITEBEX_LocalizedStrings(bool safeMode, string defaultValue) : base(safeMode, defaultValue)
        {
        }

        public MITEBEX_LocalizedStrings(string key, string value) : base(key, value)
        {
        }

        /// <summary>
        /// A null node leaves the bag empty.
        /// </summary>
        public MITEBEX_LocalizedStrings(XmlNode node)
        {
            if (node != null)
            {
                FromXmlNode(node);
            }
        }

        public MITEBEX_LocalizedStrings(XmlNode node, bool fallbackToFirstCulture)
        {
            if (node != null)
            {
                FromXmlNode(node);
            }

            // Reads of missing cultures then return the first culture that was loaded, or null
            // when none was loaded.
            if (fallbackToFirstCulture)
            {
                SafeMode = true;
                DefaultValue = _internalList != null && _internalList.Count > 0 ? _internalList.Values[0] : null;
            }
        }

        public string DefaultCultureValue
        {
            get
            {
                return this[MITEBEX_Utils.DEFAULT_CULTURE_NAME];
            }
        }

        /// <summary>
        /// Fills the XxmlSerializablePropertyBag object's values with the specified XML string.
        /// Anyway since MITEBEX_LocalizedStrings could store a single plain string, if  parsing
        /// the xml fails, we assume the passed input is the plain string that must be set as 
        /// default
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="e"></param>
        public override void FromXmlString(string xml, MITEBEX_EncodingXml e)
        {
            // Any input not starting with "<" is stored as plain text under the default culture;
            // this includes null.
            if (xml != null && xml.StartsWith("<"))
            {
                //base.SetSafeMode hasn't been already called somewhere, therefore checking it in this point is right. The class hasen't been created yet
                base.FromXmlString(xml, e);
            }
            else
            {
                Add(MITEBEX_Utils.DEFAULT_CULTURE_NAME, xml);
            }
        }

        public override string ToString()
        {
            if (Count == 0)
            {
                return "Localized string list is empty";
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> item in _internalList)
                {
                    sb.Append(item.Key);
                    sb.Append(": ");
                    sb.AppendLine(item.Value);
                }
                return sb.ToString();
            }
        }
    }
}
