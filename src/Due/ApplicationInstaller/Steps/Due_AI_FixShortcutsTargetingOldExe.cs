/*
 * Replaces the desktop shortcut named after the product's public name with one pointing at the
 * current executable, but only when such a shortcut already exists; otherwise nothing is created.
 * Any exception ends the step with ErrorDescriptor set.
 */
using System;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that points the product's desktop shortcut at the renamed executable.
    /// </summary>
    public class Due_AI_FixShortcutsTargetingOldExe : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_FixShortcutsTargetingOldExe));

        public override string Name
        {
            get { return "Verifica dei collegamenti"; }
        }

        public Due_AI_FixShortcutsTargetingOldExe(Due_AI_IContext context) : base(context) { }

        protected override void InternalExecute()
        {
            try
            {
                string shortcutName = _context.DueInfoManager.PublicName;
                // The old shortcut is deleted before the new one is created, so if creation throws
                // the desktop is left without a shortcut and the catch records the error.
                if (Due_FileSystemUtils.ExistShortcutInDesktop(shortcutName))
                {
                    Due_FileSystemUtils.DeleteShortcutFromDesktop(shortcutName);
                    Due_FileSystemUtils.CreateApplicationShortcutInDesktop(shortcutName, _context.ProductExecutableFile.FullName);
                    _log.InfoFormat("Shortcut {0} now targets {1}", shortcutName, _context.ProductExecutableFile.FullName);
                }
            }
            catch (Exception ex)
            {
                ErrorDescriptor = new Due_ErrorDescriptor("Verifica dei collegamenti fallita", "Si è verificato un errore durante l'aggiornamento dei collegamenti al software.", null, ex, _log);
            }
        }
    }
}
