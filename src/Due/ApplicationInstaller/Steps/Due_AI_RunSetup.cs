/*
 * Runs an installer whose path is resolved through the supplied function only when the step
 * executes, so a path that becomes known after earlier steps can be used. It starts the process
 * from the installer's own folder without the shell and waits with no time limit. Any non-zero
 * exit code or any exception is recorded in ErrorDescriptor. FindSetup is a separate helper for
 * picking the installer inside an unpacked package.
 */
using System;
using System.Diagnostics;
using System.IO;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that runs an installer and waits for it; a non-zero exit code is a failure.
    /// In a silent installation the installer gets the "/S" switch.
    /// </summary>
    public class Due_AI_RunSetup : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_RunSetup));

        private readonly string _name;
        private readonly Func<string> _installerPath;

        public override string Name
        {
            get { return _name; }
        }

        public Due_AI_RunSetup(Due_AI_IContext context, string name, Func<string> installerPath) : base(context)
        {
            _name = name;
            _installerPath = installerPath;
        }

        /// <summary>
        /// The setup.exe of an unpacked package, or else its first executable.
        /// </summary>
        public static string FindSetup(string folder)
        {
            // A setup.exe at the top of the folder wins; only otherwise are all subfolders
            // searched.
            string setup = Path.Combine(folder, "setup.exe");
            if (File.Exists(setup)) return setup;
            string[] executables = Directory.GetFiles(folder, "*.exe", SearchOption.AllDirectories);
            // A folder with no .exe throws FileNotFoundException to the caller; FindSetup does not
            // set any ErrorDescriptor.
            if (executables.Length == 0) throw new FileNotFoundException("Nessun programma di installazione trovato in " + folder);
            // With several executables and no top-level setup.exe, the first one GetFiles returns
            // is used.
            return executables[0];
        }

        protected override void InternalExecute()
        {
            try
            {
                string path = _installerPath();
                _log.InfoFormat("Running installer '{0}'...", path);
                // With UseShellExecute false the file is started directly, and the working
                // directory is the installer's folder so that relative paths resolve there.
                var startInfo = new ProcessStartInfo(path, _context.SilentInstallation ? "/S" : string.Empty)
                {
                    UseShellExecute = false,
                    WorkingDirectory = Path.GetDirectoryName(path),
                };
                using (Process process = Process.Start(startInfo))
                {
                    // With no timeout, this step blocks until the installer ends.
                    process.WaitForExit();
                    _log.InfoFormat("Installer exited with code {0}", process.ExitCode);
                    // Any non-zero code fails; for example, exit code 1 yields the message quoting
                    // code 1.
                    if (process.ExitCode != 0)
                        ErrorDescriptor = new Due_ErrorDescriptor(Name + " fallita", string.Format("L'installazione è terminata con il codice di errore {0}.", process.ExitCode), null, null, _log);
                }
            }
            catch (Exception ex)
            {
                ErrorDescriptor = new Due_ErrorDescriptor(Name + " fallita", "Si è verificato un problema durante l'avvio dell'installazione.", null, ex, _log);
            }
        }
    }
}
