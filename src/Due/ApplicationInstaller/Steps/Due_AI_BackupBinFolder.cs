/*
 * Zips the program folder into an archive under the product's backups folder, passing compression
 * level 9 and the context's directory and file exclusion patterns to the compression manager.
 * Every call inside InternalExecute sits in one try, so any exception is turned into
 * ErrorDescriptor rather than propagated.
 */
using System;
using System.IO;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that zips the program folder into the backups folder, leaving out the
    /// directories and files that match the configured patterns.
    /// </summary>
    public class Due_AI_BackupBinFolder : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_BackupBinFolder));

        public override string Name
        {
            get { return "Backup della cartella del software"; }
        }

        public Due_AI_BackupBinFolder(Due_AI_IContext context) : base(context)
        {
            if (context.CompressionManager == null) throw new ArgumentException("context.CompressionManager can not be null");
            if (context.SoftwareInstanceInfoManager == null) throw new ArgumentException("context.SoftwareInstanceInfoManager can not be null");
        }

        protected override void InternalExecute()
        {
            try
            {
                string backupsFolder = _context.SoftwareInstanceInfoManager.ProductBackupsRootFolderPath;
                // CreateDirectory does nothing when the folder already exists, so both the first
                // backup and later ones work.
                Directory.CreateDirectory(backupsFolder);
                // The file name is "DUE_", then the compact reverse form of the current local
                // time, then ".zip".
                string backupFilePath = Path.Combine(backupsFolder, "DUE_" + Due_DateUtils.GetCompactReverseDateTime(DateTime.Now) + ".zip");
                _log.Info("Creating backup on file path " + backupFilePath);
                // 9 is the compression level given to CompressFolder; the two regex arrays from
                // the context decide what is skipped.
                _context.CompressionManager.CompressFolder(_context.DueInfoManager.ProductExecutableFolderPath, new FileInfo(backupFilePath), 9,
                    _context.DirectoriesNotBackupedRegex, _context.FilesNotBackupedRegex);
                _log.Info("Folder backup completed");
            }
            catch (Exception ex)
            {
                // The exception and logger go into the descriptor instead of being rethrown; the
                // workflow learns of the failure only by reading ErrorDescriptor.
                ErrorDescriptor = new Due_ErrorDescriptor("Backup della cartella fallito", "Si è verificato un errore durante il backup della cartella del software.", null, ex, _log);
            }
        }
    }
}
