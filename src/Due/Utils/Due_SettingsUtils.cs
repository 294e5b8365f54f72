using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Due.Utils
{
    /// <summary>
    /// Values of the application in the registry, under HKCU\Software\SELVARIO\{section}; the values the
    /// NSIS setup writes are under its NSIS subkey.
    /// </summary>
    [ComVisible(true)]
    public static class Due_SettingsUtils
    {
        private const string ROOT_KEY = @"Software\SELVARIO\";

        /// <summary>
        /// The value as text, null when the key or the value is missing.
        /// </summary>
        public static string GetConfigurationValueFromRegistry(string section, string key)
        {
            return GetValue(ROOT_KEY + section, key);
        }

        public static void SetConfigurationValueFromRegistry(string section, string key, object value)
        {
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(ROOT_KEY + section))
            {
                regKey.SetValue(key, value == null ? string.Empty : value.ToString());
            }
        }

        public static string GetNSISValueFromRegistry(string section, string key)
        {
            return GetValue(ROOT_KEY + section + @"\NSIS", key);
        }

        private static string GetValue(string path, string key)
        {
            using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(path))
            {
                if (regKey == null) return null;
                object value = regKey.GetValue(key);
                return value == null ? null : value.ToString();
            }
        }
    }
}
