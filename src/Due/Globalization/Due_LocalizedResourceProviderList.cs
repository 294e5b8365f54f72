using System.Collections.Generic;
using System.Resources;
using System.Runtime.InteropServices;

namespace Due.Globalization
{
    /// <summary>
    /// The registered resource providers, asked in order for the current UI culture.
    /// </summary>
    [ComVisible(true)]
    public class Due_LocalizedResourceProviderList : List<ResourceManager>
    {
        /// <summary>
        /// The value of a key in the form "chiave:proprietà" (the resource "chiave.proprietà", as the
        /// designer names localized properties); null when no provider holds it.
        /// </summary>
        public object GetValue(string key)
        {
            if (key == null) return null;
            string resourceName = key.Replace(':', '.');
            foreach (ResourceManager provider in this)
            {
                object value = provider.GetObject(resourceName, Due_LocalizationManager.CurrentCulture);
                if (value != null) return value;
            }
            return null;
        }

        public string GetString(string key, string defaultValue)
        {
            if (key == null) return defaultValue;
            foreach (ResourceManager provider in this)
            {
                string value = provider.GetString(key, Due_LocalizationManager.CurrentCulture);
                if (value != null) return value;
            }
            return defaultValue;
        }
    }
}
