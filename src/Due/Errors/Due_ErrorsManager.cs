using System;
using System.Threading;
using Due.Sys;
using Due.UpgradeServer.Proxy;
using log4net;

namespace Due.Errors
{
    /// <summary>
    /// Sends error reports to support through the upgrade server's error service.
    /// </summary>
    public class Due_ErrorsManager : Due_BaseManager
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_ErrorsManager));

        /// <summary>
        /// Sends the report on a foreground thread, which the program waits for before it ends; a failure is only
        /// logged. The callback, if any, gets the answer.
        /// </summary>
        public void ReportErrorAsync(Due_ErrorReport report, EventHandler<Due_ErrorSolution> callback = null)
        {
            new Thread(() =>
            {
                try
                {
                    var proxy = Due_ManagersPool.GetManager<Due_UpgradeServerProxyManager>();
                    Due_ErrorSolution solution = proxy.ReportError(report);
                    _log.InfoFormat("Error report {0} sent", report.Id);
                    if (callback != null)
                    {
                        callback(this, solution);
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Can not send the error report", ex);
                }
            }).Start();
        }
    }
}
