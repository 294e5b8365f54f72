/*
 * Declares a COM-visible contract that combines the base, settings, diagnostics, localization and
 * settings-retrieval interfaces and adds compression of a folder into a destination file at a
 * given level.
 */
namespace Due.Compression
{
    #region using directives

    using System;
    //
    using Due.Globalization;
    using Due.Sys;
    using Due.Utils;
    using System.IO;
    using System.Text.RegularExpressions;

    #endregion using directives

    /// <summary>
    /// authority for accessing generic cnfiguration settings
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface Due_ICompressionManager : 
        Due_IBaseManager,
        Due_INotConfigurableManager,
        Due_IHasSettingsCollection,
        Due_IDiagnosable,
        Due_ILocalizedStringProvider,
        Due_ISettingsRetriever
    {
        #region compress folder

        void CompressFolder(String folderToCompress, FileInfo destinationFile, Int32 compressionLevel);

        /// <summary>
        /// Takes the same inputs as the simpler overload plus separate regex arrays for directories
        /// and for files.
        /// </summary>
        void CompressFolder(String folderToCompress, FileInfo destinationFile, Int32 compressionLevel, Regex[] DirectoriesNotBackupedRegex, Regex[] FilesNotBackupedRegex);

        #endregion compress folder
    }
}
