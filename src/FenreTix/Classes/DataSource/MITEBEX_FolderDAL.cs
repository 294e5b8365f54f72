/*
 * Stores each item in its own folder under the repository base folder, named after the item key's
 * value. The item data sits in a single XML file, and backups are files beside it whose names
 * carry a token. Every path built from a key or a backup token passes through CombineInsideFolder,
 * which rejects anything that resolves outside the intended folder. Listing keys reads folder
 * names back. Deleting an item removes its whole folder, backups included. Resource calls go to a
 * resource manager created on first use.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using FenreTix.Classes.Services;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Security;
using log4net;
using System.Runtime.InteropServices;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.DataSource
{
    /// <summary>
    /// Description of MITEBEX_FolderDAL.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_FolderDAL : MITEBEX_FSDAL
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_FolderDAL));

        /// <summary>
        /// Created on the first read of ResourcesDAL and reused after that for the life of this
        /// object.
        /// </summary>
        MITEBEX_IResourceManager _lazyResourcesDAL;

        public MITEBEX_FolderDAL(MITEBEX_IService environmentHook)
            : base(environmentHook)
        {
        }

        public MITEBEX_FolderDAL(MITEBEX_IService environmentHook, string repositoryBaseFolderPath, MITEBEX_FSDALAutoConfigMode repositoryAutoConfigMode)
            : base(environmentHook, repositoryBaseFolderPath, repositoryAutoConfigMode)
        {
        }

        public virtual string ItemFileShortName
        {
            get { return "itemData"; }
        }

        /// <summary>
        /// The same file name is used in every item folder, so only the folder tells items apart.
        /// </summary>
        public string ItemFileName
        {
            get { return this.ItemFileShortName + this.ItemFileExtension; }
        }

        public MITEBEX_IResourceManager ResourcesDAL
        {
            get
            {
                if (this._lazyResourcesDAL == null)
                {
                    this._lazyResourcesDAL = this.GetNewResourcesDAL();
                }

                return this._lazyResourcesDAL;
            }
        }

        /// <summary>
        /// Overridable so a subclass can supply another resource manager. The manager receives this
        /// DAL and its parent service.
        /// </summary>
        protected virtual MITEBEX_IResourceManager GetNewResourcesDAL()
        {
            return new MITEBEX_FolderResourcesDAL(this, this.Parent);
        }

        public override string GetFileFullPathForItemKey(MITEBEX_ICode key)
        {
            if (key == null)
            {
                throw new MITEBEX_ArgumentException(1238, "Cannot get the file full path for the given key '" + key + "'", "key");
            }

            // The null check comes first because the folder lookup reads key.Value.
            return System.IO.Path.Combine(this.GetFolderFullPathForItemKey(key), this.ItemFileName);
        }

        public string GetFolderFullPathForItemKey(MITEBEX_ICode key)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug("GetFolderFullPathForItemKey: Key=" + key);
            }

            return CombineInsideFolder(this.RepositoryBaseFolderPath, key.Value, "key");
        }

        /// <summary>
        /// Checks that the full resolved path lies strictly inside the base, then returns the
        /// combined path as given. The base gets a trailing separator so that "C:\repo" does not
        /// accept "C:\repo2\x". Examples with base "C:\repo": "a1" gives "C:\repo\a1". "..\x"
        /// resolves to "C:\x" and throws. "" or "." resolves to "C:\repo" itself, which is no
        /// longer than the base, and throws. An empty base is checked against the current
        /// directory, and case is ignored.
        /// </summary>
        private static string CombineInsideFolder(string baseFolder, string relativePath, string paramName)
        {
            string combined = System.IO.Path.Combine(baseFolder, relativePath);
            string fullBase = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!fullBase.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                fullBase += System.IO.Path.DirectorySeparatorChar;
            }

            string fullCombined = System.IO.Path.GetFullPath(combined);
            if (!fullCombined.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase) || fullCombined.Length <= fullBase.Length)
            {
                throw new MITEBEX_ArgumentException(1238, "The path '" + relativePath + "' does not lie within the folder '" + baseFolder + "'", paramName);
            }

            return combined;
        }

        protected override bool ExecuteCheckDataExistence(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            return File.Exists(this.GetFileFullPathForItemKey(key));
        }

        public override string GetDateTimeBasedBackupFullFileName(MITEBEX_IBackupCode backupKey)
        {
            if (backupKey == null)
            {
                throw new MITEBEX_ArgumentException(1272, "Cannot get the file full path for the given backup key '" + backupKey + "'", "backupKey");
            }

            // The backup file sits in the item's folder as "itemData." plus the token plus the
            // backup extension. The token is checked as well, so a token containing path
            // separators cannot move the file outside that folder.
            return CombineInsideFolder(this.GetFolderFullPathForItemKey(backupKey.ItemCode), this.ItemFileShortName + "." + backupKey.BackupToken + this.BackupFileExtension, "backupKey");
        }

        protected override XmlNode ExecuteLoadData(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            string fileName = this.GetFileFullPathForItemKey(key);

            // Returns the root element, whereas LoadBackupData returns the whole document node.
            return Xml.MITEBEX_UtilsXml.GetDomFromFile(fileName).DocumentElement;
        }

        protected override void ExecuteDeleteData(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            string folderFullPath = this.GetFolderFullPathForItemKey(key);
            _log.DebugFormat("Deleting folder '{0}'...", folderFullPath);
            // The recursive delete removes the data file, the backup files and anything else in
            // the item folder.
            System.IO.Directory.Delete(folderFullPath, true);
            _log.DebugFormat("Deleted folder '{0}'", folderFullPath);
        }

        protected override MITEBEX_ICode[] ExecuteGetAllKeys()
        {
            List<MITEBEX_ICode> resultsList = new List<MITEBEX_ICode>();
            DirectoryInfo di = new DirectoryInfo(RepositoryBaseFolderPath);
            // A missing repository folder means there are no items, not an error.
            if (!di.Exists) { return resultsList.ToArray(); }

            DirectoryInfo[] dirs = di.GetDirectories();
            DirectoryInfo[] dirsFiltered = MITEBEX_FileSystemDataSourceUtils.GlobalFilter(dirs);

            foreach (DirectoryInfo dir in dirsFiltered)
            {
                string dirName = dir.Name;
                // The folder name becomes the key, the reverse of GetFolderFullPathForItemKey.
                MITEBEX_ICode code = GetNewCode(dirName);

                resultsList.Add(code);
            }

            return resultsList.ToArray();
        }

        protected override MITEBEX_IAuthorizationManager GetAuthorizationManager()
        {
            return null;
        }

        public override MITEBEX_IBackupCode[] GetAllBackupCodes(MITEBEX_IBackupableCode itemKey)
        {
            string folderPath = CombineInsideFolder(this.RepositoryBaseFolderPath, itemKey.Value, "itemKey");
            string fileNameLeftToken = this.ItemFileShortName + ".";
            string fileNameRightToken = this.BackupFileExtension;
            // Matches files in the item folder named "itemData." plus anything plus the backup
            // extension. The result array has one entry per match, in the order Directory.GetFiles
            // returns them.
            string[] fileFullNameArray = System.IO.Directory.GetFiles(folderPath, fileNameLeftToken + "*" + fileNameRightToken);
            Codes.MITEBEX_IBackupCode[] result = new Codes.MITEBEX_IBackupCode[fileFullNameArray.Length];
            int i = 0;
            foreach (string path in fileFullNameArray)
            {
                string token = this.GetBackupToken(fileNameLeftToken, fileNameRightToken, path);

                Codes.MITEBEX_IBackupCode backupCode = itemKey.GetBackupCodeForToken(token);
                result[i] = backupCode;
                ++i;
            }

            return result;
        }

        /// <summary>
        /// Cuts the leading and trailing tokens off the file name. With leftToken "itemData." (9
        /// chars) and a 4-char extension ".bak", "itemData.x1.bak" has length 15, so Substring(9,
        /// 15 - 4 - 9) gives "x1".
        /// </summary>
        protected virtual string GetBackupToken(string leftToken, string rightToken, string path)
        {
            System.IO.FileInfo fi = new FileInfo(path);
            string name = fi.Name;

            return name.Substring(leftToken.Length, name.Length - rightToken.Length - leftToken.Length);
        }

        public override bool CheckBackupDataExistence(MITEBEX_IBackupCode backupKey)
        {
            string fileName = this.GetDateTimeBasedBackupFullFileName(backupKey);
            return File.Exists(fileName);
        }

        public override XmlNode LoadBackupData(MITEBEX_IBackupCode backupKey)
        {
            string fileName = this.GetDateTimeBasedBackupFullFileName(backupKey);

            return Xml.MITEBEX_UtilsXml.GetDomFromFile(fileName);
        }

        public override void DeleteBackupData(MITEBEX_IBackupCode backupKey)
        {
            string fileName = this.GetDateTimeBasedBackupFullFileName(backupKey);
            File.Delete(fileName);
        }

        /// <summary>
        /// Each resource operation below is passed unchanged to ResourcesDAL, which is created on
        /// the first call.
        /// </summary>
        public override MITEBEX_ICode[] GetAllResourcesCodes(MITEBEX_ICode itemCode)
        {
            return this.ResourcesDAL.GetAllResourcesCodes(itemCode);
        }

        public override MITEBEX_ICode FindResourceByCode(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode, bool generateNewResourceCodeIfNotFound)
        {
            return this.ResourcesDAL.FindResourceByCode(itemCode, resourceCode, generateNewResourceCodeIfNotFound);
        }

        public override MITEBEX_ICode[] SaveResource(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode, System.IO.MemoryStream resourceContent)
        {
            return this.ResourcesDAL.SaveResource(itemCode, resourceCode, resourceContent);
        }

        public override void DeleteResource(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode)
        {
            this.ResourcesDAL.DeleteResource(itemCode, resourceCode);
        }
    }
}
