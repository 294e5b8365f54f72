/*
 * Exercises the installer's core helpers by calling each one with small fixed inputs and asserting
 * the exact result. Covered areas are phone-number cleaning, RC2 and MD5, folder zipping with
 * exclusions, SQL connection strings, data readers, SQL Server instance descriptions, assembly
 * descriptions, diagnostics and operation results, factories and builders, localization providers,
 * hashtable and CSV helpers, web-control helpers and refused administrator credentials. Most tests
 * build their own inputs. The localization test adds to a static provider list and removes it
 * again in a finally block. The zip test works in a unique temporary folder that it deletes
 * afterwards.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using DbUtils = Due.Due_DbUtils;
using Due.Communication;
using Due.Compression;
using Due.Crypto;
using Due.Data;
using Due.Globalization;
using Due.Security;
using Due.Sys;
using Due.Sys.Syntax;
using Due.Utils;
using Due_Utils.Due.Environment;
using Xunit;

namespace DueApplicationInstaller.Tests.Core
{
    public class CoreJobsTests
    {
        [Fact]
        public void PhoneNumber_IsCleanedThenValidated()
        {
            // A dash between digits is accepted, but a letter among the digits makes the number
            // invalid.
            Assert.True(Due_CommunicationUtils.IsValidPhoneNumber("02-1234"));
            Assert.False(Due_CommunicationUtils.IsValidPhoneNumber("02-12a4"));
            // Traced, "+39" becomes "0039", "(02)" loses its brackets and the spaces go, giving
            // "003902123".
            Assert.Equal("003902123", Due_CommunicationUtils.CleanPhoneNumber("+39 (02) 123"));

            var number = new Due_TelephoneNumber { Value = "+39 02 123" };
            // The prefix passed to ToString is put in front of the cleaned value, so "+39" plus
            // "003902123" gives "+39003902123".
            Assert.Equal("+39003902123", number.ToString("+39"));
            // The Value setter rejects both a blank string and one with no digits by throwing,
            // instead of storing them.
            Assert.Throws<ArgumentException>(() => number.Value = " ");
            Assert.Throws<ArgumentException>(() => number.Value = "abc");
        }

        [Fact]
        public void Rc2_RoundTripsWithTheCallersKey()
        {
            var manager = new Due_CryptographyManager();
            // The same eight-byte key both encrypts and decrypts, so the round trip depends only
            // on the caller's key.
            byte[] key = { 1, 2, 3, 4, 5, 6, 7, 8 };
            // The inputs have varied lengths, which checks that text shorter or longer than one
            // block survives padding, and "città" checks that non-ASCII characters come back
            // unchanged.
            foreach (var text in new[] { "ab", "ABCD", "ABCDEFGHIJ", "licenza-0001-20261213", "città" })
            {
                string hex = manager.Encrypt(text, key);
                // The cipher text is returned as upper-case hexadecimal.
                Assert.Matches("^[0-9A-F]+$", hex);
                Assert.Equal(text, manager.Decrypt(hex, key));
            }
        }

        [Fact]
        public void Md5_OfStringBytesAndFile_AndItsCheck()
        {
            // This is the MD5 of "abc", written in lower-case hex.
            const string abc = "900150983cd24fb0d6963f7d28e17f72";
            Assert.Equal(abc, Due_Md5Utils.Md5Hash("abc"));
            // The bytes 97, 98, 99 are "abc" in ASCII, so the byte overload must match the string
            // overload.
            Assert.Equal(abc, Due_Md5Utils.Md5Hash(new byte[] { 97, 98, 99 }));
            // GetTempFileName creates the file, and the finally block removes it even when the
            // assertion fails.
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "abc");
                Assert.Equal(abc, Due_Md5Utils.Md5HashForFile(file));
            }
            finally { File.Delete(file); }
            // An upper-case expected hash is still accepted, so the comparison ignores case.
            Assert.True(Due_Md5Utils.VerifyMd5Hash("abc", abc.ToUpperInvariant()));
            Assert.False(Due_Md5Utils.VerifyMd5Hash("abd", abc));
        }

        [Fact]
        public void Zip_FolderLeavingOutMatches_ThenUnzip()
        {
            // A GUID in "N" format keeps parallel or repeated runs from sharing a folder.
            string root = Path.Combine(Path.GetTempPath(), "due-zip-" + Guid.NewGuid().ToString("N"));
            try
            {
                StandInFiles.WriteFile(Path.Combine(root, "src", "a.txt"), "A");
                StandInFiles.WriteFile(Path.Combine(root, "src", "b.tmp"), "B");
                StandInFiles.WriteFile(Path.Combine(root, "src", "sub", "c.txt"), "C");
                // The "Log" subfolder is the one the folder pattern must drop, together with
                // everything inside it.
                StandInFiles.WriteFile(Path.Combine(root, "src", "Log", "d.txt"), "D");
                var zip = new FileInfo(Path.Combine(root, "backup.zip"));

                var manager = Due_ManagersPool.GetManager<Due_CompressionManager>();
                // The first pattern list removes the "Log" folder, because its case-insensitive
                // "^log$" matches the folder name. The second list removes b.tmp by its extension.
                manager.CompressFolder(Path.Combine(root, "src"), zip, 6, new[] { new Regex("^log$", RegexOptions.IgnoreCase) }, new[] { new Regex(@"\.tmp$") });
                // Deflate extracts the archive into "out", so the assertions below can check which
                // entries were written into it.
                manager.Deflate(zip, new DirectoryInfo(Path.Combine(root, "out")));

                Assert.Equal("A", File.ReadAllText(Path.Combine(root, "out", "a.txt")));
                // The nested "sub" folder is rebuilt with its file, so subfolders are kept in the
                // archive.
                Assert.Equal("C", File.ReadAllText(Path.Combine(root, "out", "sub", "c.txt")));
                Assert.False(File.Exists(Path.Combine(root, "out", "b.tmp")));
                Assert.False(Directory.Exists(Path.Combine(root, "out", "Log")));
            }
            finally { Directory.Delete(root, true); }
        }

        [Fact]
        public void ConnectionStrings_BuiltAndParsed_ByDbUtilsAndProviders()
        {
            // The password contains a semicolon and a quote, which must be escaped for the parse
            // below to return it whole.
            string cs = DbUtils.GetNewSqlConnectionString(@"pc\velrovel", "pos", "sa", "p;w='x");
            Assert.True(DbUtils.TryParseSqlConnectionString(cs, out var server, out var db, out var user, out var pwd));
            Assert.Equal(new[] { @"pc\velrovel", "pos", "sa", "p;w='x" }, new[] { server, db, user, pwd });
            // A string with no key=value pairs makes TryParse return false instead of throwing.
            Assert.False(DbUtils.TryParseSqlConnectionString("Server", out server, out db, out user, out pwd));
            // The provider uses the given string as it is for each new connection.
            Assert.Equal(cs, new Due_SqlConnectionProvider(cs).GetNewConnection().ConnectionString);

            // These registry values under "DUETEST" feed the registry-based provider, and no
            // database name is written.
            Due_SettingsUtils.SetConfigurationValueFromRegistry("DUETEST", "server", "srv");
            Due_SettingsUtils.SetConfigurationValueFromRegistry("DUETEST", "username", "usr");
            Due_SettingsUtils.SetConfigurationValueFromRegistry("DUETEST", "password", "");
            var fromRegistry = new Due_SqlRegistryCurrentApplicationInstanceConnectionProvider("DUETEST").GetNewConnection();
            Assert.True(DbUtils.TryParseSqlConnectionString(fromRegistry.ConnectionString, out server, out db, out user, out pwd));
            // The database comes back as an empty string because none was stored, while server and
            // user come from the registry.
            Assert.Equal(new[] { "srv", "", "usr" }, new[] { server, db, user });
        }

        [Fact]
        public void DataReader_ToDataTableAndDataSet()
        {
            var source = new DataTable();
            source.Columns.Add("Id", typeof(int));
            source.Columns.Add("Name", typeof(string));
            source.Rows.Add(1, "uno");
            source.Rows.Add(2, "due");

            // Reading a DataTableReader back keeps row order, so row 1 is the second row added.
            DataTable table = Due_DataSetUtils.ToDataTable(new DataTableReader(source));
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("due", table.Rows[1]["Name"]);

            // A reader over two tables gives two result sets, and ToDataSet turns each one into
            // its own table.
            DataSet set = Due_DataSetUtils.ToDataSet(new DataTableReader(new[] { source, source.Copy() }));
            Assert.Equal(2, set.Tables.Count);
            // The second table keeps the int column type rather than becoming text.
            Assert.Equal(typeof(int), set.Tables[1].Columns["Id"].DataType);
            Assert.Equal(1, set.Tables[1].Rows[0]["Id"]);
        }

        [Fact]
        public void SqlServerInstance_DescribedFromAConnectionString()
        {
            // A semicolon in the password checks that BuildConnectionString escapes it.
            var instance = new Due_SqlServerInfoManager.SQLServerInstance(@"localhost\velrovel", "sa", "a;b", "pos");
            Assert.True(DbUtils.TryParseSqlConnectionString(instance.BuildConnectionString(), out var server, out var db, out var user, out var pwd));
            Assert.Equal(new[] { @"localhost\velrovel", "pos", "sa", "a;b" }, new[] { server, db, user, pwd });
            // "localhost" in the instance name counts as this PC, while a host given by IP address
            // does not.
            Assert.True(instance.IsHostedOnThisPc());
            Assert.False(new Due_SqlServerInfoManager.SQLServerInstance(@"192.0.2.1\sql", "sa", "x").IsHostedOnThisPc());
            // The inexistent-instance type reports IsInstalled as false, without a server to
            // contact.
            Assert.False(new Due_SqlServerInfoManager.SQLServerInexistentInstance().GetInfo().IsInstalled);
        }

        [Fact]
        public void AssemblyDescription_AsXml()
        {
            var descriptor = new Due_ExecutingAssemblyDescriptor(typeof(Due_BaseManager).Assembly);
            string xml = descriptor.Description;
            Assert.Contains("<AssemblyTitle>DueApplicationInstaller</AssemblyTitle>", xml);
            // Besides the title and version elements, the XML text includes a "MODULI CARICATI:"
            // section.
            Assert.Contains("MODULI CARICATI:", xml);
            Assert.Contains("<AssemblyVersion>" + typeof(Due_BaseManager).Assembly.GetName().Version + "</AssemblyVersion>", xml);
        }

        [Fact]
        public void Diagnostics_AndOperationResults()
        {
            // The check runs during construction, so Result can be read at once. An exception
            // thrown by the delegate becomes Failed, and its text is copied into Description.
            var failed = new Due_DiagnosysDescriptor(this, "Ping", "rete", (s, e) => { throw new InvalidOperationException("timeout"); });
            Assert.Equal(Due_DiagnosysResult.Failed, failed.Result);
            // A failed check's short description is "name:category", while a passed one gives an
            // empty string.
            Assert.Equal("Ping:rete", failed.ShortDescription);
            Assert.Contains("Result Details: System.InvalidOperationException: timeout", failed.Description);
            var passed = new Due_DiagnosysDescriptor(this, "Disco", "spazio", (s, e) => e.Result = Due_DiagnosysResult.Successed);
            Assert.Equal(string.Empty, passed.ShortDescription);

            var ok = new Due_OperationResult { Success = true };
            // A successful result prints as the shared OK text and gives a single Successed
            // diagnostic.
            Assert.Equal(Due_StringUtils.OK, ok.ToString());
            Assert.Equal(Due_DiagnosysResult.Successed, ok.GetDiagnostics().Single().Result);
            var ko = new Due_OperationResult { Error = new Due_ErrorDescriptor("Backup", "Disco pieno", new IOException("full")) };
            // Simple mode shows only "source: message", while Advanced mode adds the exception
            // text. The error produces two diagnostics.
            Assert.Equal("Backup: Disco pieno", ko.ToString(Due_UXMode.Simple));
            Assert.Contains("System.IO.IOException: full", ko.ToString(Due_UXMode.Advanced));
            Assert.Equal(2, ko.GetDiagnostics().Count);
        }

        private class Plugin { }
        private class PluginFactory : Due_SimpleFactory<Plugin>
        {
            /// <summary>
            /// A type is only served once it is added to SupportedTypes, and the key is the type's
            /// full name.
            /// </summary>
            public PluginFactory() { SupportedTypes.Add(typeof(Plugin)); }
        }
        private class TextBuilder : Due_BaseBuilder<System.Text.StringBuilder>
        {
            /// <summary>
            /// The builder creates a fresh StringBuilder holding "x" on Start, and End returns it.
            /// </summary>
            protected override System.Text.StringBuilder GetNewInstance() { return new System.Text.StringBuilder("x"); }
        }

        [Fact]
        public void Factories_AndBuilder()
        {
            var factory = new PluginFactory();
            Plugin first = factory.GetItemInstanceByKey(typeof(Plugin).FullName);
            // By default the instance is cached per key. Passing false builds a new one, and an
            // unknown key returns null.
            Assert.Same(first, factory.GetItemInstanceByKey(typeof(Plugin).FullName));
            Assert.NotSame(first, factory.GetItemInstanceByKey(typeof(Plugin).FullName, false));
            Assert.Null(factory.GetItemInstanceByKey("Nessuno"));
            // GetValues filters the cached key/value pairs with the given predicate.
            Assert.Single(factory.GetValues(kv => kv.Value == first));

            var builder = new TextBuilder();
            // End before Start, or a second Start, throws InvalidOperationException, so calls must
            // alternate Start then End.
            Assert.Throws<InvalidOperationException>(() => builder.End());
            builder.Start();
            Assert.Throws<InvalidOperationException>(() => builder.Start());
            Assert.Equal("x", builder.End().ToString());
        }

        private class Texts : ResourceManager
        {
            /// <summary>
            /// Only "Saluto" has a string and only "btnOk.Text" has an object, and any other name
            /// returns null.
            /// </summary>
            public override string GetString(string name, CultureInfo culture) { return name == "Saluto" ? "Ciao" : null; }
            public override object GetObject(string name, CultureInfo culture) { return name == "btnOk.Text" ? "Conferma" : null; }
        }

        [Fact]
        public void Localization_LooksUpRegisteredProviders()
        {
            // With no provider that knows the key, the default argument is returned.
            Assert.Equal("Hello", Due_LocalizationManager.GetString("Saluto", "Hello"));
            var texts = new Texts();
            // LocalizationProviders is static, so the finally block removes this provider and
            // later tests do not see it.
            Due_LocalizationManager.LocalizationProviders.Add(texts);
            try
            {
                Assert.Equal("Ciao", Due_LocalizationManager.GetString("Saluto", "Hello"));
                Assert.Equal("Default", Due_LocalizationManager.GetString("Altro", "Default"));
                // "btnOk:Text" is answered from GetObject("btnOk.Text"), so GetValue looks up the
                // name with its colon turned into a dot.
                Assert.Equal("Conferma", Due_LocalizationManager.GetValue("btnOk:Text"));
            }
            finally { Due_LocalizationManager.LocalizationProviders.Remove(texts); }
        }

        [Fact]
        public void Hashtable_AndCsvHelpers()
        {
            var parameters = new Hashtable { { "sakp", "0" }, { "dbUpd", "1" }, { "n", "x" } };
            // "0" reads as false. A missing key returns the default given, and so does "x", which
            // does not parse as an int.
            Assert.False(parameters.SafeGet<bool>("sakp", true));
            Assert.True(parameters.SafeGet<bool>("missing", true));
            Assert.Equal(7, parameters.SafeGet<int>("n", 7));
            // SafeSetAndClone changes only the copy and leaves the original table's "dbUpd" at
            // "1".
            Hashtable copy = Due_HashtableUtils.SafeSetAndClone(parameters, "dbUpd", "0");
            Assert.Equal("1", parameters["dbUpd"]);
            Assert.Equal("0", copy["dbUpd"]);

            // The default separator is ';', and the empty item between the two semicolons is
            // skipped.
            Assert.Equal(new[] { 1, 2, 3 }, Due_CollectionUtils.ToListFromCsv<int>("1;2;;3"));
            Assert.Equal(new[] { "Log", "Temp" }, Due_CollectionUtils.ToListFromCsv<string>("Log,Temp", ","));
            // A null item becomes empty text, which leaves the trailing ';' after "1".
            Assert.Equal("a;1;", Due_CollectionUtils.ToDelimetedString(new object[] { "a", 1, null }, ';'));
            // The field separator becomes a space and the line break is removed, so the value fits
            // in one CSV field.
            Assert.Equal("a b", Due_CollectionUtils.ToCsvFieldValue("a;b\r\n"));
        }

        [Fact]
        public void ControlsUtils_StyleAndGridHelpers()
        {
            CssStyleCollection style = new Label().Style;
            // Each "name:value" pair is split only at its first colon, so a url() value that holds
            // a colon itself is kept whole.
            Due_ControlsUtils.SetStyle(style, "color:red;bold; background:url(http://x/y.png); ");
            Assert.Equal("red", style["color"]);
            Assert.Equal("url(http://x/y.png)", style["background"]);

            var grid = new GridView { DataKeyNames = new[] { "Id" } };
            // The command argument is parsed as the clicked ID, and a non-numeric argument or a
            // null data key gives -1.
            Assert.Equal(12, Due_ControlsUtils.GetClickedIDByCommandArgument(grid, new GridViewCommandEventArgs(grid, new CommandEventArgs("Select", "12"))));
            Assert.Equal(-1, Due_ControlsUtils.GetClickedIDByCommandArgument(grid, new GridViewCommandEventArgs(grid, new CommandEventArgs("Select", "x"))));
            Assert.Equal(-1, Due_ControlsUtils.GetClickedIDBySelectedDataKey(grid, null));
        }

        [Fact]
        public void AdministratorCredentials_AreRefused()
        {
            // The "sa" and "admin" accounts are rejected with a wrong password, and "sa" is also
            // rejected with a blank password.
            Assert.Throws<ArgumentException>(() => new Due_CredenzialiUtente("sa", "sbagliata"));
            Assert.Throws<ArgumentException>(() => new Due_CredenzialiUtente("admin", "sbagliata"));
            Assert.Throws<ArgumentException>(() => new Due_CredenzialiUtente("sa", " "));
        }
    }
}
