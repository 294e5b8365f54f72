using System;
using System.IO;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that copies the SyncTool scripts of the installed update (its "SyncTool"
    /// folder, beside the installer) over those of the program folder, used by DUE.CORE.
    /// </summary>
    public class Due_AI_UpdateSyncToolScripts : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_UpdateSyncToolScripts));

        /// <summary>
        /// The same folder name is used beside the installer and inside the program folder.
        /// </summary>
        private const string SYNC_TOOL_FOLDER = "SyncTool";

        public override string Name
        {
            get { return "Aggiornamento SyncTool"; }
        }

        public Due_AI_UpdateSyncToolScripts(Due_AI_IContext context) : base(context)
        {
            if (context.UpgradeHandler == null) throw new ArgumentException("context.UpgradeHandler can not be null");
        }

        protected override void InternalExecute()
        {
            try
            {
                // For example an installer at "C:\U\setup.exe" gives the source "C:\U\SyncTool".
                string source = Path.Combine(Path.GetDirectoryName(_context.UpgradeHandler.GetActualUpdateInstallerPath()), SYNC_TOOL_FOLDER);
                // An update without SyncTool scripts is not an error.
                if (!Directory.Exists(source))
                {
                    _log.InfoFormat("No SyncTool scripts in {0}", source);
                    return;
                }
                CopyFolder(source, Path.Combine(_context.DueInfoManager.ProductExecutableFolderPath, SYNC_TOOL_FOLDER));
            }
            catch (Exception ex)
            {
                ErrorDescriptor = new Due_ErrorDescriptor("Aggiornamento SyncTool fallito", "Si è verificato un errore durante l'aggiornamento degli script di SyncTool.", null, ex, _log);
            }
        }

        /// <summary>
        /// Copies every file below source, keeping relative paths and overwriting. Files only in
        /// destination remain, and empty folders are not copied.
        /// </summary>
        internal static void CopyFolder(string source, string destination)
        {
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Strips the source prefix and any leading separator so Path.Combine does not
                // treat it as rooted. For example "C:\S\a\b.sql" under "C:\S" gives "a\b.sql".
                string target = Path.Combine(destination, file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar, '\\'));
                // Creates the subfolders the relative path needs before copying.
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }
    }
}
