/*
 * Checks whether a downloaded update is newer than the installed software and, if so, installs it
 * as a fixed chain of steps. The chain closes a set of related processes, optionally backs up the
 * program folder and databases, installs the update, and refreshes scripts when the installed
 * version and setup call for it. It then aligns the multi-company setup and repairs shortcuts when
 * the executable name changed. Every step object is built on the shared `_context`, run with
 * `Execute()` and then read through `Outcome` and `ErrorDescriptor`. Progress, errors and
 * questions go out through the base workflow's `OnInfo`, `OnError` and `OnUserActionRequested`,
 * and the final result is left in `_context.IsInstallationOk`.
 */
using Due.ApplicationInstaller.Steps;
using Due.Utils;
using Microsoft.Win32;
using System;
using System.Windows.Forms;

namespace Due.ApplicationInstaller.Workflows {
    /// <summary>
    /// The workflow keeps no state of its own beyond the static logger. Everything it reads or
    /// changes lives on the context object passed to the base class, so a caller sees the result
    /// only through that context and the notifications sent along the way.
    /// </summary>
    public class Due_AI_UpdateInstallWorkflow : Due_AI_AWokflow {
        /// <summary>
        /// The constructor only forwards the context to the base workflow, which exposes it as
        /// `_context`. The same instance is then handed to every step created in `Execute`, so the
        /// steps and the workflow read and write the same shared state.
        /// </summary>
        public Due_AI_UpdateInstallWorkflow(Due_AI_IContext context) : base(context) { }

        /// <summary>
        /// Runs every phase in sequence on the calling thread and returns nothing. Any failing step
        /// reports through `OnError` and ends the method with an early `return`. The exception is
        /// the multi-company step, which reports its failure and lets the workflow carry on. Only a
        /// run that reaches the last line sets `IsInstallationOk` to true, so callers should read
        /// that flag rather than rely on having seen an error.
        /// </summary>
        public override void Execute(){
            _log.Info("Started");

            // The flag is cleared first so that each early return below, including the harmless
            // "nothing to install" exits, leaves the context marked as not installed. Without this
            // reset, a value left over from an earlier run could survive an aborted one.
            _context.IsInstallationOk = false;

            // The upgrade handler supplies the version string of the update waiting to be
            // installed. This string drives every later decision: an empty result stops the
            // workflow, and otherwise it is parsed and compared with the running software's
            // version.
            String actualUpdateVersion = _context.UpgradeHandler.GetActualUpdateVersion();

            // When `HasContent` rejects the string, the workflow treats the case as "no update
            // ready". It logs the upgrades root folder it relied on, informs the caller and clears
            // the registry value before leaving.
            if (!Due_StringUtils.HasContent(actualUpdateVersion)) {
                _log.Info(String.Format("No update found in {0}", _context.UpgradeHandler.DueInfoManager.ProductUpgradesRootFolderPath));

                // Code 10000 is used only for this case. The two texts tell the user that no
                // update ready for installation was found.
                OnInfo(10000, "Nessun aggiornamento trovato.", "Non è stato trovato alcun aggiornamento pronto per l'installazione.");
                // Cancellazione chiave di registro usata per proporre l'installazione automatica
                String keyPath        = @"Software\SELVARIO\DUE\NSIS";
                // The `InstallationDate` value under this current-user key is what the comment
                // above ties to proposing automatic installation. Removing it on each of the three
                // "nothing to install" exits keeps a stale proposal from outliving the update it
                // referred to.
                String keyName        = "InstallationDate";
                // `OpenSubKey` is called with `writable` set to true, which is required before a
                // value can be deleted. It returns null when the key does not exist, which is why
                // both the delete and the dispose are guarded.
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyPath, true);
                try 
                {
                    // Passing false for `throwOnMissingValue` makes the delete a no-op when
                    // `InstallationDate` is already absent. Running this path twice in a row
                    // therefore raises no exception.
                    if (registryKey != null) registryKey.DeleteValue(keyName,false);          
                }
                finally 
                {   
                    // Disposing inside `finally` releases the registry handle even if
                    // `DeleteValue` throws, for example on an access error. Such an exception
                    // still propagates out of `Execute`, because nothing here catches it.
                    if (registryKey != null) registryKey.Dispose();
                }
                // This return skips `OnError`, so it is a normal outcome, yet `IsInstallationOk`
                // remains false from the reset at the top.
                return;
            }

            Version actualUpdateVersionObj = new Version(actualUpdateVersion);
            _log.Info(String.Format("actualUpdateVersion {0}", actualUpdateVersion));

