using System.Collections.Specialized;
using System.Configuration;
using System.Runtime.InteropServices;

namespace Due.Sys
{
    /// <summary>
    /// Source of the settings the managers read: the appSettings of the application's configuration file.
    /// </summary>
    [ComVisible(true)]
    public static class Due_SettingsHandler
    {
        public static NameValueCollection CurrentSettingsForManagers
        {
            get { return ConfigurationManager.AppSettings; }
        }
    }
}
