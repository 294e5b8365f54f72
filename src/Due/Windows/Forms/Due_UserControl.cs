/*
 * Windows Forms base control that gives subclasses the manager settings currently held by
 * Due_SettingsHandler, read anew on each access rather than cached.
 */
using System.Windows.Forms;
using System.Collections.Specialized;
using Due.Sys;
using log4net;
using System.Runtime.InteropServices;
namespace Due.Windows.Forms
{
    [ComVisible(true)]
    public class Due_UserControl : UserControl
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_UserControl));

        protected NameValueCollection CurrentSettingsForManagers
        {
            get { return Due_SettingsHandler.CurrentSettingsForManagers; }
        }
    }
}