            // The current version comes from the context and is fetched a second time for the log
            // line below, so both calls must return the same string for the log to match the
            // comparison.
            Version currentSoftwareVersionObj = new Version(_context.GetCurrentSoftwareVersion());
            _log.Info(String.Format("currentlyInstalledVersion {0}", _context.GetCurrentSoftwareVersion()));

            if (actualUpdateVersionObj == currentSoftwareVersionObj) {
               _log.Info(String.Format("Last downloaded update ({0}) is already installed ({1})", actualUpdateVersionObj.ToString(), currentSoftwareVersionObj.ToString()));

               // Code 1000 is shared with the "older update" branch below. Only the message text
               // tells the two cases apart.
               OnInfo(1000, "Nessun aggiornamento da applicare", "L'ultimo aggiornamento scaricato è già stato installato.");
               // cancellazione chiave di registro usata per proporre l'installazione automatica
               String keyPath        = @"Software\SELVARIO\DUE\NSIS";
               String keyName        = "InstallationDate";
               // Same registry clean-up as the no-update branch: a writable open, a delete that
               // tolerates a missing value, and a dispose in `finally`.
               RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyPath, true);
               try 
               {
                   if (registryKey != null) registryKey.DeleteValue(keyName,false);          
               }
               finally 
               {   
                   if (registryKey != null) registryKey.Dispose();
               }
               return;
            }

