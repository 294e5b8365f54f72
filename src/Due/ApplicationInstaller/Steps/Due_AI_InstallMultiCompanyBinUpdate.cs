/*
 * Copies the freshly installed program folder over each sibling folder whose name is the program
 * folder's name followed by "_" and anything else. It skips the sibling whose name equals the last
 * segment of the upgrades folder path. Copying goes through the sync-tool helper's CopyFolder, and
 * an exception stops the loop and sets ErrorDescriptor.
 */
using System;
using System.IO;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that aligns the per-company copies of the program: the folders beside the
    /// program folder named "&lt;program folder&gt;_&lt;company&gt;" (not its upgrades folder) get the freshly installed files.
    /// </summary>
    public class Due_AI_InstallMultiCompanyBinUpdate : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_InstallMultiCompanyBinUpdate));

        public override string Name
        {
            get { return "Allineamento multiazienda"; }
        }

        public Due_AI_InstallMultiCompanyBinUpdate(Due_AI_IContext context) : base(context) { }

        protected override void InternalExecute()
        {
            try
            {
                var programFolder = new DirectoryInfo(_context.DueInfoManager.ProductExecutableFolderPath);
                // For example, for C:\Apps\Due the search "Due_*" matches C:\Apps\Due_Shop1 and
                // C:\Apps\Due_Shop2, but not C:\Apps\Other.
                foreach (DirectoryInfo copy in programFolder.Parent.GetDirectories(programFolder.Name + "_*"))
                {
                    // The comparison ignores case, so an upgrades folder whose name fits the
                    // pattern is never overwritten.
                    if (copy.Name.Equals(Path.GetFileName(_context.DueInfoManager.ProductUpgradesRootFolderPath), StringComparison.OrdinalIgnoreCase))
                        continue;
                    _log.InfoFormat("Aligning {0}...", copy.FullName);
                    Due_AI_UpdateSyncToolScripts.CopyFolder(programFolder.FullName, copy.FullName);
                }
            }
            catch (Exception ex)
            {
                ErrorDescriptor = new Due_ErrorDescriptor("Allineamento multiazienda fallito", "Si è verificato un errore durante l'allineamento delle copie per azienda.", null, ex, _log);
            }
        }
    }
}
