/*
 * A Windows Forms base class that gives derived forms the shared manager settings from
 * Due_SettingsHandler.
 */
using Due.Sys;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using log4net;

namespace Due.Windows.Forms
{
    [ComVisible(true)] 
    public class Due_Form : Form
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof (Due_Form));

        public Due_Form()
        {
        }

        /// <summary>
        /// Reads the handler's value on every access.
        /// </summary>
        protected NameValueCollection CurrentSettingsForManagers { get { return Due_SettingsHandler.CurrentSettingsForManagers; } }
    }
}
