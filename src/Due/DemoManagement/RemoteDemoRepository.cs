using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using Due.Sys;
using Due.UpgradeServer.Proxy;

namespace Due.DemoManagement
{
    /// <summary>
    /// Client of the demo catalogue kept in the "Demo" folder of the file repository: the list
    /// "demos.xml" and the packages beside it.
    /// </summary>
    public class RemoteDemoRepository : IDisposable
    {
        private readonly WebClient _client = new WebClient();

        /// <summary>
        /// The catalogue folder, in the file repository of the upgrade server.
        /// </summary>
        public static string DemoFolderUrl
        {
            get { return Due_ManagersPool.GetManager<Due_UpgradeServerProxyManager>().RepositoryUrl + "Demo/"; }
        }

        public static string GetPackageUri(Demo demo)
        {
            return DemoFolderUrl + demo.FileName;
        }

        /// <summary>
        /// The demos of the product (every product when applicationId is -1) offered to the reseller.
        /// </summary>
        public List<Demo> GetAvailableDemos(int applicationId, string reseller)
        {
            List<Demo> all;
            using (var reader = new StringReader(_client.DownloadString(DemoFolderUrl + "demos.xml")))
            {
                all = (List<Demo>)new XmlSerializer(typeof(List<Demo>), new XmlRootAttribute("Demos")).Deserialize(reader);
            }
            return all.Where(d => (applicationId == -1 || d.ApplicationId == applicationId)
                && (string.IsNullOrEmpty(d.Reseller) || string.Equals(d.Reseller, reseller, StringComparison.OrdinalIgnoreCase))).ToList();
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
