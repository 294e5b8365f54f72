/*
 * Covers reflection and globalization helpers: finding an implementing class, comparing
 * constructors, reading enum and member descriptions, caching assemblies and resolving types from
 * them, reading localized strings and images per culture, falling back among culture names, and
 * keeping per-culture texts in XML. Several tests load the same resources assembly through
 * ResourcesAssembly, which supplies the Res10.Color10 enum. The resources test saves the thread's
 * UI culture and puts it back in finally.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Xml;
using FenreTix.Classes.Globalization;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Reflection;
using FenreTix.Classes.Services;
using FenreTix.Classes.SharedRepository;
using FenreTix.Classes.SystemCore;
using FenreTix.Classes.Utils;
using FenreTix.Tests.Shared;
using Xunit;

namespace FenreTix.Tests.Globalization
{
    public class ReflectionGlobalizationTests
    {
        /// <summary>
        /// Declares only a constructor taking a plugins host and a string, the shape the test
        /// expects MITEBEX_SharedRepositoryServicePlugin to share and MITEBEX_RootService not to.
        /// </summary>
        private class SamePluginConstructor
        {
            public SamePluginConstructor(FenreTix.Classes.Plugins.MITEBEX_IPluginsHost host, string code) { }
        }

        [Fact]
        public void ReflectionHelpers_FindImplementors_CompareConstructors_AndDescribeMembers()
        {
            // TestCore is expected to be the class in the test assembly that derives from
            // MITEBEX_SystemCoreBase.
            Assert.Equal(typeof(TestCore), MITEBEX_UtilsReflection.FindImplementorClassInAssembly(typeof(TestCore).Assembly, typeof(MITEBEX_SystemCoreBase)));
            Assert.True(MITEBEX_UtilsReflection.TypesHasIdenticalConstructors(typeof(MITEBEX_SharedRepositoryServicePlugin), typeof(SamePluginConstructor)));
            Assert.False(MITEBEX_UtilsReflection.TypesHasIdenticalConstructors(typeof(MITEBEX_RootService), typeof(SamePluginConstructor)));

            Type color = ResourcesAssembly.Load().GetType("Res10.Color10");
            // from the resources, else from [Description], even when the resources lack the key
            Assert.Equal("Verde", MITEBEX_UtilsReflection.GetDescription((Enum)Enum.Parse(color, "Green")));
            Assert.Equal("Rosso", MITEBEX_UtilsReflection.GetDescription((Enum)Enum.Parse(color, "Red")));
            // A member descriptor built from a PropertyInfo exposes that property's description
            // text.
            Assert.Equal("The name of the parameter", new MITEBEX_MemberDescriptor(typeof(MITEBEX_ParameterDescriptor).GetProperty("Name")).Description);
        }

        [Fact]
        public void DynamicAssembliesCache_ResolvesATypeOfACachedAssembly_AndTellsEachCachingOnce()
        {
            var cache = new MITEBEX_DynamicAssembliesCache(new MITEBEX_RootService());
            int cached = 0;
            // Counts the AssemblyCached events: caching one assembly by Assembly object and one by
            // file path gives two.
            cache.AssemblyCached += (s, e) => cached++;
            Assert.NotNull(cache.CacheAssembly(typeof(MITEBEX_Utils).Assembly));
            Assert.NotNull(cache.CacheAssembly(ResourcesAssembly.Path));
            Assert.Equal(2, cached);

            // The type name is looked up across the cached assemblies, and the unknown name below
            // gives null instead of an exception.
            Type t = cache.GetType("Res10.Color10", false);
            Assert.NotNull(t);
            Assert.True(t.IsEnum);
            Assert.Null(cache.GetType("Res10.Nothing", false));
            // A path to no file gives null instead of throwing.
            Assert.Null(cache.CacheAssembly("/no/such/file.dll"));
        }

        [Fact]
        public void DynamicResourcesManager_ReadsLocalizedResources_CachesThem_AndSwitchesCulture()
        {
            // The thread's UI culture is saved here and restored in finally, so culture changes
            // made in this test do not carry into other tests on the thread.
            CultureInfo saved = Thread.CurrentThread.CurrentUICulture;
            try
            {
                var drm = new MITEBEX_DynamicResourcesManager(new MITEBEX_RootService(), typeof(TestCore).Assembly, true);
                Assert.True(drm.SetCurrentCulture("en-US"));
                int added = 0;
                drm.LocaleManagerCached += (s, e) => added++;
                Assembly res = ResourcesAssembly.Load();
                // The first add returns NewlyCached and raises LocaleManagerCached; the second
                // returns AlreadyCached without raising it, so the counter ends at one.
                Assert.Equal(AddResourcesAssemblyResult.NewlyCached, drm.AddResourcesAssembly(res));
                Assert.Equal(AddResourcesAssemblyResult.AlreadyCached, drm.AddResourcesAssembly(res));
                Assert.Equal(1, added);
                // An assembly the manager cannot take as a resources assembly, here the xUnit
                // assembly, makes it throw MITEBEX_DynamicResourcesManagerException.
                Assert.Throws<MITEBEX_DynamicResourcesManagerException>(() => drm.AddResourcesAssembly(typeof(Assert).Assembly));

                Assert.Equal("Hello", drm.GetLocalizedString("Title"));
                Assert.Equal(new Size(3, 2), drm.GetLocalizedImage("Logo").Size);
                // A missing key returns the default that was passed in.
                Assert.Equal("def", drm.GetLocalizedString("Missing", "def"));
                // Resolved strings are cached under the culture name, an underscore and the key,
                // for example en-US_Title.
                Assert.Equal("Hello", drm.ObjectsCache["en-US_Title"]);

                // The CultureInfo overload also switches culture, and after it the same key
                // resolves to the Italian text.
                Assert.True(drm.SetCurrentCulture(new CultureInfo("it-IT")));
                Assert.Equal("it-IT", drm.CurrentCultureName);
                Assert.Equal("Ciao", drm.GetLocalizedString("Title"));
                // An invalid culture name returns false instead of throwing.
                Assert.False(drm.SetCurrentCulture("not a culture"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }

        [Fact]
        public void CultureNamesList_AcceptsOnlyCultures_AndFallsBackToTheFirst()
        {
            // The first culture, here it-IT, is the fallback for any name the list does not hold.
            var list = new MITEBEX_CultureNamesList("it-IT");
            list.Add(new CultureInfo("en-US"));
            // An invalid name throws and is not added, so the count stays at two.
            Assert.Throws<MITEBEX_Exception>(() => list.Add("not a culture"));
            Assert.Equal(2, list.Count);
            Assert.Equal("en-US", list.GetCultureInfoFallBack("en-US").Name);
            Assert.Equal("it-IT", list.GetCultureInfoFallBack("fr-FR").Name);
            // The safe variant also accepts null and returns the first culture.
            Assert.Equal("it-IT", list.SafeGetCultureInfoFallBack(null).Name);
            // An empty list has no first culture to fall back to, so it returns null.
            Assert.Null(new MITEBEX_CultureNamesList().GetCultureInfoFallBack("it-IT"));
        }

        [Fact]
        public void LocalizedStrings_HoldTheTextsOfEachCulture_AndTheirDictionary()
        {
            var texts = new MITEBEX_LocalizedStrings();
            // A plain string read this way becomes the default-culture value.
            texts.FromXmlString("Benvenuto", FenreTix.Classes.Xml.MITEBEX_EncodingXml.UTF8);
            Assert.Equal("Benvenuto", texts.DefaultCultureValue);
            texts["en-US"] = "Welcome";

            // The copy is rebuilt from the XML node through the constructor.
            var back = new MITEBEX_LocalizedStrings(texts.ToXmlNode(), true);
            Assert.Equal("Welcome", back["en-US"]);
            Assert.Equal("Benvenuto", back.DefaultCultureValue);
            // A culture with no text of its own gets DefaultValue.
            Assert.Equal(back.DefaultValue, back["fr-FR"]);

            var dictionary = new MITEBEX_LocalizedStringsDictionary();
            var italian = new MITEBEX_XmlSerializablePropertyBag();
            italian["title"] = "Titolo";
            // The dictionary maps a culture name to a property bag of keyed texts, and the bag
            // survives the XML round trip inside it.
            dictionary["it-IT"] = italian;
            var dictionaryBack = new MITEBEX_LocalizedStringsDictionary();
            dictionaryBack.FromXmlNode(dictionary.ToXmlNode());
            Assert.Equal("Titolo", dictionaryBack["it-IT"]["title"]);
        }
    }
}
