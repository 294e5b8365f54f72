/*
 * Concrete file store that keeps each item as one XML file named key plus ItemFileExtension,
 * directly in the repository folder. Resource files sit beside it as that file name plus "." and
 * the resource value. GetAllBackupCodes expects backup files named key, ".", token and
 * BackupFileExtension, and cuts the token back out of each name. Keys are recovered by listing the
 * files that end with the item extension. GetAuthorizationManager and GetAllResourcesCodes return
 * null.
 */
using System;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;

using FenreTix.Classes.Codes;
using FenreTix.Classes.Services;
using FenreTix.Classes.Security;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

using FenreTix.Classes;

namespace FenreTix.Classes.DataSource
{
    [ComVisible(true)]
    public class MITEBEX_FileDAL : MITEBEX_FSDAL
    {
        #region CONSTRUCTORS

        public MITEBEX_FileDAL(MITEBEX_IService environmentHook)
            : base(environmentHook)
        {
        }

        public MITEBEX_FileDAL(MITEBEX_IService environmentHook, string repositoryBaseFolderPath, MITEBEX_FSDALAutoConfigMode repositoryAutoConfigMode)
            : base(environmentHook, repositoryBaseFolderPath, repositoryAutoConfigMode)
        {
        }

        #endregion

        #region METHODS

        /// <summary>
        /// The key's string form followed by the extension is the file name; key "A1" with ".xml"
        /// gives repository\A1.xml. A null key throws.
        /// </summary>
        public override string GetFileFullPathForItemKey(MITEBEX_ICode key)
        {
            if (key == null)
            {
                throw new MITEBEX_ArgumentException(1238, "Cannot get the file full path for the given key '" + key + "'", "key");
            }
            return Path.Combine(base.RepositoryBaseFolderPath, key + ItemFileExtension);
        }

        protected override bool ExecuteCheckDataExistence(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            return File.Exists(GetFileFullPathForItemKey(key));
        }

        public override string GetDateTimeBasedBackupFullFileName(MITEBEX_IBackupCode backupKey)
        {
            if (backupKey == null)
            {
                throw new MITEBEX_ArgumentException(1271, "Cannot get the file full path for the given backup key '" + backupKey + "'", "backupKey");
            }
            // The backup file name is the backup code's string form followed by
            // BackupFileExtension.
            return Path.Combine(base.RepositoryBaseFolderPath, backupKey + BackupFileExtension);
        }

        protected override XmlNode ExecuteLoadData(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            string filePath = this.GetFileFullPathForItemKey(key);
            // Returns the root element, whereas LoadBackupData returns the whole document node.
            return MITEBEX_UtilsXml.GetDomFromFile(filePath).DocumentElement;
        }

        protected override void ExecuteDeleteData(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            string filePath = this.GetFileFullPathForItemKey(key);
            File.Delete(filePath);
        }

        protected override MITEBEX_ICode[] ExecuteGetAllKeys()
        {
            // Lists only the top folder; files in subfolders never become keys.
            string[] filesPath = Directory.GetFiles(RepositoryBaseFolderPath);
            System.Collections.Generic.List<MITEBEX_ICode> result = new System.Collections.Generic.List<MITEBEX_ICode>();
            foreach (string filePath in filesPath)
            {
                FileInfo fi = new FileInfo(filePath);
                // Only item files are keys: backups and resources end with another extension.
                if (!fi.Name.EndsWith(ItemFileExtension, StringComparison.Ordinal))
                {
                    continue;
                }
                // Cuts off the extension, so "A1.xml" yields key "A1".
                string itemName = fi.Name.Substring(0, fi.Name.Length - ItemFileExtension.Length);
                result.Add(GetNewCode(itemName));
            }
            return result.ToArray();
        }

        protected override MITEBEX_IAuthorizationManager GetAuthorizationManager()
        {
            return null;
        }

