/*
 * Exercises three things built on a small note type and its factory over a file store:
 * factory-made objects, the caching provider that wraps such a factory, and metadata loaded
 * through a service found by its code. Notes are written by their own save methods or from XML
 * documents built by NoteXml. They are then read back through the factory, the provider's cache or
 * the metadata helpers. Every call uses the super-administrator identity shared with the store
 * tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.DesignPatterns.Factory;
using FenreTix.Classes.DesignPatterns.Provider;
using FenreTix.Classes.Security;
using FenreTix.Classes.Services;
using FenreTix.Classes.Utils;
using FenreTix.Tests.Stores;
using Xunit;

namespace FenreTix.Tests.Providers
{
    /// <summary>
    /// Smallest factory-made object: its codes are plain string codes and its XML root element is
    /// named note.
    /// </summary>
    public class Note : MITEBEX_FactoryGeneratedObject
    {
        /// <summary>
        /// Parameterless constructor, used by NoteXml and the metadata test to build notes that
        /// belong to no factory.
        /// </summary>
        public Note() { }

        /// <summary>
        /// Binds the note to the factory that made it, which is how GetNewItemInstanceFromType
        /// builds it.
        /// </summary>
        public Note(MITEBEX_IAbstractFactory factory) : base(factory) { }

        protected override MITEBEX_ICode GetNewCodeInstance() { return new MITEBEX_StringCode(); }

        public override string XmlNodeTagName { get { return "note"; } }
    }

    public class NoteFactory : MITEBEX_AbstractFactory
    {
        public NoteFactory(MITEBEX_IDAL ds) : base(ds) { }

        /// <summary>
        /// Only Note is listed, so asking whether the factory makes the base object type answers
        /// false.
        /// </summary>
        public override void InitializeSupportedBasicTypesArray() { SupportedBasicTypes = new[] { typeof(Note) }; }

        /// <summary>
        /// Ignores both the requested type and the identity: every call returns a new Note bound to
        /// this factory.
        /// </summary>
        public override MITEBEX_IFactoryGeneratedObject GetNewItemInstanceFromType(Type itemType, MITEBEX_IIdentityProfile identity) { return new Note(this); }

        /// <summary>
        /// Any key maps to Note, which is why the factory claims it can build an instance for a key
        /// that was never saved.
        /// </summary>
        public override Type GetRequestedObjectTypeFromKey(MITEBEX_ICode key) { return typeof(Note); }
    }

    public class ProviderTests
    {
        private static readonly MITEBEX_IIdentityProfile Admin = StoreTests.Admin;

        /// <summary>
        /// Serializes a standalone note with the given code and one extended property named p. This
        /// gives the XML input the provider and metadata tests read.
        /// </summary>
        private static XmlDocument NoteXml(string code, string property)
        {
            var note = new Note();
            note.CodeString = code;
            note.ExtendedProperties["p"] = property;
            return note.ToXmlDom();
        }

        [Fact]
        public void FactoryMadeObject_SavesAndLoadsItselfThroughItsStore()
        {
            var dal = StoreTests.NewStore<MITEBEX_FileDAL>(StoreTests.NewFolder(), "notes");
            var factory = new NoteFactory(dal);
            Assert.True(factory.CanGenerateInstancesOfKey(new MITEBEX_StringCode("n1")));
            Assert.False(factory.CanGenerateInstancesOfType(typeof(MITEBEX_FactoryGeneratedObject)));

            var note = (Note)factory.GetNewItemInstanceFromType(typeof(Note), Admin);
            note.CodeString = "n1";
            note.ExtendedProperties["color"] = "red";
            // Saving goes through the object's own method into the file store. The factory then
            // finds the note again by its code alone.
            note.SaveToDataSource(dal, MITEBEX_DataSourceSaveMode.AllowOverwrite, Admin);

            var loaded = (Note)factory.GetItem(new MITEBEX_StringCode("n1"), Admin);
            Assert.Equal("n1", loaded.CodeString);
            Assert.Equal("red", loaded.ExtendedProperties["color"]);
            // An unknown code makes the factory throw rather than return null.
            Assert.Throws<MITEBEX_Exception>(() => factory.GetItem(new MITEBEX_StringCode("missing"), Admin));

            loaded.DeleteOnDataSource(dal, Admin);
            Assert.False(dal.CheckDataExistence(new MITEBEX_StringCode("n1"), Admin));
        }

        [Fact]
        public void Provider_GetsFindsPrecachesSavesAndCleansItsCache()
        {
            var dal = StoreTests.NewStore<MITEBEX_FileDAL>(StoreTests.NewFolder(), "notes");
            var provider = new MITEBEX_Provider(new NoteFactory(dal));

            // The second argument is null throughout. Each call both writes the item to the store
            // and returns its object.
            var created = provider.CreateOrUpdateByXmlDocument(NoteXml("n1", "one"), null, Admin, MITEBEX_DataSourceSaveMode.AllowOverwrite);
            Assert.Equal("n1", created.CodeString);
            provider.CreateOrUpdateByXmlDocument(NoteXml("n2", "two"), null, Admin, MITEBEX_DataSourceSaveMode.AllowOverwrite);
            Assert.True(dal.CheckDataExistence(new MITEBEX_StringCode("n2"), Admin));

            var n1 = new MITEBEX_StringCode("n1");
            Assert.True(provider.Exists(n1, Admin));
            Assert.False(provider.Exists(new MITEBEX_StringCode("none"), Admin));
            MITEBEX_IItemHandler handler = provider.GetItem(n1, Admin);
            Assert.Equal("one", handler.DynamicReference.ExtendedProperties["p"]);
            // A fresh code instance with the same value yields the very same handler. The cache is
            // therefore matched by code value, not by the code object.
            Assert.Same(handler, provider.GetItem(new MITEBEX_StringCode("n1"), Admin));

            Assert.Equal("n2", provider.Find(h => h.DynamicReference.ExtendedProperties["p"] == "two", Admin).Code.Value);
            Assert.Equal(2, provider.FindAll(Admin).Length);
            // Both stored notes are counted, whether or not they were already cached.
            Assert.Equal(2, provider.PrecacheAllItems(Admin).Count);

            // Update through XML, then save everything cached (with backups)
            provider.CreateOrUpdateByXmlDocument(NoteXml("n1", "uno"), null, Admin, MITEBEX_DataSourceSaveMode.AllowOverwrite);
            Assert.Equal("uno", provider.GetItem(n1, Admin).DynamicReference.ExtendedProperties["p"]);
            // The XML update made no backup, so the single backup for n1 comes from this save of
            // both cached items.
            Assert.Equal(2, provider.SaveAllCachedItems(Admin));
            Assert.Single(dal.GetAllBackupCodes(n1));

            // A deleted item leaves the cache at the next clean-up, which waits for a search
            // going through the cache on another thread
            handler.DynamicReference.Delete(Admin);
            Assert.True(provider.IsItemInCache(n1));
            var cleanUp = new Thread(() => provider.ExecuteRules(null));
            // The predicate starts the clean-up on its first call and waits for it at most one
            // second. It then rejects every handler, so Find returns null and the clean-up is left
            // to finish after the search.
            Assert.Null(provider.Find(h => { if (cleanUp.ThreadState == ThreadState.Unstarted) { cleanUp.Start(); cleanUp.Join(1000); } return false; }, Admin));
            // This join lets the clean-up complete before the cache is checked.
            cleanUp.Join();
            Assert.False(provider.IsItemInCache(n1));
            Assert.False(provider.Exists(n1, Admin));
        }

        [Fact]
        public void DynamicMetadata_IsSavedAndLoadedThroughAProviderService()
        {
            var dal = StoreTests.NewStore<MITEBEX_FileDAL>(StoreTests.NewFolder(), "notes");
            var root = new MITEBEX_RootService();
            // The provider is reached only through the root. The service code set next is what the
            // holder's loader key names.
            var service = new MITEBEX_ProviderService(root, new MITEBEX_Provider(new NoteFactory(dal)));
            service.Code = new MITEBEX_StringCode("notesService");
            root.Attach(service);

            var holder = new Note();
            // The loader key names the service, and the reference key names the item code that the
            // metadata is stored under.
            holder.ExtendedProperties[MITEBEX_ProviderUtils.META_DATA_DYNAMIC_LOADER_KEY] = "notesService";
            holder.ExtendedProperties[MITEBEX_ProviderUtils.META_DATA_DYNAMIC_REFERENCE_KEY] = "meta1";
            holder.ExtendedMetadata = NoteXml("meta1", "saved");
            // The holder is passed as both arguments, and its metadata XML is written to the store
            // as item meta1.
            MITEBEX_ProviderUtils.SaveDynamicMetadata(root, holder, holder, MITEBEX_DataSourceSaveMode.AllowOverwrite);
            Assert.True(dal.CheckDataExistence(new MITEBEX_StringCode("meta1"), Admin));

            holder.ExtendedMetadata = null;
            // Loading reads meta1 back through the service found in the root and refills the
            // holder's metadata.
            MITEBEX_ProviderUtils.LoadDynamicMetadata(root, holder, holder, MITEBEX_DynamicMetadataFailedLoadBehaviour.NullifyContainerReference);
            Assert.Contains("saved", holder.ExtendedMetadata.OuterXml);
            Assert.NotNull(MITEBEX_ProviderUtils.FindMetadataItemHandler(root, holder, holder, Admin));

            holder.ExtendedProperties[MITEBEX_ProviderUtils.META_DATA_DYNAMIC_REFERENCE_KEY] = "missing";
            // The reference now points at an item that does not exist, so
            // NullifyContainerReference sets the holder's metadata to null instead of throwing.
            MITEBEX_ProviderUtils.LoadDynamicMetadata(root, holder, holder, MITEBEX_DynamicMetadataFailedLoadBehaviour.NullifyContainerReference);
            Assert.Null(holder.ExtendedMetadata);

            // An object without the two keys is left alone
            holder.ExtendedProperties.Clear();
            holder.ExtendedMetadata = NoteXml("meta2", "kept");
            MITEBEX_ProviderUtils.SaveDynamicMetadata(root, holder, holder, MITEBEX_DataSourceSaveMode.AllowOverwrite);
            MITEBEX_ProviderUtils.LoadDynamicMetadata(root, holder, holder, MITEBEX_DynamicMetadataFailedLoadBehaviour.NullifyContainerReference);
            Assert.Contains("kept", holder.ExtendedMetadata.OuterXml);
            Assert.False(dal.CheckDataExistence(new MITEBEX_StringCode("meta2"), Admin));
            Assert.Null(MITEBEX_ProviderUtils.FindMetadataItemHandler(root, holder, holder, Admin));
        }
    }
}
