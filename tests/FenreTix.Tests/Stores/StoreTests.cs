/*
 * Exercises the file-system data stores. One routine saves, lists, backs up, restores and deletes
 * items and resources, and it runs against both the file and the folder store types. Further tests
 * cover a store that refuses writes, rebuilding a store registry from its XML, bulk copying
 * between stores and loading a backup through a container. Every store gets its own new temporary
 * folder and is used with the super-administrator identity, which the provider tests also share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.Security;
using FenreTix.Classes.Services;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;
using Xunit;

namespace FenreTix.Tests.Stores
{
    public class StoreTests
    {
        internal static readonly MITEBEX_IIdentityProfile Admin = MITEBEX_IdentityProfile.CreateSuperAdministrator();

        internal static string NewFolder()
        {
            // A fresh GUID in the folder name gives each store its own empty folder.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "i8st" + Guid.NewGuid().ToString("N"))).FullName;
        }

        internal static XmlNode Xml(string xml)
        {
            return MITEBEX_UtilsXml.GetDocumentElementFromXmlString(xml);
        }

        internal static T NewStore<T>(string folder, string code) where T : MITEBEX_FSDAL
        {
            // The store type must have a constructor taking a service, a folder and a config mode,
            // or Activator throws.
            var dal = (T)Activator.CreateInstance(typeof(T), new MITEBEX_RootService(), folder, MITEBEX_FSDALAutoConfigMode.RelativePathMustBeResolvedAgainstBinPath);
            dal.ItemFileExtension = ".xml";
            dal.BackupFileExtension = ".bak";
            dal.CodeType = typeof(MITEBEX_StringCode);
            // The code names the store itself; the registry test later lists stores by these
            // codes.
            dal.CodeString = code;
            return dal;
        }

        private static string[] Keys(MITEBEX_IDAL dal)
        {
            // Sorting makes the comparison independent of the order in which the store lists its
            // keys.
            return dal.GetAllKeys().Select(k => k.Value).OrderBy(k => k).ToArray();
        }

        private static void StoreLoadListBackupRestoreDelete(MITEBEX_FSDAL dal)
        {
            var key = new MITEBEX_StringCode("item1");
            var res = new MITEBEX_StringCode("pic.png");

            // The first save into an empty slot returns no backup codes. Saving again without
            // overwrite throws.
            Assert.Empty(dal.SaveData(Xml("<a v='1'/>"), key, MITEBEX_DataSourceSaveMode.DontAllowOverwrite, Admin));
            Assert.ThrowsAny<Exception>(() => dal.SaveData(Xml("<a v='x'/>"), key, MITEBEX_DataSourceSaveMode.DontAllowOverwrite, Admin));
            // Overwriting with backup returns exactly one backup code, the one for the replaced
            // v=1 version.
            MITEBEX_IBackupCode backup = Assert.Single(dal.SaveData(Xml("<a v='2'/>"), key, MITEBEX_DataSourceSaveMode.AllowOverwriteWithBackup, Admin));
            dal.SaveResource(key, res, new MemoryStream(new byte[] { 1, 2, 3 }));
            dal.SaveData(Xml("<b/>"), new MITEBEX_StringCode("item2"), MITEBEX_DataSourceSaveMode.AllowOverwrite, Admin);

            // Backups and resources are not keys
            Assert.Equal(new[] { "item1", "item2" }, Keys(dal));
            Assert.True(dal.CheckDataExistence(key, Admin));
            Assert.Equal("2", dal.LoadData(key, Admin).Attributes["v"].Value);

            // Restore the backup
            Assert.Equal(backup.Value, Assert.Single(dal.GetAllBackupCodes(key)).Value);
            Assert.True(dal.CheckBackupDataExistence(backup));
            XmlNode old = dal.LoadBackupData(backup);
            // The backup may come back as a whole document. Its root element is passed instead, so
            // the save gets an element like the other saves.
            dal.SaveData(old is XmlDocument ? ((XmlDocument)old).DocumentElement : old, key, MITEBEX_DataSourceSaveMode.AllowOverwrite, Admin);
            Assert.Equal("1", dal.LoadData(key, Admin).Attributes["v"].Value);
            dal.DeleteBackupData(backup);
            Assert.Empty(dal.GetAllBackupCodes(key));

            // Resources are file-backed, and the bytes on disk are the three that were saved.
            var found = (MITEBEX_FSResource)dal.FindResourceByCode(key, res, false);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(found.FilePath.FullName));
            dal.DeleteResource(key, res);
            Assert.Null(dal.FindResourceByCode(key, res, false));
            // With the last argument true, a non-null result still comes back for the deleted
            // resource.
            Assert.NotNull(dal.FindResourceByCode(key, res, true));

            dal.DeleteData(key, Admin);
            Assert.False(dal.CheckDataExistence(key, Admin));
            // Deleting item1 leaves item2, saved earlier, as the only key.
            Assert.Equal(new[] { "item2" }, Keys(dal));
        }

        [Fact]
        public void FileStore_StoresLoadsListsBacksUpRestoresAndDeletes()
        {
            StoreLoadListBackupRestoreDelete(NewStore<MITEBEX_FileDAL>(NewFolder(), "files"));
        }

        [Fact]
        public void FolderStore_StoresLoadsListsBacksUpRestoresAndDeletes_AndListsOnlyResources()
        {
            string folder = NewFolder();
            var dal = NewStore<MITEBEX_FolderDAL>(folder, "folders");
            StoreLoadListBackupRestoreDelete(dal);

            var key = new MITEBEX_StringCode("item2");
            // item2 survives the shared routine. Saving it again with backup puts a backup beside
            // it, yet only the real resource is listed.
            dal.SaveData(Xml("<b n='2'/>"), key, MITEBEX_DataSourceSaveMode.AllowOverwriteWithBackup, Admin);
            dal.SaveResource(key, new MITEBEX_StringCode("doc.txt"), new MemoryStream(new byte[] { 9 }));
            Assert.Equal("doc.txt", Assert.Single(dal.GetAllResourcesCodes(key)).Value);
            // The first resource of an item not saved yet makes the item's folder
            var unsaved = new MITEBEX_StringCode("item3");
            dal.SaveResource(unsaved, new MITEBEX_StringCode("first.txt"), new MemoryStream(new byte[] { 7 }));
            Assert.Equal("first.txt", Assert.Single(dal.GetAllResourcesCodes(unsaved)).Value);
            // A key that climbs out of the store folder is rejected with an argument exception.
            Assert.Throws<MITEBEX_ArgumentException>(() => dal.LoadData(new MITEBEX_StringCode("../outside"), Admin));
        }

        private class ReadOnlyFileDAL : MITEBEX_FileDAL
        {
            public ReadOnlyFileDAL(MITEBEX_IService hook, string folder) : base(hook, folder, MITEBEX_FSDALAutoConfigMode.RelativePathMustBeResolvedAgainstBinPath) { }

            /// <summary>
            /// Forbids every save, whatever the key or identity.
            /// </summary>
            public override bool CheckIfDataSaveIsAllowed(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity) { return false; }
        }

        [Fact]
        public void ReadOnlyStore_RefusesWrites()
        {
            string folder = NewFolder();
            var dal = new ReadOnlyFileDAL(new MITEBEX_RootService(), folder) { ItemFileExtension = ".xml", BackupFileExtension = ".bak", CodeString = "ro" };
            // The refusal comes as an invalid-operation exception, and no file is written to the
            // folder.
            Assert.Throws<MITEBEX_InvalidOperationException>(() => dal.SaveData(Xml("<a/>"), new MITEBEX_StringCode("k"), MITEBEX_DataSourceSaveMode.AllowOverwrite, Admin));
            Assert.Empty(Directory.GetFiles(folder));
            // A store without a code is not valid and refuses saves too
            var noCode = new MITEBEX_FileDAL(new MITEBEX_RootService(), folder, MITEBEX_FSDALAutoConfigMode.RelativePathMustBeResolvedAgainstBinPath) { ItemFileExtension = ".xml" };
            Assert.False(noCode.CheckIfDataSaveIsAllowed(new MITEBEX_StringCode("k"), Admin));
        }

        [Fact]
        public void DalRegistry_IsRebuiltFromItsXml()
        {
            var root = new MITEBEX_RootService();
            var provider = new MITEBEX_DALProvider(root);
            provider.AddItem(NewStore<MITEBEX_FileDAL>(NewFolder(), "files"));
            provider.AddItem(NewStore<MITEBEX_FolderDAL>(NewFolder(), "folders"));

            var rebuilt = new MITEBEX_DALProvider(root);
            // The registry's XML carries each store's type, code and folder, which is enough for a
            // fresh registry on the same root to recreate them.
            rebuilt.FromXmlNode(provider.ToXmlNode());
            Assert.Equal(new[] { "files", "folders" }, rebuilt.GetKeys());
            var folders = Assert.IsType<MITEBEX_FolderDAL>(rebuilt.GetItem(new MITEBEX_StringCode("folders"), Admin));
            Assert.Equal(((MITEBEX_FolderDAL)provider.GetItem(new MITEBEX_StringCode("folders"), Admin)).RepositoryBaseFolderPath, folders.RepositoryBaseFolderPath);
            // An unknown code returns null here, unlike the factory in the provider tests, which
            // throws.
            Assert.Null(rebuilt.GetItem(new MITEBEX_StringCode("none"), Admin));
        }

        [Fact]
        public void BulkCopy_CopiesEveryRecordWithAResultPerKey()
        {
            var src = NewStore<MITEBEX_FileDAL>(NewFolder(), "src");
            var dst = NewStore<MITEBEX_FolderDAL>(NewFolder(), "dst");
            src.SaveData(Xml("<a/>"), new MITEBEX_StringCode("a"), MITEBEX_DataSourceSaveMode.AllowOverwrite, Admin);
            src.SaveData(Xml("<b/>"), new MITEBEX_StringCode("b"), MITEBEX_DataSourceSaveMode.AllowOverwrite, Admin);
            dst.SaveData(Xml("<old/>"), new MITEBEX_StringCode("b"), MITEBEX_DataSourceSaveMode.AllowOverwrite, Admin);

            // Item b already exists in the destination and overwrite is not allowed. With these
            // flags the copier reports one result per key instead of stopping.
            var results = new MITEBEX_DALBulkDataCopier().BulkCopy(src, dst, MITEBEX_DataSourceSaveMode.DontAllowOverwrite, Admin, true, false);
            Assert.Equal(2, results.Count);
            Assert.True(results.Single(r => r.Code.Value == "a").IsCorrectlyCopied);
            Assert.False(results.Single(r => r.Code.Value == "b").IsCorrectlyCopied);
            Assert.Equal("a", dst.LoadData(new MITEBEX_StringCode("a"), Admin).Name);

            // With the two flags reversed, the same conflict throws.
            Assert.ThrowsAny<Exception>(() => new MITEBEX_DALBulkDataCopier().BulkCopy(src, dst, MITEBEX_DataSourceSaveMode.DontAllowOverwrite, Admin, false, true));
        }

        [Fact]
        public void BackupContainer_LoadsTheBackupFromItsSource()
        {
            var dal = NewStore<MITEBEX_FileDAL>(NewFolder(), "files");
            var key = new MITEBEX_StringCode("k");
            dal.SaveData(Xml("<a v='1'/>"), key, MITEBEX_DataSourceSaveMode.AllowOverwrite, Admin);
            // The first save made no backup, so index 0 is the backup of the v=1 version.
            MITEBEX_IBackupCode code = dal.SaveData(Xml("<a v='2'/>"), key, MITEBEX_DataSourceSaveMode.AllowOverwriteWithBackup, Admin)[0];

            // The container loads the backup from the source store named in the descriptor.
            var container = new MITEBEX_BackupContainer(new MITEBEX_BackupDescriptor(code, DateTime.Now, 10, dal));
            Assert.Contains("v=\"1\"", ((XmlNode)container.GetObject()).OuterXml);
            Assert.Same(dal, container.Descriptor.Source);
            // A descriptor without a source store makes the container constructor throw.
            Assert.ThrowsAny<Exception>(() => new MITEBEX_BackupContainer(new MITEBEX_BackupDescriptor(code, DateTime.Now, 10, null)));
        }
    }
}
