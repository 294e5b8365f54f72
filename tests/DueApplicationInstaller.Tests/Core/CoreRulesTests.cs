/*
 * Checks rules of the core library that depend on process-wide state: how the managers pool
 * answers, registry lookups, assembly description under an ASP.NET context, and the disk monitor
 * when WMI is missing. The registry test writes under the current user's hive. The ASP.NET test
 * sets HttpContext.Current and clears it again in a finally block.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Due.Crypto;
using Due.Sys;
using Due.Utils;
using Due_Utils.Due.Environment;
using Microsoft.Win32;
using Xunit;

namespace DueApplicationInstaller.Tests.Core
{
    public class CoreRulesTests
    {
        private class Registered : Due_BaseManager
        {
            /// <summary>
            /// There is no parameterless constructor, so the pool cannot create this type and
            /// returns null until an instance is added.
            /// </summary>
            public Registered(int id) { Id = id; }
            public int Id { get; private set; }
        }

        /// <summary>
        /// Poolability false makes the pool build a new manager on each request instead of caching
        /// it.
        /// </summary>
        [Due_ManagerPoolability(false)]
        private class NotPoolable : Due_BaseManager { }

        [Fact]
        public void ManagersPool_RegisteredCachedNewOrNull()
        {
            Assert.Null(Due_ManagersPool.GetManager<Registered>());
            var registered = new Registered(3);
            Due_ManagersPool.AddManager(registered);
            Assert.Same(registered, Due_ManagersPool.GetManager<Registered>());

            // A poolable manager with a default constructor is created once and then returned from
            // the cache.
            Assert.Same(Due_ManagersPool.GetManager<Due_CryptographyManager>(), Due_ManagersPool.GetManager<Due_CryptographyManager>());
            Assert.NotSame(Due_ManagersPool.GetManager<NotPoolable>(), Due_ManagersPool.GetManager<NotPoolable>());
        }

        [Fact]
        public void Registry_ValuesAndNsisValues()
        {
            Assert.Null(Due_SettingsUtils.GetConfigurationValueFromRegistry("DUETEST", "NonEsiste"));
            // The NSIS lookup reads this subkey under the application name, which is why the value
            // is written here first.
            using (RegistryKey nsis = Registry.CurrentUser.CreateSubKey(@"Software\SELVARIO\DUETEST\NSIS"))
                nsis.SetValue("Install_Directory", @"C:\DUE");
            Assert.Equal(@"C:\DUE", Due_SettingsUtils.GetNSISValueFromRegistry("DUETEST", "Install_Directory"));
        }

        private class WebApplication : HttpApplication { }
        private class GlobalAsax : WebApplication { }

        [Fact]
        public void AssemblyDescriptor_UnderAspNet_DescribesTheWebApplication()
        {
            // A fake request gives HttpContext.Current an application instance whose type derives
            // from HttpApplication twice.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), "a.aspx", string.Empty, TextWriter.Null)) { ApplicationInstance = new GlobalAsax() };
            try
            {
                // Under ASP.NET the descriptor names the assembly of the web application rather
                // than the library.
                Assert.Equal("DueApplicationInstaller.Tests", new Due_ExecutingAssemblyDescriptor().AssemblyTitle);
            }
            finally { HttpContext.Current = null; }
        }

        [Fact]
        public void DiskMonitor_WithoutWmi_ReportsNoAlertAndSaysSo()
        {
            // When WMI is not available, MonitoraDischi raises no alert, says so in the text and
            // writes "disponibile": false into the JSON.
            DiskMonitorResult result = DiskMonitor.MonitoraDischi();
            Assert.False(result.Alert);
            Assert.Contains("non disponibile", result.ReadableText);
            Assert.StartsWith("{\"disponibile\":false", result.JsonData);
        }
    }
}
