/*
 * Workflow step that asks the upgrade server whether an upgrade exists and records the answer in
 * the shared context for later steps. It first checks that the server is online; if not, it only
 * sets an error descriptor and leaves the context untouched. Otherwise it calls Discover, keeps
 * the response's SQL commands and, for revision 1 only, its installation date, then stores the
 * upgrade flag in the context. Exceptions become an error descriptor, with a dedicated licence
 * message when the exception text names a missing licensed customer.
 */
using Due.ApplicationInfo;
using log4net;
using System;
using Due.BootStrapper;
using Due.Utils;
using System.Collections.Generic;
using DueApplicationInstaller.Due.ApplicationInstaller;
using Due.ApplicationInstaller;

namespace Due.ApplicationInstaller.Steps
{
    public class Due_AI_DiscoverAvailableUpdate : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof (Due_AI_DiscoverAvailableUpdate));

        public override string Name
        {
            get { return "Verifica della disponibilità di aggiornamenti"; }
        }

        /// <summary>
        /// Stays null when the server is offline, when Discover returns null, or when the response
        /// has no version info; otherwise it holds whatever list the response carries.
        /// </summary>
        public List<UpgradeCommand> SqlCommands { get; set; }

        public Due_AI_DiscoverAvailableUpdate(Due_AI_IContext context)
            : base(context)
        {
            // Checked at construction because every online path of InternalExecute dereferences
            // UpgradeHandler.
            if (context.UpgradeHandler == null)
                throw new ArgumentException("context.UpgradeHandler can not be null");
        }

        protected override void InternalExecute()
        {
            try
            {
                // Offline is not an exception: the error descriptor is set and UpdateFound and
                // InstallationDate keep their previous values.
                if (!_context.UpgradeHandler.Proxy.IsUpgradeServerOnline())
                {
                    base.ErrorDescriptor = new Due_ErrorDescriptor(
                        "Verifica della disponibilità di aggiornamenti fallita",
                        "Il server degli aggiornamenti non è disponibile",
                        null, null, _log);
                }
                else
                {
                    _log.Info(
                        "Discovering upgrade availability...");
                    
                    // discovers if an update exists on the upgrade server
                    DiscoverResponse discoverResult = _context.UpgradeHandler.Discover();
                    if (discoverResult != null && discoverResult.due_SoftwareDownloadableVersionInfo != null)
                    {
                        SqlCommands = discoverResult.due_SoftwareDownloadableVersionInfo.SqlCommands;
                    }
                    
                    // A null response counts as no upgrade available.
                    bool availableUpdate = discoverResult==null?false:discoverResult.IsAvailableUpgrade;
                    if (discoverResult != null && discoverResult.due_SoftwareDownloadableVersionInfo != null)
                    {
                        // Only an exact revision of 1 copies the date; revision 0 or 2, for
                        // example, clears InstallationDate to null, as a missing version info
                        // does.
                        if (discoverResult.due_SoftwareDownloadableVersionInfo.VersionRevision == 1)
                        {
                            _context.InstallationDate =
                                discoverResult.due_SoftwareDownloadableVersionInfo.InstallationDate;
                        }
                        else
                        {
                            _context.InstallationDate = null;
                        }
                    }
                    else
                    {
                        _context.InstallationDate = null;
                    }

                    _log.Info(string.Format("Upgrade available: {0}", availableUpdate));

                    // saves, in the context, the result of discovering
                    _context.UpdateFound = availableUpdate;
                }
            }
            catch (Exception exception)
            {
                // Matched by substring of the message, so any exception type whose text contains
                // it gets the licence message, with the original kept as inner exception.
                if (exception.Message.Contains("Licensed customer not found using -License Key = "))
                {
                    base.ErrorDescriptor = new Due_ErrorDescriptor(
                        "Verifica della disponibilità di aggiornamenti fallita",
                        "Il server non ha trovato una licenza valida nel database delle licenze.",
                        null, new InvalidOperationException("Il server non ha trovato una licenza valida nel database delle licenze.", exception), _log);
                }
                else
                {
                    base.ErrorDescriptor = new Due_ErrorDescriptor(
                        "Verifica della disponibilità di aggiornamenti fallita",
                        "Si è verificato un errore durante la verifica della disponibilità degli aggiornamenti.",
                        null, exception, _log);
                }
            }
        }
    }
}
