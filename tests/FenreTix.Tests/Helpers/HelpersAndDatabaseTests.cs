/*
 * Exercises application and data helpers: a command-line arguments parser, file system search and
 * cleanup, a data adapter that turns objects into data tables, a generic builder, observer
 * notification rules, and two database paths over SQLite. The store test goes through a proxy
 * factory service that is configured from a file store and attached to a root service. The proxy
 * test runs commands on a MITEBEX_DatabaseProxy directly. The temp folder and the SQLite files
 * that the tests create themselves are named with a new Guid and deleted at the end of their test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using FenreTix.Classes.Application;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.DB;
using FenreTix.Classes.Services;
using FenreTix.Classes.DesignPatterns.Adapter;
using FenreTix.Classes.DesignPatterns.Builder;
using FenreTix.Classes.DesignPatterns.Observer;
using FenreTix.Classes.MetaData;
using FenreTix.Tests.Stores;
using Mono.Data.Sqlite;
using Xunit;

namespace FenreTix.Tests.Helpers
{
    public class HelpersAndDatabaseTests
    {
        [Fact]
        public void ArgumentsProcessor_ParsesNameValuePairs_AndRefusesDuplicates()
        {
            // Arguments are name=value pairs; 'bare' has no '=', so no lookup finds it and it
            // yields the default.
            var p = new MITEBEX_ApplicationArgumentsProcessor(new[] { "port=81", "debug=true", "bare", "name=x" });
            // The typed getters convert the value and fall back to the default when the name is
            // absent, as 'missing' gives 7.
            Assert.Equal(81, p.GetArgumentValue_Int32("port", 0));
            Assert.True(p.GetArgumentValue_Boolean("debug", false));
            Assert.Equal("x", p.GetArgumentValue_String("name", "d"));
            Assert.Equal("d", p.GetArgumentValue_String("bare", "d"));
            Assert.Equal(7, p.GetArgumentValue_Int32("missing", 7));
            // A repeated name is refused while parsing; ThrowsAny accepts ArgumentException or any
            // subclass.
            Assert.ThrowsAny<ArgumentException>(() => new MITEBEX_ApplicationArgumentsProcessor(new[] { "a=1", "a=2" }));
        }

        [Fact]
        public void FileSystemHelpers_SearchEmptyAndFilter()
        {
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "i8fs" + Guid.NewGuid().ToString("N")));
            var a = root.CreateSubdirectory("a");
            // The .svn folder shows which entries the helpers below leave out or keep.
            root.CreateSubdirectory(".svn");
            root.CreateSubdirectory("b");
            File.WriteAllText(Path.Combine(a.FullName, "f.txt"), "x");
            File.WriteAllText(Path.Combine(root.FullName, "g.txt"), "x");

            // Folders are searched in the given order; f.txt exists only in a, so its path there
            // comes back.
            Assert.Equal(Path.Combine(a.FullName, "f.txt"), MITEBEX_FileSystemDataSourceUtils.SearchFile("f.txt", new[] { root.FullName, a.FullName }));
            Assert.Null(MITEBEX_FileSystemDataSourceUtils.SearchFile("none.txt", new[] { root.FullName }));
            // Filtering by the name b leaves only a, because the .svn folder is dropped too even
            // though it is not in the list.
            Assert.Equal(new[] { "a" }, Array.ConvertAll(MITEBEX_FileSystemDataSourceUtils.GlobalFilter(root.GetDirectories(), new[] { "b" }), d => d.Name));

            // Emptying removes the files and folders but leaves .svn in place.
            MITEBEX_FileSystemDataSourceUtils.EmptyFolder(root);
            Assert.Equal(new[] { ".svn" }, Array.ConvertAll(root.GetFileSystemInfos(), d => d.Name));
            root.Delete(true);
        }

        /// <summary>
        /// Only properties that carry MITEBEX_DataInterfaceField become columns, so NotAField
        /// yields none and the table has three.
        /// </summary>
        public class Row
        {
            [MITEBEX_DataInterfaceField(MITEBEX_Direction.InputOutput, MITEBEX_KeyType.PrimaryKey)]
            public string Key { get; set; }

            /// <summary>
            /// An Output-only field becomes a read-only column.
            /// </summary>
            [MITEBEX_DataInterfaceField(MITEBEX_Direction.Output, MITEBEX_KeyType.DataField)]
            public int Size { get; set; }

            [MITEBEX_DataInterfaceField(MITEBEX_Direction.InputOutput, MITEBEX_KeyType.DataField)]
            public DateTime? Due { get; set; }

            public string NotAField { get; set; }
        }

        [Fact]
        public void DataAdapter_TurnsObjectsIntoDataSets()
        {
            var adapter = new MITEBEX_DataAdapter();
            // Rows follow the array order, so the second object gives row 1.
            DataTable t = adapter.GetDataSet(new[] { new Row { Key = "a", Size = 1 }, new Row { Key = "b", Size = 2, Due = new DateTime(2020, 1, 2) } }).Tables[0];
            Assert.Equal(3, t.Columns.Count);
            Assert.True(t.Columns["Size"].ReadOnly);
            Assert.Equal("b", t.Rows[1]["Key"]);
            // A nullable property gives a column of its value type, empty where the value is null
            Assert.Equal(DBNull.Value, t.Rows[0]["Due"]);
            Assert.Equal(new DateTime(2020, 1, 2), t.Rows[1]["Due"]);

            // A sequence of plain values gives a single-column table with one row per value.
            DataTable doubles = adapter.GetDataTable(new[] { 1.5, 2.5 });
            Assert.Equal(2.5, doubles.Rows[1][0]);

            DataTable map = adapter.GetDataTable(new Dictionary<string, string> { { "k", "v" } });
            // A string dictionary gives one row per entry, with the value in a column named value.
            Assert.Equal("v", map.Rows[0]["value"]);
            // Keys and values of one type other than string get columns of different names
            DataTable sameType = adapter.GetDataTable(new Dictionary<int, int> { { 1, 10 } });
            Assert.Equal(new object[] { 1, 10 }, sameType.Rows[0].ItemArray);
        }

        /// <summary>
        /// A minimal builder for the test: it supplies a new list as the object being built, and
        /// Add calls CheckInstance with the operation name before adding to the current instance.
        /// </summary>
        private class ListBuilder : MITEBEX_BaseBuilder<List<string>>
        {
            protected override List<string> GetNewInstance() { return new List<string>(); }
            public void Add(string s) { CheckInstance("add"); _currentInstance.Add(s); }
        }

        [Fact]
        public void Builder_StartsBuildsAndEnds()
        {
            var b = new ListBuilder();
            b.Start(new Hashtable());
            // A second Start before End throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => b.Start(null));
            b.Add("x");
            // End returns the built list, and calling it again with no build in progress throws.
            Assert.Equal(new[] { "x" }, b.End());
            Assert.Throws<InvalidOperationException>(() => b.End());
        }

        [Fact]
        public void ObserverRules_RoundTripAndMatchByCodeValueAndFilter()
        {
            var list = new MITEBEX_ObserverNotificationRulesList();
            // Each rule ties a source target to a destination target through a regular-expression
            // filter.
            list.Add(new MITEBEX_ObserverNotificationRule(new MITEBEX_ObserverNotificationTarget(new MITEBEX_StringCode("orders")),
                new MITEBEX_ObserverNotificationTarget(new MITEBEX_StringCode("mailer")), new MITEBEX_ObserverNotificationFilter("^order\\.")));
            list.Add(new MITEBEX_ObserverNotificationRule(new MITEBEX_ObserverNotificationTarget(new MITEBEX_StringCode("users")),
                new MITEBEX_ObserverNotificationTarget(new MITEBEX_StringCode("audit")), new MITEBEX_ObserverNotificationFilter("login")));

            var back = new MITEBEX_ObserverNotificationRulesList();
            back.FromXmlNode(list.ToXmlNode());
            Assert.Equal(2, back.Count);

            // Lookups by source and by destination compare code values, so new codes equal to the
            // stored ones match.
            Assert.Equal("mailer", Assert.Single(back.GetBySourceTarget(new MITEBEX_StringCode("orders"))).DestinationTarget.Code.Value);
            Assert.Equal("users", Assert.Single(back.GetByDestinationTarget(new MITEBEX_StringCode("audit"))).SourceTarget.Code.Value);
            // order.created matches only the first rule's pattern ^order\. and 'nothing' matches
            // neither filter, so the last result is empty.
            Assert.Equal("orders", Assert.Single(back.GetByFilter("order.created")).SourceTarget.Code.Value);
            Assert.Empty(back.GetByFilter("nothing"));
        }

        [Fact]
        public void DbXmlStore_RunsItsConfiguredCommandsThroughTheProxyFactoryService()
        {
            string file = Path.Combine(Path.GetTempPath(), "i8db" + Guid.NewGuid().ToString("N") + ".db");
            var root = new MITEBEX_RootService();
            // The proxy factory service reads its connection from its data source when initialized
            var config = new MITEBEX_DbProxyFactoryService(root) { ConnectionType = typeof(SqliteConnection), ConnectionString = "Data Source=" + file };
            var configStore = StoreTests.NewStore<MITEBEX_FileDAL>(StoreTests.NewFolder(), "config");
            // The service's XML is saved under the code db, so the second service can read the
            // connection type and string from there.
            configStore.SaveData(config.ToXmlNode(), new MITEBEX_StringCode("db"), MITEBEX_DataSourceSaveMode.AllowOverwrite, StoreTests.Admin);
            var proxies = new MITEBEX_DbProxyFactoryService(root);
            proxies.Initialize(new MITEBEX_StringCode("db"), configStore, StoreTests.Admin);
            // The DAL below is built on the same root and runs its commands through the proxy
            // factory attached here.
            root.Attach(proxies);
            // One command creates both tables and inserts two items with one resource code each;
            // all statements share the parameter set.
            proxies.GetNewProxy().ExecuteNonQueryCommand("CREATE TABLE items (pk TEXT); CREATE TABLE res (pk TEXT, code TEXT);"
                + "INSERT INTO items VALUES (@a); INSERT INTO items VALUES (@b); INSERT INTO res VALUES (@a, @r1); INSERT INTO res VALUES (@b, @r2);",
                new Dictionary<string, object> { { "@a", "a" }, { "@b", "b" }, { "@r1", "r1" }, { "@r2", "r2" } });

            // The commands take the item key as @PK; they are set on one DAL and reach the tested
            // one only through its XML.
            var configured = new MITEBEX_DbXmlDAL(root) { GetAllCodesCommand = "SELECT pk FROM items ORDER BY pk", GetAllResourcesCodesCommand = "SELECT code FROM res WHERE pk = @PK", DeleteCommand = "DELETE FROM items WHERE pk = @PK" };
            configured.CodeString = "db";
            var dal = new MITEBEX_DbXmlDAL(root);
            dal.FromXmlNode(configured.ToXmlNode());

            // Keys come back in the ORDER BY order of GetAllCodesCommand.
            Assert.Equal(new[] { "a", "b" }, Array.ConvertAll(dal.GetAllKeys(), k => k.Value));
            Assert.Equal(new[] { "r1" }, Array.ConvertAll(dal.GetAllResourcesCodes(new MITEBEX_StringCode("a")), k => k.Value));
            // ExecuteScript takes the command type and the execution method as strings and returns
            // the reader as an object.
            using (var reader = (IDataReader)dal.ExecuteScript("SELECT pk FROM items WHERE pk = @k", "Text", "ExecuteReader", new Dictionary<string, object> { { "@k", "b" } }, StoreTests.Admin))
            {
                Assert.True(reader.Read());
                Assert.Equal("b", reader.GetString(0));
            }
            // Deleting item a leaves one row in items.
            dal.DeleteData(new MITEBEX_StringCode("a"), StoreTests.Admin);
            // SQLite returns COUNT as a 64-bit integer, so the result is converted to long for the
            // comparison.
            Assert.Equal(1L, Convert.ToInt64(dal.ExecuteScript("SELECT COUNT(*) FROM items", "Text", "ExecuteScalar", null, StoreTests.Admin)));
            File.Delete(file);
        }

        [Fact]
        public void DatabaseProxy_RunsCommandsOverAnyConnectionType()
        {
            string file = Path.Combine(Path.GetTempPath(), "i8db" + Guid.NewGuid().ToString("N") + ".db");
            // The connection type is given as a Type, here SqliteConnection with a file in the
            // temp folder.
            var proxy = new MITEBEX_DatabaseProxy { ConnectionType = typeof(SqliteConnection), ConnectionString = "Data Source=" + file };
            // The open succeeds because SQLite creates a missing database file by default.
            Assert.True(proxy.TestConnection());
            proxy.ExecuteNonQueryCommand("CREATE TABLE t (k TEXT, v INTEGER)", null);
            // ExecuteNonQueryCommand returns the affected row count, 1 for a single insert.
            Assert.Equal(1, proxy.ExecuteNonQueryCommand("INSERT INTO t VALUES (@k, @v)", new Dictionary<string, object> { { "@k", "a" }, { "@v", 5 } }));
            Assert.Equal(5L, Convert.ToInt64(proxy.ExecuteScalarCommand("SELECT v FROM t WHERE k = @k", new Dictionary<string, object> { { "@k", "a" } })));

            IDbCommand cmd;
            IDbConnection conn;
            // The reader comes back together with its command and connection as out values.
            using (IDataReader r = proxy.ExecuteReaderCommand("SELECT k FROM t", null, out cmd, out conn))
            {
                Assert.True(r.Read());
                Assert.Equal("a", r.GetString(0));
            }
            // Disposing the reader has also closed the connection it came with.
            Assert.Equal(ConnectionState.Closed, conn.State);
            // FailIfMissing on a path in no existing folder makes the open fail, and
            // TestConnection reports false instead of throwing.
            Assert.False(new MITEBEX_DatabaseProxy { ConnectionType = typeof(SqliteConnection), ConnectionString = "Data Source=/nonexistent/dir/x.db;FailIfMissing=True" }.TestConnection());
            File.Delete(file);
        }
    }
}