            if (actualUpdateVersionObj< currentSoftwareVersionObj) {
               _log.Info(String.Format("Last downloaded update ({0}) is earlier than the currently installed version ({1})", actualUpdateVersionObj.ToString(), currentSoftwareVersionObj.ToString()));

               OnInfo(1000, "Nessun aggiornamento da applicare", "È installata una versione più recente rispetto all'ultimo aggiornamento scaricato.");
               // cancellazione chiave di registro usata per proporre l'installazione automatica
               String keyPath        = @"Software\SELVARIO\DUE\NSIS";
               String keyName        = "InstallationDate";
               // Third copy of the registry clean-up; a change to the key path or value name has
               // to be made in all three branches to stay consistent.
               RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyPath, true);
               try 
               {
                   if (registryKey != null) registryKey.DeleteValue(keyName,false);          
               }
               finally 
               {   
                   if (registryKey != null) registryKey.Dispose();
               }
               return;
            }

            // From here on a real installation starts, so the shared status form is made visible
            // in the taskbar, restored from any minimised state and brought to the foreground
            // before long-running work begins.
            Program.ApplicationContext.ProcessStatusForm.ShowInTaskbar = true;
            Program.ApplicationContext.ProcessStatusForm.WindowState   = System.Windows.Forms.FormWindowState.Normal;
            Program.ApplicationContext.ProcessStatusForm.Activate();
            // `DoEvents` processes pending window messages so that the form's new state is painted
            // now; otherwise the blocking steps that follow could keep the window from updating.
            System.Windows.Forms.Application.DoEvents();

            #region Elimina il processo Due.core

            // Six process sections start here: this one, the license activation tool, the table
            // POS, the core WPF app, the paint app and the printer server. Each chooses between
            // closing the process automatically and waiting for the user according to
            // `IsCloseAllProcessAutomatic`. The later sections close their process
            // unconditionally. A process that is not running skips its section silently.
            if (Due_ProcessUtils.IsRunning(_context.DueProcessName)) {
                // In automatic mode the process is killed without asking. The name given to the
                // step comes from the context, and the same value is passed for both of the step's
                // name arguments.
                if (_context.IsCloseAllProcessAutomatic) { 
                    OnInfo(30011, "Installazione aggiornamento", "DUE è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                    // Like every kill step below, it receives the shared context, then the process
                    // name, then a second label. Here both labels are the context's
                    // `DueProcessName`.
                    Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, _context.DueProcessName, _context.DueProcessName);
                    killDueProcessStep.Execute();
                    // Each step failure is handled the same way. `ErrorDescriptor` may be null, so
                    // message and error default to null. `String.Format` turns a null message into
                    // an empty string, giving just "\nImpossibile continuare." In that case
                    // `OnError` gets a null error object, and the workflow stops before anything
                    // is installed.
                    if (!killDueProcessStep.Outcome) {
                        var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                        var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                        // Code 30012 is reused by every process-closing failure in this method,
                        // and by the shortcut step at the end, so the code alone does not tell
                        // which process could not be closed.
                        OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                        return;
                    }

                    OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
                }
                else 
                { 
                    // In manual mode the user is told, using the product's public name from
                    // `DueInfoManager`, that the program must be closed before the update can go
                    // on.
                    OnInfo(30011, "Installazione aggiornamento", String.Format("{0} è in esecuzione, per continuare l'installazione dell'aggiornamento è necessario chiuderlo.", _context.DueInfoManager.PublicName));

                    // This section alone uses a dedicated wait step constructed with only the
                    // context. The other manual sections use the generic wait step with explicit
                    // process names.
                    Due_AI_WaitForDueProcessTerminationIfNeeded waitForEnd = new Due_AI_WaitForDueProcessTerminationIfNeeded(_context);
                    waitForEnd.Execute();

                    // A failed wait is treated exactly like a failed kill: the error is reported
                    // and the installation is abandoned with nothing changed yet.
                    if (!waitForEnd.Outcome) {
                        var errorMessage = waitForEnd.ErrorDescriptor == null ? null : waitForEnd.ErrorDescriptor.Message;
                        var error        = waitForEnd.ErrorDescriptor == null ? null : waitForEnd.ErrorDescriptor.Error;
                        OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                        return;
                    }

                    OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
                }
            }

            #endregion

            #region Elimina il processo AttivazioneLicenza.exe

            // License activation tool section. `IsRunning` is given the name without ".exe", while
            // the `.exe` form appears only in messages and step arguments.
            if (Due_ProcessUtils.IsRunning("AttivazioneLicenza")) {
                if (_context.IsCloseAllProcessAutomatic)
                {
                    OnInfo(30011, "Installazione aggiornamento", "AttivazioneLicenza.exe è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                    // The kill step takes the bare name first and the file name with ".exe"
                    // second.
                    Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "AttivazioneLicenza", "AttivazioneLicenza.exe");
                    killDueProcessStep.Execute();
                    if (!killDueProcessStep.Outcome) {
                        var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                        var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                        OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                        return;
                    }

                    OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
                }
                else { 
                    OnInfo(30011, "Installazione aggiornamento", "AttivazioneLicenza è in esecuzione, per continuare l'installazione dell'aggiornamento è necessario chiuderlo.");

                    // Argument order is reversed compared with the kill step: the wait step takes
                    // the file name with ".exe" first and the label shown to the user second.
                    // Swapping them when copying a section would pass the wrong value to each
                    // parameter.
                    Due_AI_WaitForProcessTerminationByUserIfNeeded waitForEnd = new Due_AI_WaitForProcessTerminationByUserIfNeeded(_context, "AttivazioneLicenza.exe", "AttivazioneLicenza");
                    waitForEnd.Execute();

                    if (!waitForEnd.Outcome) {
                        var errorMessage = waitForEnd.ErrorDescriptor == null ? null : waitForEnd.ErrorDescriptor.Message;
                        var error        = waitForEnd.ErrorDescriptor == null ? null : waitForEnd.ErrorDescriptor.Error;
                        OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                        return;
                    }

                    OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
                }
            }

            #endregion

            #region Elimina il processo easyPOS_PuntoTavoli10.exe

            // Table POS section. Detection uses a fixed process name, but the manual-mode message
            // and wait step use `ProductExecutableNameWithoutExtension` from `DueInfoManager` as
            // the displayed name.
            if (Due_ProcessUtils.IsRunning("easyPOS_PuntoTavoli10")) {
                if (_context.IsCloseAllProcessAutomatic) {
                    OnInfo(30011, "Installazione aggiornamento", "easyPOS_PuntoTavoli10.exe è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                    Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "easyPOS_PuntoTavoli10", "easyPOS_PuntoTavoli10.exe");
                    killDueProcessStep.Execute();
                    if (!killDueProcessStep.Outcome) {
                        var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                        var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                        OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                        return;
                    }

                    OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
                }
                else { 
                    OnInfo(30011, "Installazione aggiornamento", String.Format("{0} è in esecuzione, per continuare l'installazione dell'aggiornamento è necessario chiuderlo.", _context.DueInfoManager.ProductExecutableNameWithoutExtension));

                    // The wait step receives the fixed ".exe" name together with the product
                    // executable name read from the context, not a literal label.
                    Due_AI_WaitForProcessTerminationByUserIfNeeded waitForEnd = new Due_AI_WaitForProcessTerminationByUserIfNeeded(_context, "easyPOS_PuntoTavoli10.exe", _context.DueInfoManager.ProductExecutableNameWithoutExtension);
                    waitForEnd.Execute();

                    if (!waitForEnd.Outcome) {
                        var errorMessage = waitForEnd.ErrorDescriptor == null ? null : waitForEnd.ErrorDescriptor.Message;
                        var error        = waitForEnd.ErrorDescriptor == null ? null : waitForEnd.ErrorDescriptor.Error;
                        OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                        return;
                    }

                    OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
                }
            }

            #endregion

            #region Elimina il processo DueCoreWpf.exe

            // Core WPF app section. The automatic message names the executable, while the manual
            // path shows the user the label "DUE.CORE".
            if (Due_ProcessUtils.IsRunning("DueCoreWpf")) {
                if (_context.IsCloseAllProcessAutomatic) {
                    OnInfo(30011, "Installazione aggiornamento", "DueCoreWpf.exe è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                    Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "DueCoreWpf", "DueCoreWpf.exe");
                    killDueProcessStep.Execute();
                    if (!killDueProcessStep.Outcome) {
                        var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                        var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                        OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                        return;
                    }

                    OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
                }
                else { 
                    OnInfo(30011, "Installazione aggiornamento", "DUE.CORE è in esecuzione, per continuare l'installazione dell'aggiornamento è necessario chiuderlo.");

                    // The display label "DUE.CORE" passed here differs from the detected process
                    // name "DueCoreWpf", so the wording the user sees is set only by this second
                    // argument.
                    Due_AI_WaitForProcessTerminationByUserIfNeeded waitForEnd = new Due_AI_WaitForProcessTerminationByUserIfNeeded(_context, "DueCoreWpf.exe", "DUE.CORE");
                    waitForEnd.Execute();

                    if (!waitForEnd.Outcome) {
                        var errorMessage = waitForEnd.ErrorDescriptor == null ? null : waitForEnd.ErrorDescriptor.Message;
                        var error        = waitForEnd.ErrorDescriptor == null ? null : waitForEnd.ErrorDescriptor.Error;
                        OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                        return;
                    }

                    OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
                }
            }

            #endregion

            #region Elimina il processo DuePaint.exe

            // Paint app section, following the same pattern: kill in automatic mode, otherwise
            // wait for the user to close it.
            if (Due_ProcessUtils.IsRunning("DuePaint")) {
                if (_context.IsCloseAllProcessAutomatic) {
                    OnInfo(30011, "Installazione aggiornamento", "DuePaint.exe è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                    Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "DuePaint", "DuePaint.exe");
                    killDueProcessStep.Execute();
                    if (!killDueProcessStep.Outcome) {
                        var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                        var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                        OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                        return;
                    }

                    OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
                }
                else 
                { 
                    OnInfo(30011, "Installazione aggiornamento", "DuePaint è in esecuzione, per continuare l'installazione dell'aggiornamento è necessario chiuderlo.");

                    Due_AI_WaitForProcessTerminationByUserIfNeeded waitForEnd = new Due_AI_WaitForProcessTerminationByUserIfNeeded(_context, "DuePaint.exe", "DuePaint");
                    waitForEnd.Execute();

                    if (!waitForEnd.Outcome) {
                        var errorMessage = waitForEnd.ErrorDescriptor == null ? null : waitForEnd.ErrorDescriptor.Message;
                        var error        = waitForEnd.ErrorDescriptor == null ? null : waitForEnd.ErrorDescriptor.Error;
                        OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                        return;
                    }

                    OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
                }
            }

            #endregion

            #region Elimina il processo EasyposPrinterServer

            // Printer server section, the last one that respects `IsCloseAllProcessAutomatic`. In
            // manual mode the user is shown the shorter label "PrinterServer".
            if (Due_ProcessUtils.IsRunning("EasyposPrinterServer")) {
                if (_context.IsCloseAllProcessAutomatic) { 
                    OnInfo(30011, "Installazione aggiornamento", "EasyposPrinterServer.exe è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                    Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "EasyposPrinterServer", "EasyposPrinterServer.exe");
                    killDueProcessStep.Execute();
                    if (!killDueProcessStep.Outcome) {
                        var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                        var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                        OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                        return;
                    }

                    OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
                }
                else 
                {
                    OnInfo(30011, "Installazione aggiornamento", "PrinterServer è in esecuzione, per continuare l'installazione dell'aggiornamento è necessario chiuderlo.");

                    // Again the ".exe" file name comes first and the user-facing label second.
                    Due_AI_WaitForProcessTerminationByUserIfNeeded waitForEnd = new Due_AI_WaitForProcessTerminationByUserIfNeeded(_context, "EasyposPrinterServer.exe", "PrinterServer");
                    waitForEnd.Execute();

                    if (!waitForEnd.Outcome) {
                        var errorMessage = waitForEnd.ErrorDescriptor == null ? null : waitForEnd.ErrorDescriptor.Message;
                        var error        = waitForEnd.ErrorDescriptor == null ? null : waitForEnd.ErrorDescriptor.Error;
                        OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                        return;
                    }

                    OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
                }
            }

            #endregion

            #region Elimina il processo AttivazionePDA.exe

            // From this section to the end of the process list there is no automatic/manual
            // choice: a running process is always killed after an informational notice. The
            // notices say it will be closed automatically, whatever `IsCloseAllProcessAutomatic`
            // holds.
            if (Due_ProcessUtils.IsRunning("AttivazionePDA")) {
                OnInfo(30011, "Installazione aggiornamento", "AttivazionePDA è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                // In these unconditional sections both name arguments get the same bare name,
                // without ".exe".
                Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "AttivazionePDA", "AttivazionePDA");
                killDueProcessStep.Execute();
                if (!killDueProcessStep.Outcome) {
                    var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                    var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                    OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
            }

            #endregion

            #region Elimina il processo DueReportViewer.exe

            // Report viewer section: unconditional kill, and a failure aborts the whole
            // installation.
            if (Due_ProcessUtils.IsRunning("DueReportViewer")) {
                OnInfo(30011, "Installazione aggiornamento", "DueReportViewer è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "DueReportViewer", "DueReportViewer");
                killDueProcessStep.Execute();
                if (!killDueProcessStep.Outcome) {
                    var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                    var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                    OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
            }

            #endregion

            #region Elimina il processo showReport90.exe

            // The report display process is handled like the others: notice, kill, abort on
            // failure, confirmation on success.
            if (Due_ProcessUtils.IsRunning("showReport90")) {
                OnInfo(30011, "Installazione aggiornamento", "showReport90 è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "showReport90", "showReport90");
                killDueProcessStep.Execute();
                if (!killDueProcessStep.Outcome) {
                    var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                    var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                    OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
            }

            #endregion

            #region Elimina il processo avvioAutomaticoEasyPOS.exe

            // Auto-start helper section; it is closed so that, as the notice says, the update
            // installation can continue.
            if (Due_ProcessUtils.IsRunning("avvioAutomaticoEasyPOS")) {
                OnInfo(30011, "Installazione aggiornamento", "avvioAutomaticoEasyPOS è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "avvioAutomaticoEasyPOS", "avvioAutomaticoEasyPOS");
                killDueProcessStep.Execute();
                if (!killDueProcessStep.Outcome) {
                    var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                    var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                    OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
            }

            #endregion

            #region Elimina il processo Due_UtenteCollector.exe

            // Each of these sections runs only if its process is found, so on a machine with none
            // of them running the loop of notices produces no output.
            if (Due_ProcessUtils.IsRunning("Due_UtenteCollector")) {
                OnInfo(30011, "Installazione aggiornamento", "Due_UtenteCollector è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "Due_UtenteCollector", "Due_UtenteCollector");
                killDueProcessStep.Execute();
                if (!killDueProcessStep.Outcome) {
                    var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                    var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                    OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
            }

            #endregion
            
            #region Elimina il processo Due_Omnibus.exe

            // Same kill-and-check pattern. The sections run strictly in source order, so a failure
            // here leaves the earlier processes already closed and the later ones untouched.
            if (Due_ProcessUtils.IsRunning("Due_Omnibus")) {
                OnInfo(30011, "Installazione aggiornamento", "Due_Omnibus è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "Due_Omnibus", "Due_Omnibus");
                killDueProcessStep.Execute();
                if (!killDueProcessStep.Outcome) {
                    var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                    var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                    OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
            }

            #endregion

            #region Elimina il processo SchedulerFatturaElettronica

            // Scheduler section, closed unconditionally like the rest of this group.
            if (Due_ProcessUtils.IsRunning("SchedulerFatturaElettronica")) {
                OnInfo(30011, "Installazione aggiornamento", "SchedulerFatturaElettronica è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "SchedulerFatturaElettronica", "SchedulerFatturaElettronica");
                killDueProcessStep.Execute();
                if (!killDueProcessStep.Outcome){
                    var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                    var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                    OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
            }

            #endregion
            
            #region Elimina il processo MT_ScaricoIngradienti

            // The process name checked and killed here is "MT_ScaricoIngredienti", which also
            // appears in the notice text.
            if (Due_ProcessUtils.IsRunning("MT_ScaricoIngredienti")) {
                OnInfo(30011, "Installazione aggiornamento", "MT_ScaricoIngredienti è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "MT_ScaricoIngredienti", "MT_ScaricoIngredienti");
                killDueProcessStep.Execute();
                if (!killDueProcessStep.Outcome) {
                    var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                    var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                    OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
            }

            #endregion

            #region Elimina il processo RestartOnCrash

            // This process is closed as well before the install step starts.
            if (Due_ProcessUtils.IsRunning("RestartOnCrash")) {
                OnInfo(30011, "Installazione aggiornamento", "RestartOnCrash è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "RestartOnCrash", "RestartOnCrash");
                killDueProcessStep.Execute();
                if (!killDueProcessStep.Outcome) {
                    var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                    var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                    OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
            }

            #endregion

            #region Elimina il processo OwinHost

            // Host process section, killed with the same argument pattern and the same error code
            // on failure.
            if (Due_ProcessUtils.IsRunning("OwinHost")) {
                OnInfo(30011, "Installazione aggiornamento", "OwinHost è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "OwinHost", "OwinHost");
                killDueProcessStep.Execute();
                if (!killDueProcessStep.Outcome)
                {
                    var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                    var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                    OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
            }

            #endregion

            #region Elimina il processo VelroVel.WebApiOWINServer

            // The dotted process name is passed unchanged to both `IsRunning` and the kill step.
            if (Due_ProcessUtils.IsRunning("VelroVel.WebApiOWINServer")) {
                OnInfo(30011, "Installazione aggiornamento", "VelroVel.WebApiOWINServer è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "VelroVel.WebApiOWINServer", "VelroVel.WebApiOWINServer");
                killDueProcessStep.Execute();
                if (!killDueProcessStep.Outcome) {
                    var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                    var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                    OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
            }

            #endregion

             #region Elimina il processo MT_EPUtils

            // Utilities process section, again closed without asking the user.
            if (Due_ProcessUtils.IsRunning("MT_EPUtils")) {
                OnInfo(30011, "Installazione aggiornamento", "MT_EPUtils è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "MT_EPUtils", "MT_EPUtils");
                killDueProcessStep.Execute();
                if (!killDueProcessStep.Outcome) {
                    var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                    var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                    OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
            }

            #endregion

            #region Elimina il processo VelroVelExport

            // The check and the kill use "VelroVelExport", while the notice shows the longer name
            // "VelroVel.VelroVelExport".
            if (Due_ProcessUtils.IsRunning("VelroVelExport")) {
                OnInfo(30011, "Installazione aggiornamento", "VelroVel.VelroVelExport è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "VelroVelExport", "VelroVelExport");
                killDueProcessStep.Execute();
                if (!killDueProcessStep.Outcome) {
                    var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                    var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                    OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
            }

            #endregion

            #region Elimina il processo SincroMag

            // Same pattern; any new process to close can be added as another block in this list,
            // before the backup phase.
            if (Due_ProcessUtils.IsRunning("SincroMag")) {
                OnInfo(30011, "Installazione aggiornamento", "SincroMag è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "SincroMag", "SincroMag");
                killDueProcessStep.Execute();
                if (!killDueProcessStep.Outcome) {
                    var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                    var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                    OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
            }

            #endregion

            #region Elimina il processo SmsSender

            // Message-sending process section, closed unconditionally.
            if (Due_ProcessUtils.IsRunning("SmsSender")) {
                OnInfo(30011, "Installazione aggiornamento", "SmsSender è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "SmsSender", "SmsSender");
                killDueProcessStep.Execute();
                if (!killDueProcessStep.Outcome) {
                    var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                    var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                    OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
            }

            #endregion

            #region Elimina il processo DuePrestashopUploader

            // Last process section; once it passes, every listed process is either absent or has
            // been closed, and the backup phase begins.
            if (Due_ProcessUtils.IsRunning("DuePrestashopUploader")) {
                OnInfo(30011, "Installazione aggiornamento", "DuePrestashopUploader è in esecuzione, per continuare l'installazione dell'aggiornamento verrà chiuso automaticamente.");

                Due_AI_KillProcessIfNeeded killDueProcessStep = new Due_AI_KillProcessIfNeeded(_context, "DuePrestashopUploader", "DuePrestashopUploader");
                killDueProcessStep.Execute();
                if (!killDueProcessStep.Outcome) {
                    var errorMessage = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Message;
                    var error        = killDueProcessStep.ErrorDescriptor == null ? null : killDueProcessStep.ErrorDescriptor.Error;
                    OnError(30012, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                OnInfo(30013, "Installazione aggiornamento", "Chiusura software completata.");
            }

            #endregion

            // Two entry points lead to identical backup work. With `IsAlwaysBackup` set the backup
            // runs without a question. Otherwise the user is asked (code 30014), and a refusal
            // skips straight to installation with no backup at all.
            if (_context.IsAlwaysBackup) {
                OnInfo(30015, "Installazione aggiornamento", "Backup in corso...");

                // The program folder backup always runs first within a backup. If it fails, the
                // method stops with code 30016 before the databases or the installed files are
                // touched.
                Due_AI_BackupBinFolder backupBinFolderStep = new Due_AI_BackupBinFolder(_context);
                backupBinFolderStep.Execute();
                if (!backupBinFolderStep.Outcome) {
                    var errorMessage = backupBinFolderStep.ErrorDescriptor == null ? null : backupBinFolderStep.ErrorDescriptor.Message;
                    var error        = backupBinFolderStep.ErrorDescriptor == null ? null : backupBinFolderStep.ErrorDescriptor.Error;
                    OnError(30016, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                // Databases are backed up only on the PC marked as the company databases server.
                // Elsewhere the backup covers only the program folder, and a database failure is
                // reported with its own code, 30017.
                if (_context.IsCurrentPcTheCompanyDatabasesServer) {
                    Due_AI_BackupCompanyDatabases backupCompanyDatabasesStep = new Due_AI_BackupCompanyDatabases(_context);
                    backupCompanyDatabasesStep.Execute();
                    if (!backupCompanyDatabasesStep.Outcome) {
                        var errorMessage = backupCompanyDatabasesStep.ErrorDescriptor == null ? null : backupCompanyDatabasesStep.ErrorDescriptor.Message;
                        var error        = backupCompanyDatabasesStep.ErrorDescriptor == null ? null : backupCompanyDatabasesStep.ErrorDescriptor.Error;
                        OnError(30017, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                        return;
                    }
                }

                // Reached only when every requested backup step succeeded.
                OnInfo(30018, "Installazione aggiornamento", "Backup completato.");
            }
            else if (OnUserActionRequested(30014, "Installazione aggiornamento", "Prima di procedere all'installazione dell'aggiornamento, è possibile effettuare una copia di backup della versione attuale del software.\n\nSi desidera effettuare il backup?")){
                // Runs only when `OnUserActionRequested` returned true. It repeats the
                // always-backup branch step for step, so changes to the backup sequence must be
                // made in both places.
                OnInfo(30015, "Installazione aggiornamento", "Backup in corso...");

                Due_AI_BackupBinFolder backupBinFolderStep = new Due_AI_BackupBinFolder(_context);
                backupBinFolderStep.Execute();
                if (!backupBinFolderStep.Outcome) {
                    var errorMessage = backupBinFolderStep.ErrorDescriptor == null ? null : backupBinFolderStep.ErrorDescriptor.Message;
                    var error        = backupBinFolderStep.ErrorDescriptor == null ? null : backupBinFolderStep.ErrorDescriptor.Error;
                    OnError(30016, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }

                if (_context.IsCurrentPcTheCompanyDatabasesServer) {
                    // Same server-only database backup as above, with the same abort on failure.
                    Due_AI_BackupCompanyDatabases backupCompanyDatabasesStep = new Due_AI_BackupCompanyDatabases(_context);
                    backupCompanyDatabasesStep.Execute();
                    if (!backupCompanyDatabasesStep.Outcome) {
                        var errorMessage = backupCompanyDatabasesStep.ErrorDescriptor == null ? null : backupCompanyDatabasesStep.ErrorDescriptor.Message;
                        var error        = backupCompanyDatabasesStep.ErrorDescriptor == null ? null : backupCompanyDatabasesStep.ErrorDescriptor.Error;
                        OnError(30017, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                        return;
                    }
                }

                OnInfo(30018, "Installazione aggiornamento", "Backup completato.");
            }

            // Installation itself starts only after all processes are closed and any chosen backup
            // has finished, so the program files are not replaced while the listed processes are
            // still running.
            OnInfo(30019, "Installazione aggiornamento", "Installazione aggiornamento in corso...");
            Due_AI_InstallBinUpdate updateInstallStep = new Due_AI_InstallBinUpdate(_context);
            updateInstallStep.Execute();
            // A failed install reports code 30020 and stops. The version refresh, multi-company
            // alignment and shortcut repair below are then skipped, and `IsInstallationOk` stays
            // false.
            if (!updateInstallStep.Outcome) {
                var errorMessage = updateInstallStep.ErrorDescriptor == null ? null : updateInstallStep.ErrorDescriptor.Message;
                var error        = updateInstallStep.ErrorDescriptor == null ? null : updateInstallStep.ErrorDescriptor.Error;
                OnError(30020, "Installazione aggiornamento", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                return;
            }

            OnInfo(30021, "Installazione aggiornamento", "Installazione aggiornamento completata.");
            
            // The version is read again from `DueInfoManager` after installation, so the check
            // below uses the product version it now reports rather than the update string parsed
            // earlier. A string that does not parse as a `Version` throws here.
            Version installedProductVersionObj = new Version(_context.DueInfoManager.GetProductVersion());
            
            _log.Info("AGGIORNAMENTO SCRIPT DUE.CORE STEP#1");
            // The script refresh needs version 13.2 or later. For example, 14.0 passes through the
            // major test, 13.2 and 13.5 pass through the minor test, and 13.1 or 12.9 skip the
            // refresh entirely.
            if (installedProductVersionObj.Major > 13 || (installedProductVersionObj.Major == 13 && installedProductVersionObj.Minor >= 2)){
                _log.Info("AGGIORNAMENTO SCRIPT DUE.CORE STEP#2");
                // A qualifying version is still not enough: the SyncTool scripts are updated only
                // when `DueInfoManager` reports the core component as installed, and the numbered
                // log lines show how far this check got.
                if (_context.DueInfoManager.IsDueCoreInstalled())
                {
                    _log.Info("AGGIORNAMENTO SCRIPT DUE.CORE STEP#3");
                    OnInfo(30021, "Aggiornamento SyncTool", "Aggiornamento SyncTool in corso...");

                    // A failure here reuses codes 30020 and 30021 from the main install, but with
                    // the title "Aggiornamento SyncTool", so receivers can tell the two apart only
                    // by title.
                    Due_AI_UpdateSyncToolScripts syncToolUpdateInstallStep = new Due_AI_UpdateSyncToolScripts(_context);
                    syncToolUpdateInstallStep.Execute();
                    if (!syncToolUpdateInstallStep.Outcome)
                    {
                        var errorMessage = syncToolUpdateInstallStep.ErrorDescriptor == null ? null : syncToolUpdateInstallStep.ErrorDescriptor.Message;
                        var error = syncToolUpdateInstallStep.ErrorDescriptor == null ? null : syncToolUpdateInstallStep.ErrorDescriptor.Error;
                        OnError(30020, "Aggiornamento SyncTool", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                        return;
                    }

                    OnInfo(30021, "Aggiornamento SyncTool", "Aggiornamento SyncTool completato.");
                }
            }

            // Multi-company alignment runs on every successful installation, whether or not the
            // SyncTool refresh happened.
            OnInfo(3646547, "Installazione aggiornamento", "Allineamento multiazienda in corso...");
            Due_AI_InstallMultiCompanyBinUpdate installMultiCompanyBinUpdateStep = new Due_AI_InstallMultiCompanyBinUpdate(_context);
            installMultiCompanyBinUpdateStep.Execute();
            // Unlike every other step, a failure here is reported with code 9646 but does not
            // return. Execution continues to the completion notice, the shortcut step and, if that
            // succeeds, sets `IsInstallationOk` to true.
            if (!installMultiCompanyBinUpdateStep.Outcome){
                var errorMessage = installMultiCompanyBinUpdateStep.ErrorDescriptor == null ? null : installMultiCompanyBinUpdateStep.ErrorDescriptor.Message;
                var error        = installMultiCompanyBinUpdateStep.ErrorDescriptor == null ? null : installMultiCompanyBinUpdateStep.ErrorDescriptor.Error;
                OnError(9646, "Installazione aggiornamento multiAzienda ", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
            }

            // This completion notice is sent after the step in every case, including after the
            // failure just reported.
            OnInfo(3646547, "Installazione aggiornamento", "Allineamento multiazienda completato.");
            
            // Shortcuts are repaired only when the context reports that the executable name
            // changed with this update.
            if (_context.HasChangedExeName()) {
                Due_AI_FixShortcutsTargetingOldExe fixShortcutsTargetingOldExeStep = new Due_AI_FixShortcutsTargetingOldExe(_context);
                fixShortcutsTargetingOldExeStep.Execute();
                if (!fixShortcutsTargetingOldExeStep.Outcome)
                {
                    var errorMessage = fixShortcutsTargetingOldExeStep.ErrorDescriptor == null ? null : fixShortcutsTargetingOldExeStep.ErrorDescriptor.Message;
                    var error = fixShortcutsTargetingOldExeStep.ErrorDescriptor == null ? null : fixShortcutsTargetingOldExeStep.ErrorDescriptor.Error;
                    // A shortcut repair failure stops the workflow before the success flag is set,
                    // even though the update files are already installed at this point.
                    OnError(30012, "Verifica dei collegamenti", String.Format("{0}\nImpossibile continuare.", errorMessage), error);
                    return;
                }
            }

            // The only place the flag becomes true: reached after installation succeeded, the
            // version-dependent SyncTool refresh, when it ran, succeeded, and any shortcut repair
            // succeeded.
            _context.IsInstallationOk = true;

        }

        /// <summary>
        /// One static log4net logger, named after this class through `typeof`, is shared by every
        /// instance and records the version checks and SyncTool progress markers.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(Due_AI_UpdateInstallWorkflow));

    }
}