        public override MITEBEX_IBackupCode[] GetAllBackupCodes(MITEBEX_IBackupableCode itemKey)
        {
            // Example: key "A1" with ".bak" gives pattern "A1.*.bak". For file
            // "A1.0638000000000000000.bak" the token starts at index 3 and is 26 - 4 - 3 = 19
            // characters long.
            string itemTokenPart = itemKey + EXTENSION_BREAKER;
            string backupExtension = BackupFileExtension;
            string searchPattern = itemTokenPart + '*' + backupExtension;
            string[] filesPath = Directory.GetFiles(RepositoryBaseFolderPath, searchPattern);
            MITEBEX_IBackupCode[] result = new MITEBEX_IBackupCode[filesPath.Length];
            int i = 0;
            foreach (string filePath in filesPath)
            {
                FileInfo fi = new FileInfo(filePath);
                string backupFileName = fi.Name;
                string backupCodeToken = backupFileName.Substring(itemTokenPart.Length, backupFileName.Length - backupExtension.Length - itemTokenPart.Length);
                MITEBEX_IBackupCode backupCode = itemKey.GetBackupCodeForToken(backupCodeToken);
                result[i] = backupCode;
                i++;
            }
            return result;
        }

        public override bool CheckBackupDataExistence(MITEBEX_IBackupCode backupKey)
        {
            return File.Exists(GetDateTimeBasedBackupFullFileName(backupKey));
        }

        public override XmlNode LoadBackupData(MITEBEX_IBackupCode backupKey)
        {
            string filePath = this.GetDateTimeBasedBackupFullFileName(backupKey);
            return MITEBEX_UtilsXml.GetDomFromFile(filePath);
        }

        public override void DeleteBackupData(MITEBEX_IBackupCode backupKey)
        {
            string filePath = this.GetDateTimeBasedBackupFullFileName(backupKey);
            // A backup that does not exist is ignored instead of throwing.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        public override MITEBEX_ICode[] GetAllResourcesCodes(MITEBEX_ICode itemCode)
        {
            return null;
        }

        public override MITEBEX_ICode FindResourceByCode(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode, bool generateNewResourceCodeIfNotFound)
        {
            string path = GetResourceFileFullPathForItemKey(itemCode, resourceCode);
            // With generateNewResourceCodeIfNotFound set, a code is returned even for a file that
            // does not exist, so a non-null result does not prove the file exists.
            if (File.Exists(path) || generateNewResourceCodeIfNotFound)
            {
                //si existe devolvemos un código de recursos a partir de el, que especializa al código genérico de recurso
                return new MITEBEX_FSResource(new FileInfo(path), resourceCode.Value);
            }
            return null;
        }

        /// <summary>
        /// A null resourceCode returns null without writing. Otherwise null content deletes the
        /// file, content overwrites it, and either way a one-element array holding the resource
        /// code is returned.
        /// </summary>
        public override MITEBEX_ICode[] SaveResource(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode, MemoryStream resourceContent)
        {
            if (resourceCode == null)
            {
                return null;
            }

            string path = GetResourceFileFullPathForItemKey(itemCode, resourceCode);
            MITEBEX_FSResource result = new MITEBEX_FSResource(new FileInfo(path), resourceCode.Value);
            byte[] content;
            if (resourceContent == null)
            {
                //si resourceContent es nulo lo deberíamos entender como la solicitud de borrar
                File.Delete(path);
            }
            else
            {
                content = resourceContent.ToArray();
                // WriteAllBytes replaces any existing resource file completely.
                File.WriteAllBytes(path, content);
            }

            MITEBEX_ICode[] codes = new MITEBEX_ICode[1];
            codes[0] = result;
            return codes;
        }

        public override void DeleteResource(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode)
        {
            if (resourceCode == null)
            {
                return;
            }

            string path = GetResourceFileFullPathForItemKey(itemCode, resourceCode);
            // A missing resource file is ignored instead of throwing.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public string GetResourceFileFullPathForItemKey(MITEBEX_ICode itemCode, MITEBEX_ICode resourceCode)
        {
            // Builds on the item file name: item "A1" with ".xml" and resource "img" gives
            // A1.xml.img, which does not end in ".xml", so ExecuteGetAllKeys skips it.
            return GetFileFullPathForItemKey(itemCode) + EXTENSION_BREAKER + resourceCode.Value; ;
        }

        #endregion
    }
}
