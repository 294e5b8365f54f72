/*
 * When connected, creates a shared repository service bound to the host, gives it a string code
 * equal to its type name, and connects it to the host with the connecting identity.
 */
using FenreTix.Classes.Plugins;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Security;
using FenreTix.Classes.SharedRepository;
using System.Runtime.InteropServices;
using log4net;

namespace FenreTix.Classes.SharedRepository
{
    [ComVisible(true)]
    public class MITEBEX_SharedRepositoryServicePlugin : MITEBEX_Plugin
    {
        #region Logging
        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_SharedRepositoryServicePlugin));
        #endregion

        public MITEBEX_SharedRepositoryServicePlugin(MITEBEX_IPluginsHost host, string pluginProductOrderCodeString)
            : base(host, pluginProductOrderCodeString)
        {
        }

        protected override void ExecuteConnect(MITEBEX_IIdentityProfile identity)
        {
            //setup the relative repository
            _log.Info("Generating Shared Repository...");
            MITEBEX_SharedRepositoryService repo = new MITEBEX_SharedRepositoryService(Host);
            // The code is the runtime type's simple name, "MITEBEX_SharedRepositoryService". It is
            // set before connecting, so the service already carries it when attached.
            repo.Code = new MITEBEX_StringCode(repo.GetType().Name);
            ConnectSubSystemToHost(repo, identity);
        }
    }
}
