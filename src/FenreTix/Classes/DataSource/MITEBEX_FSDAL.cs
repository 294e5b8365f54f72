/*
 * Stores items as XML files in a repository folder on disk, working out that folder from a
 * configured path and a resolution mode. It saves that configuration, together with the item and
 * backup file extensions, to XML and reads it back. Both the path-taking constructor and
 * FromXmlNode pass through SetRepositoryRelativeBaseFolderPath, which keeps the configured path
 * and computes the absolute RepositoryBaseFolderPath. Saves go through ExecuteSaveData to one of
 * three overridable writers. Each writer asks the subclass for the item file path via
 * GetFileFullPathForItemKey, and the backup writer also asks for a backup path via
 * GetDateTimeBasedBackupFullFileName. In the application-descriptor mode, Parent must already be
 * set when the path is resolved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;

using FenreTix.Classes.Reflection;
using FenreTix.Classes.Xml;
using FenreTix.Classes.Services;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Security;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Web;

namespace FenreTix.Classes.DataSource
{
    [ComVisible(true)]
    public abstract class MITEBEX_FSDAL : MITEBEX_DAL
    {
        #region DATA MEMBERS

        /// <summary>
        /// Tag names under which SerializeIntoXmlNode writes the four settings and FromXmlNode
        /// reads them back; both sides depend on the same names.
        /// </summary>
        private const string _repositoryBaseFolderPathTagName = "repositoryBaseFolderPath";
        private const string _repositoryAutoConfigModeTagName = "repositoryAutoConfigMode";
        private const string _itemFileExtensionTagName = "itemFileExtension";
        private const string _itemBackupFileExtensionTagName = "itemBackupFileExtension";
        /// <summary>
        /// Separator that MITEBEX_FileDAL puts between an item key and a backup token or a resource
        /// name.
        /// </summary>
        public const string EXTENSION_BREAKER = ".";
        /// <summary>
        /// Absolute folder computed by SetRepositoryRelativeBaseFolderPath; it stays null until a
        /// path has been set, for example after the one-argument constructor and before
        /// FromXmlNode.
        /// </summary>
        private string _repositoryBaseFolderPath;
        /// <summary>
        /// Path exactly as configured: empty, prefixed with "~\", or used as given. This form, not
        /// the resolved one, is serialized, so the path is resolved again on every load.
        /// </summary>
        private string _repositoryRelativeBaseFolderPath = "";
        protected MITEBEX_FSDALAutoConfigMode _repositoryAutoConfigMode;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Leaves the repository and both extensions unset, so FromXmlNode must run before any file
        /// operation.
        /// </summary>
        public MITEBEX_FSDAL(MITEBEX_IService environmentHook)
            : base(environmentHook)
        {
        }

        /// <summary>
        /// Resolves the repository during construction, but leaves ItemFileExtension and
        /// BackupFileExtension null until they are assigned.
        /// </summary>
        public MITEBEX_FSDAL(MITEBEX_IService environmentHook, string repositoryBaseFolderPath, MITEBEX_FSDALAutoConfigMode repositoryAutoConfigMode)
            : base(environmentHook)
        {
            SetRepositoryRelativeBaseFolderPath(repositoryBaseFolderPath, repositoryAutoConfigMode);
        }

        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);
            
            // The base class has already written into parentNode before this check, so a throw
            // here can leave parentNode partly filled.
            if (!IsValid)
            {
                throw new MITEBEX_InvalidOperationException(MITEBEX_DebugTokens.Token1246, "Cannot serialize an invalid " + GetType() + "(" + this + ")");
            }
            
            // The configured form is written under the base-folder tag, so a round trip through
            // FromXmlNode restores the unresolved path.
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, _repositoryRelativeBaseFolderPath, _repositoryBaseFolderPathTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _repositoryAutoConfigMode, _repositoryAutoConfigModeTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, ItemFileExtension, _itemFileExtensionTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, BackupFileExtension, _itemBackupFileExtensionTagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }

        public override void FromXmlNode(XmlNode nodo)
        {
            base.FromXmlNode(nodo);
            
            string repositoryRelativeBaseFolderPath = "";
            repositoryRelativeBaseFolderPath = SerializationProcessor.FromParentXmlNode(nodo, repositoryRelativeBaseFolderPath, _repositoryBaseFolderPathTagName, string.Empty);
            // Mode used when the tag is absent: resolve against the folder of the entry assembly.
            MITEBEX_FSDALAutoConfigMode repositoryAutoConfigMode = MITEBEX_FSDALAutoConfigMode.RelativePathMustBeResolvedAgainstBinPath;
            repositoryAutoConfigMode = SerializationProcessor.FromParentXmlNode(nodo, repositoryAutoConfigMode, _repositoryAutoConfigModeTagName, MITEBEX_FSDALAutoConfigMode.RelativePathMustBeResolvedAgainstBinPath);
            ItemFileExtension = SerializationProcessor.FromParentXmlNode_String(nodo, _itemFileExtensionTagName, string.Empty);
            // Both extensions are required; an empty or missing tag throws before the repository
            // path is set.
            if (!MITEBEX_Utils.HasReadableContent(ItemFileExtension))
            {
                throw new MITEBEX_InvalidOperationException(2013, "Cannot use an empty item file extension");
            }
            BackupFileExtension = SerializationProcessor.FromParentXmlNode_String(nodo, _itemBackupFileExtensionTagName, string.Empty);
            if (!MITEBEX_Utils.HasReadableContent(BackupFileExtension))
            {
                throw new MITEBEX_InvalidOperationException(2014, "Cannot use an empty item backup file extension");
            }

            // Path resolution runs last, after the extensions have been checked; in descriptor
            // mode Parent must be set by this point.
            SetRepositoryRelativeBaseFolderPath(repositoryRelativeBaseFolderPath, repositoryAutoConfigMode);
        }

        #endregion

        #region PROPERTIES

        public string RepositoryBaseFolderPath
        {
            get
            {
                return _repositoryBaseFolderPath;
            }
        }

        public string RepositoryRelativeBaseFolderPath
        {
            get
            {
                return _repositoryRelativeBaseFolderPath;
            }
        }

        /// <summary>
        /// True for an empty path or one starting with "~\". Any other value, such as "data"
        /// without the prefix, is copied unchanged as the base folder.
        /// </summary>
        public bool RepositoryRelativeBaseFolderPathIsRelative
        {
            get
            {
                return RepositoryRelativeBaseFolderPathIsImplicitRelative || RepositoryRelativeBaseFolderPathIsExplicitRelative;
            }
        }

        private bool RepositoryRelativeBaseFolderPathIsExplicitRelative
        {
            get
            {
                // Matches only a backslash after the tilde, so "~/data" is not treated as
                // relative.
                return _repositoryRelativeBaseFolderPath.StartsWith(@"~\");
            }
        }

        private bool RepositoryRelativeBaseFolderPathIsImplicitRelative
        {
            get
            {
                // An empty path makes the repository the resolution base folder itself, because
                // Path.Combine returns the first argument when the second is empty.
                return !MITEBEX_Utils.HasReadableContent(_repositoryRelativeBaseFolderPath);
            }
        }

        public string ItemFileExtension
        {
            get;
            set;
        }

        public string BackupFileExtension
        {
            get;
            set;
        }

        #endregion

        #region METHODS

        public override string ToString()
        {
            return base.ToString() + "(Repository=" + RepositoryBaseFolderPath + ")";
        }

        /// <summary>
        /// Stores the configured path and mode, then sets the absolute folder. Relative paths are
        /// combined with a base folder chosen by the mode, and other paths are copied. Example:
        /// with base folder F, "~\Data" gives F\Data and "" gives F.
        /// </summary>
        private void SetRepositoryRelativeBaseFolderPath(string repositoryBaseFolderPath, MITEBEX_FSDALAutoConfigMode repositoryAutoConfigMode)
        {
            if (repositoryBaseFolderPath == null)
            {
                throw new MITEBEX_ArgumentNullException(1243, _repositoryBaseFolderPathTagName, "Cannot initialize a '" + this.GetType() + "' with a null path");
            }
            _repositoryRelativeBaseFolderPath = repositoryBaseFolderPath;
            // Both fields are assigned before the switch. If the mode is unsupported or the
            // descriptor is missing, the new path and mode stay stored while
            // _repositoryBaseFolderPath keeps its earlier value.
            _repositoryAutoConfigMode = repositoryAutoConfigMode;
            switch (_repositoryAutoConfigMode)
            {
                case MITEBEX_FSDALAutoConfigMode.RelativePathMustBeResolvedAgainstBinPath:
                    {
                        if (RepositoryRelativeBaseFolderPathIsRelative)
                        {
                            // The base folder is the directory holding the entry assembly's file.
                            string assemblyLocation = MITEBEX_AssemblyHelper.GetEntryAssemblyLocation(true);
                            FileInfo assemblyFileInfo = new FileInfo(assemblyLocation);
                            if (RepositoryRelativeBaseFolderPathIsExplicitRelative)
                            {
                                // Drops the two-character "~\" prefix, so "~\Data" becomes "Data"
                                // before it is combined.
                                _repositoryBaseFolderPath = Path.Combine(assemblyFileInfo.Directory.FullName, _repositoryRelativeBaseFolderPath.Substring(2, _repositoryRelativeBaseFolderPath.Length - 2));
                            }
                            else
                            {
                                _repositoryBaseFolderPath = Path.Combine(assemblyFileInfo.Directory.FullName, _repositoryRelativeBaseFolderPath);
                            }
                        }
                        else
                        {
                            _repositoryBaseFolderPath = _repositoryRelativeBaseFolderPath;
                        }
                    }
                    break;
                case MITEBEX_FSDALAutoConfigMode.RelativePathMustBeResolvedAgainstApplicationLocationDescriptor:
                    {
                        if (RepositoryRelativeBaseFolderPathIsRelative)
                        {
                            // Parent must implement MITEBEX_IServiceProvider; this mode therefore
                            // needs the parent set before the path is resolved, unlike the
                            // bin-path mode.
                            MITEBEX_ApplicationLocationDescriptor descriptor = ((MITEBEX_IServiceProvider)Parent).FindService<MITEBEX_ApplicationLocationDescriptor>();
                            // A missing descriptor throws; this mode never falls back to the bin
                            // folder.
                            if (descriptor == null)
                            {
                                throw new MITEBEX_InvalidOperationException(1280, "Cannot resolve the location of the repository, since a " + typeof(MITEBEX_ApplicationLocationDescriptor) + " was not found");
                            }
                            // DirectoryInfo.FullName turns the descriptor's folder into a full
                            // path before combining.
                            DirectoryInfo applicationFolderFileInfo = new DirectoryInfo(descriptor.ApplicationFolderPath);
                            if (RepositoryRelativeBaseFolderPathIsExplicitRelative)
                            {
                                _repositoryBaseFolderPath = Path.Combine(applicationFolderFileInfo.FullName, _repositoryRelativeBaseFolderPath.Substring(2, _repositoryRelativeBaseFolderPath.Length - 2));
                            }
                            else
                            {
                                _repositoryBaseFolderPath = Path.Combine(applicationFolderFileInfo.FullName, _repositoryRelativeBaseFolderPath);
                            }
                        }
                        else
                        {
                            _repositoryBaseFolderPath = _repositoryRelativeBaseFolderPath;
                        }
                    }
                    break;
                default:
                    {
                        // Any mode value other than the two handled ones throws.
                        throw new MITEBEX_InvalidOperationException(125, "Unsupported mode " + _repositoryAutoConfigMode);
                    }
            }
        }

        /// <summary>
        /// Returns at most one backup code, and only in backup mode when an existing file was
        /// copied. The other modes return an empty array, and a save mode not listed writes nothing
        /// and also returns an empty array.
        /// </summary>
        protected override MITEBEX_IBackupCode[] ExecuteSaveData(System.Xml.XmlNode data, MITEBEX_ICode key, MITEBEX_DataSourceSaveMode saveMode, MITEBEX_IIdentityProfile identity)
        {
            List<MITEBEX_IBackupCode> result = new List<MITEBEX_IBackupCode>();
            switch (saveMode)
            {
                case MITEBEX_DataSourceSaveMode.DontAllowOverwrite:
                    {
                        ExecuteSaveData_DontAllowOverwrite(data, key, identity);
                        break;
                    }
                case MITEBEX_DataSourceSaveMode.AllowOverwrite:
                    {
                        ExecuteSaveData_AllowOverwrite(data, key, identity);
                        break;
                    }
                case MITEBEX_DataSourceSaveMode.AllowOverwriteWithBackup:
                    {
                        // Backup mode needs a key that can derive backup codes; any other key
                        // throws before a file is touched.
                        if (false == key is MITEBEX_IBackupableCode)
                        {
                            throw new MITEBEX_ArgumentException(1277, "Cannot save in backup mode, because a " + typeof(MITEBEX_IBackupableCode) + " code is requested, but a " + key.GetType() + " was given: " + key, "key");
                        }
                        MITEBEX_IBackupCode backupCodeCreated = ExecuteSaveData_AllowOverwriteWithBackup(data, (MITEBEX_IBackupableCode)key, identity);
                        if (backupCodeCreated != null)
                        {
                            result.Add(backupCodeCreated);
                        }
                    }
                    break;
            }
            return result.ToArray();
        }

        /// <summary>
        /// Copies the current item file aside before overwriting it. Returns null when there was no
        /// file to back up, and the item file is written in both cases.
        /// </summary>
        protected virtual MITEBEX_IBackupCode ExecuteSaveData_AllowOverwriteWithBackup(XmlNode data, MITEBEX_IBackupableCode key, MITEBEX_IIdentityProfile identity)
        {
            string filePath = GetFileFullPathForItemKey(key);
            MITEBEX_Utils.EnsureFolderForFile(filePath);
            MITEBEX_IBackupCode backupCodeCreated = null;
            //si hay algo para hacer backup
            if (File.Exists(filePath))
            {
                // The token is the current tick count left-padded to 19 digits, so tokens compare
                // in time order as strings; 18-digit ticks 638000000000000000 become
                // "0638000000000000000".
                backupCodeCreated = key.GetBackupCodeForToken(DateTime.Now.Ticks.ToString().PadLeft(19, '0'));
                string fileNameForBackup = GetDateTimeBasedBackupFullFileName(backupCodeCreated);
                MITEBEX_Utils.EnsureFolderForFile(fileNameForBackup);
                //hacemos el backup
                File.Copy(filePath, fileNameForBackup, false);
            }
            //que se sobreescriba lo que hubiera
            File.WriteAllText(filePath, data.OuterXml);
            return backupCodeCreated;
        }

        protected virtual void ExecuteSaveData_AllowOverwrite(XmlNode data, MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            string filePath = GetFileFullPathForItemKey(key);
            MITEBEX_Utils.EnsureFolderForFile(filePath);
            File.WriteAllText(filePath, data.OuterXml);
        }

        /// <summary>
        /// Refuses to write when the item file already exists; the folder is created only after
        /// that check passes.
        /// </summary>
        protected virtual void ExecuteSaveData_DontAllowOverwrite(XmlNode data, MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            string filePath = GetFileFullPathForItemKey(key);
            if (File.Exists(filePath))
            {
                throw new MITEBEX_Exception(1235, "Cannot save into the data file '" + filePath + "' for the given key '" + key + "', because the given file already exists and the save method is 'ExecuteSaveData_DontAllowOverwrite'");
            }

            MITEBEX_Utils.EnsureFolderForFile(filePath);
            File.WriteAllText(filePath, data.OuterXml);
        }

        #endregion

        public abstract string GetFileFullPathForItemKey(MITEBEX_ICode key);
        public abstract string GetDateTimeBasedBackupFullFileName(MITEBEX_IBackupCode backupKey);
    }
}
