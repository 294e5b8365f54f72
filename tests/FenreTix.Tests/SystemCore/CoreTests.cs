/*
 * Tests the system core and its services. Core product data and a plugin list are read from XML,
 * and initializing the core connects each listed plugin, which attaches its service. Attached
 * services are then found by code, by type or by predicate. The same file covers the static
 * services pool, the timer subsystem's key-based callbacks and XML scripts sent to the command
 * handlers of attached services. FromXmlNode has to run before Initialize, because Initialize
 * creates the plugins named in the parsed XML, and only there does an unknown plugin type fail.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Events;
using FenreTix.Classes.Scheduling;
using FenreTix.Classes.Scripting;
using FenreTix.Classes.Security;
using FenreTix.Classes.Services;
using FenreTix.Classes.SharedRepository;
using FenreTix.Classes.SystemCore;
using FenreTix.Classes.SystemServices;
using FenreTix.Classes.Utils;
using FenreTix.Tests.Shared;
using Xunit;

namespace FenreTix.Tests.SystemCore
{
    public class CoreTests
    {
        /// <summary>
        /// Assembly-qualified type name written into the plugin entry of the core XML; Initialize
        /// creates the plugin from this string, so an unresolvable name only fails there.
        /// </summary>
        private const string SharedRepositoryPlugin =
            "FenreTix.Classes.SharedRepository.MITEBEX_SharedRepositoryServicePlugin, FenreTix";

        /// <summary>
        /// Builds a core element with every product field and exactly one plugin entry, whose type
        /// is pluginType and whose code is SR01; it returns the document element so FromXmlNode
        /// receives the core node itself.
        /// </summary>
        private static XmlNode CoreXml(string pluginType)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<core><productName>Cassa</productName><productVersion>2.1.0.0</productVersion>" +
                "<productTrademark>TM</productTrademark><productCopyright>(c) 2026</productCopyright>" +
                "<productDevelopers>Mario, Luigi</productDevelopers><description>Punto cassa</description>" +
                "<plugins><plugin><assemblyQualifiedName>" + pluginType + "</assemblyQualifiedName>" +
                "<codeString>SR01</codeString></plugin></plugins></core>");
            return doc.DocumentElement;
        }

        [Fact]
        public void Core_LoadedFromXml_ConnectsItsPlugins_AndItsServicesAreFound()
        {
            var core = new TestCore();
            core.FromXmlNode(CoreXml(SharedRepositoryPlugin));
            Assert.Equal("Cassa", core.ProductName);
            Assert.Equal(new Version(2, 1, 0, 0), core.ProductVersion);
            Assert.Equal("Punto cassa", core.Description);
            string credits = core.GetProductCredits();
            Assert.Contains("Cassa", credits);
            Assert.Contains("Mario, Luigi", credits);

            var identity = new MITEBEX_IdentityProfile("mario", new[] { "cassieri" });
            // The identity given here is the one the connected plugin hands on to its service, as
            // checked below.
            core.Initialize(new MITEBEX_StringCode("core"), null, identity);

            var finder = new MITEBEX_ServiceFinder();
            // Lookup by code string; the plugin test shows that this service's code is its type
            // name.
            MITEBEX_IService byCode = finder.FindService(core, "MITEBEX_SharedRepositoryService");
            Assert.IsType<MITEBEX_SharedRepositoryService>(byCode);
            Assert.Same(byCode, finder.FindService(core, typeof(MITEBEX_SharedRepositoryService)));
            Assert.Same(byCode, finder.FindService(core, s => s.Name == "Shared repository service"));
            Assert.Same(core, byCode.Parent);
            // An unknown code yields null rather than an exception.
            Assert.Null(finder.FindService(core, "NoSuchService"));
            // the core's identity reaches the plugin's service
            Assert.Same(identity, ((MITEBEX_Service)byCode).Identity);
            Assert.True(core.Uptime >= TimeSpan.Zero && core.StartDateTime <= DateTime.Now);
            // no contacts service is attached
            var noContacts = Assert.Throws<MITEBEX_InvalidOperationException>(() => core.ProductDeveloper);
            Assert.Equal((long)ErrorCodes.SystemCoreProductDeveloperContactsServiceNotFound, noContacts.Code);
        }

        [Fact]
        public void Core_WithAnUnknownPluginType_FailsToInitialize()
        {
            var core = new TestCore();
            // Parsing accepts any type name; the failure is only expected when Initialize tries to
            // create the plugin.
            core.FromXmlNode(CoreXml("No.Such.Plugin, NoSuchAssembly"));
            var ex = Assert.Throws<MITEBEX_ServiceException>(() =>
                core.Initialize(new MITEBEX_StringCode("core"), null, new MITEBEX_IdentityProfile("mario", new string[0])));
            // Three levels of wrapping are expected: a service exception, then an
            // invalid-operation exception, then the exception carrying the PluginTypeNotFound
            // code.
            var inner = Assert.IsType<MITEBEX_InvalidOperationException>(ex.InnerException);
            Assert.Equal((long)ErrorCodes.PluginTypeNotFound, ((MITEBEX_Exception)inner.InnerException).Code);
        }

        [Fact]
        public void SharedRepositoryPlugin_AttachesItsService_WithTheConnectingIdentity()
        {
            var core = new TestCore();
            // Builds the plugin directly with code SR01, without going through the core XML.
            var plugin = new MITEBEX_SharedRepositoryServicePlugin(core, "SR01");
            var identity = new MITEBEX_IdentityProfile("luigi", new string[0]);
            plugin.Connect(identity);

            var service = core.FindService<MITEBEX_SharedRepositoryService>();
            Assert.NotNull(service);
            Assert.Equal("MITEBEX_SharedRepositoryService", service.Code.Value);
            Assert.Same(identity, service.Identity);
            // An empty plugin code is rejected when the plugin is constructed.
            Assert.Throws<MITEBEX_ArgumentException>(() => new MITEBEX_SharedRepositoryServicePlugin(core, ""));
        }

        [Fact]
        public void ServicesPool_KeepsOneServicePerKey()
        {
            var root = new MITEBEX_RootService();
            // Adding the same instance again under the same key is accepted, while a different
            // instance under that key throws ArgumentException.
            MITEBEX_ServicesPool.AddManager("i10.root", root);
            MITEBEX_ServicesPool.AddManager("i10.root", root);
            Assert.Same(root, MITEBEX_ServicesPool.GetManager<MITEBEX_RootService>("i10.root"));
            Assert.Throws<ArgumentException>(() => MITEBEX_ServicesPool.AddManager("i10.root", new MITEBEX_RootService()));
            // An absent key throws KeyNotFoundException instead of returning null.
            Assert.Throws<KeyNotFoundException>(() => MITEBEX_ServicesPool.GetManager("i10.missing"));
        }

        [Fact]
        public void Timers_CallBackTheirKeyCallbacks_WithTheServiceAsState()
        {
            var timers = new MITEBEX_TimerSubSystem(new MITEBEX_RootService());
            var first = new ManualResetEvent(false);
            var second = new ManualResetEvent(false);
            object state = null;
            // The callback gets the timer subsystem itself as state, not the root service it was
            // built on.
            timers.AddTimer("tick", TimeSpan.FromMilliseconds(10), TimeSpan.FromMilliseconds(20), s => { state = s; first.Set(); });
            // The five-second ceiling makes a timer that never fires fail the test instead of
            // hanging it.
            Assert.True(first.WaitOne(5000));
            Assert.Same(timers, state);
            // added while the timer fires
            timers.AddCallback("tick", s => second.Set());
            Assert.True(second.WaitOne(5000));
            // a callback that adds another while it runs does not stop its tick: the ticks wait
            // for the service's lock, so both callbacks are there for the first one
            int adderRuns = 0, adderRunsSeen = 0;
            var counted = new ManualResetEvent(false);
            lock (timers)
            {
                timers.AddTimer("nest", TimeSpan.FromMilliseconds(10), TimeSpan.FromMilliseconds(20), s => { if (++adderRuns == 1) { timers.AddCallback("nest", x => { }); } });
                timers.AddCallback("nest", s => { if (adderRunsSeen == 0) { adderRunsSeen = adderRuns; counted.Set(); } });
            }
            Assert.True(counted.WaitOne(5000));
            // Trace: on the first tick the adder raises adderRuns to 1 and adds an empty callback,
            // then the counting callback records 1. If the addition cut that tick short, the
            // counting callback would first run on the second tick and record 2.
            Assert.Equal(1, adderRunsSeen);
            Assert.True(timers.ExistsTimer("tick"));
            // Unlike AddTimer, AddCallback does not create a key, so an unknown key throws.
            Assert.Throws<MITEBEX_ArgumentException>(() => timers.AddCallback("none", s => { }));
        }

        /// <summary>
        /// Service whose single script command, greet, records the who attribute. Implementing the
        /// scripting interface is what makes its handlers available to the scripting subsystem.
        /// </summary>
        private class GreeterService : MITEBEX_Service, MITEBEX_IHasXmlScriptingCapabilities
        {
            public readonly List<string> Greeted = new List<string>();

            public GreeterService(MITEBEX_IService parent) : base(parent) { }

            public override string Name { get { return "Greeter"; } }

            public SortedList<string, MITEBEX_ScriptNodeCommandHandler> GetXmlScriptingHandlers()
            {
                var handlers = new SortedList<string, MITEBEX_ScriptNodeCommandHandler>();
                // The handler receives the identity, the command element and the log; it reads who
                // without a null check.
                handlers.Add("greet", (identity, node, log) => Greeted.Add(node.Attributes["who"].Value));
                return handlers;
            }
        }

        [Fact]
        public void XmlScript_IsDispatchedToTheHandlersOfTheAttachedServices_AndLogged()
        {
            var core = new TestCore();
            var scripting = new MITEBEX_ScriptingSubSystem(core);
            // Both the scripting subsystem and the greeter are attached to the same core, which is
            // where the script's commands are looked up.
            core.Attach(scripting);
            var greeter = new GreeterService(core);
            core.Attach(greeter);

            var doc = new XmlDocument();
            doc.LoadXml("<commandsGroup name='saluti'><greet who='Anna'/><unknown/><greet who='Bruno'/></commandsGroup>");
            var log = new MITEBEX_EventsList();
            // Null identity: the greet handler ignores it.
            scripting.ExecuteXmlScript(null, doc.DocumentElement, log);

            // The unknown element is skipped and execution carries on with the next greet.
            Assert.Equal(new[] { "Anna", "Bruno" }, greeter.Greeted);
            // The index is zero-based: unknown is the second child of saluti, hence saluti[1].
            Assert.Contains(log, e => e.ShortDescription == "Executing command saluti[1] -> unknown");
            Assert.Contains(log, e => e.ShortDescription == "Found command greet");
            // The test expects a direct subscription of another greeter to throw
            // InvalidOperationException.
            Assert.Throws<MITEBEX_InvalidOperationException>(() => scripting.SubscribeScriptingCapabilities(new GreeterService(core)));
        }
    }
}
