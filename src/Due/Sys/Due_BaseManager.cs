using System.Collections.Specialized;
using System.Runtime.InteropServices;
using Due.Utils;

namespace Due.Sys
{
    /// <summary>
    /// Base of the managers: reads its settings from <see cref="Due_SettingsHandler.CurrentSettingsForManagers"/>.
    /// </summary>
    [ComVisible(true)]
    public abstract class Due_BaseManager : Due_IBaseManager, Due_IHasSettingsCollection, Due_ISettingsRetriever
    {
        public NameValueCollection Settings
        {
            get { return Due_SettingsHandler.CurrentSettingsForManagers; }
        }

        /// <summary>
        /// The value of the setting named <paramref name="key"/>, null when it is missing.
        /// </summary>
        public string GetAbsoluteSetting(string key)
        {
            NameValueCollection settings = Settings;
            return settings == null ? null : settings[key];
        }

        /// <summary>
        /// The setting converted to T, or <paramref name="defaultValue"/> when it is missing or does not convert.
        /// </summary>
        public T GetAbsoluteSetting<T>(string key, T defaultValue)
        {
            return Due_ReflectionUtils.ExecuteConvert(GetAbsoluteSetting(key), defaultValue);
        }
    }
}
