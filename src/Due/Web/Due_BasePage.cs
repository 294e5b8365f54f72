/*
 * Base ASP.NET page that, when info logging is enabled, logs who requested which page before
 * normal load processing. It also exposes a configuration manager that is created on first use.
 * That manager is held in a static field, so it is shared by all pages and requests in the
 * application domain.
 */
using System;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Due.Sys;
using log4net;
using Due.Utils;
using FenreTix.Classes.Utils;
using Due.Web;
using System.Configuration;
using System.Runtime.InteropServices;

namespace Due.Web
{
    [ComVisible(true)]
    public class Due_BasePage : System.Web.UI.Page
    {
        private static Due_ConfigurationManager _lazyConfigurationManager;
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(Due_BasePage));

        protected Due_ConfigurationManager ConfigurationManager
        {
            get
            {
                if (_lazyConfigurationManager == null) _lazyConfigurationManager = new Due_ConfigurationManager();
                return _lazyConfigurationManager;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            if (_log.IsInfoEnabled)
            {
                string fromHost = null;
                if (Request != null)
                {
                    // The host name is shown next to the address only when it has readable content
                    // and differs from the address; otherwise only the address is logged.
                    if (Request.UserHostName.HasReadableContent() && Request.UserHostName != Request.UserHostAddress)
                        fromHost = " from host " + Request.UserHostName + " with address " + Request.UserHostAddress;
                    else fromHost = " from host " + Request.UserHostAddress;
                }
                string session = null;
                // The session part is left out when session state is not available for this
                // request.
                if (Context.Session != null) session = " (session ID = " + Context.Session.SessionID + ")";
                string user = "An anonymous user";
                if (User != null && User.Identity != null) user = "User '" + User.Identity.Name + "'";
                // Produces e.g. "An anonymous user requested web page 'X' from host <address>
                // (session ID = <id>)", where X is the runtime page type's name.
                string message = user + " requested web page '" + GetType().Name + "'" + fromHost + session;

                _log.Info(message);
            }
            // Logging happens before base.OnLoad, so the entry is written before the page's Load
            // handlers run.
            base.OnLoad(e);
        }
    }

    
}
