// STAND-IN, not the vendor's service: a small replacement, on 127.0.0.1, for the upgrade server and the
// file repository that Due_UpgradeServerProxyManager and Due_UpgradeHandler call. It serves one folder:
//   /updates/<path>                 the folder's files, and its directories as HTML listings
//   /updates/UpgradeServer/<call>   the upgrade server's calls, answered from <folder>/Lookup:
//     IsOnline, GetPrerequisitesDownloadUrl (Lookup/Prerequisites/<file>), GetSQLServerSetupDownloadUrl
//     (Lookup/SqlServerSetup/<file>), GetProductFullSetupDownloadUrl (Lookup/ProductFullSetup/<applicationId>/<file>),
//     GetLookupWebServiceVersion (Lookup/ServiceVersion.txt, else 404), NotifyUpgradeCompletion and
//     NotifyInstallerDownloadCompletion (lines added to Notifications/notifications.log), ReportError (the
//     report saved in ErrorReports/, an empty answer). Every call keyed by a licence is refused, always.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace Stubs.UpgradeServer
{
    public class UpgradeServerStub : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _root;

        /// <param name="root">The folder served.</param>
        /// <param name="prefix">The address listened on, e.g. http://127.0.0.1:8080/</param>
        public UpgradeServerStub(string root, string prefix)
        {
            _root = Path.GetFullPath(root);
            BaseUrl = prefix.TrimEnd('/') + "/updates/";
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string BaseUrl { get; private set; }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 1 ? args[1] : "http://127.0.0.1:8080/";
            using (var stub = new UpgradeServerStub(args.Length > 0 ? args[0] : ".", prefix))
            {
                Console.WriteLine("Upgrade server stand-in on {0}UpgradeServer/, repository on {0}Repository/. Enter ends it.", stub.BaseUrl);
                Console.ReadLine();
            }
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(ctx); }
                catch (Exception ex)
                {
                    try { Reply(ctx, 500, ex.Message, "text/plain"); }
                    catch (Exception) { }
                }
            }
        }

        private void Answer(HttpListenerContext ctx)
        {
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
            if (!path.StartsWith("/updates/"))
            {
                Reply(ctx, 404, "Not found", "text/plain");
                return;
            }
            string relative = path.Substring("/updates/".Length);
            if (relative.StartsWith("UpgradeServer/"))
            {
                Call(ctx, relative.Substring("UpgradeServer/".Length));
                return;
            }
            string local = Path.GetFullPath(Path.Combine(_root, relative));
            if (!local.StartsWith(_root))
                Reply(ctx, 403, "Forbidden", "text/plain");
            else if (Directory.Exists(local))
                Reply(ctx, 200, Listing(path, local), "text/html");
            else if (File.Exists(local))
                Reply(ctx, 200, File.ReadAllBytes(local), "application/octet-stream");
            else
                Reply(ctx, 404, "Not found", "text/plain");
        }

        private static string Listing(string path, string folder)
        {
            var html = new StringBuilder("<html><head><title>Index</title></head><body><pre>\n");
            foreach (string entry in Directory.GetFileSystemEntries(folder).Select(Path.GetFileName).OrderBy(n => n))
            {
                string name = Directory.Exists(Path.Combine(folder, entry)) ? entry + "/" : entry;
                html.AppendFormat("<a href=\"{0}{1}\">{1}</a>\n", path, name);
            }
            return html.Append("</pre></body></html>").ToString();
        }

        private void Call(HttpListenerContext ctx, string call)
        {
            string licenseKey = ctx.Request.QueryString["licenseKey"];
            if (licenseKey != null)
            {
                Reply(ctx, 500, "Licensed customer not found using -License Key = " + licenseKey, "text/plain");
                return;
            }
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            switch (call)
            {
                case "IsOnline":
                    Reply(ctx, 200, "true", "text/plain");
                    break;
                case "GetPrerequisitesDownloadUrl":
                    Reply(ctx, 200, Lookup("Prerequisites"), "text/xml");
                    break;
                case "GetSQLServerSetupDownloadUrl":
                    Reply(ctx, 200, Lookup("SqlServerSetup"), "text/xml");
                    break;
                case "GetProductFullSetupDownloadUrl":
                    Reply(ctx, 200, Lookup("ProductFullSetup/" + ctx.Request.QueryString["applicationId"]), "text/xml");
                    break;
                case "GetLookupWebServiceVersion":
                    string versionFile = Path.Combine(_root, "Lookup", "ServiceVersion.txt");
                    if (File.Exists(versionFile))
                        Reply(ctx, 200, "<int>" + int.Parse(File.ReadAllText(versionFile).Trim()) + "</int>", "text/xml");
                    else
                        Reply(ctx, 404, "Not found", "text/plain");
                    break;
                case "NotifyUpgradeCompletion":
                case "NotifyInstallerDownloadCompletion":
                    Directory.CreateDirectory(Path.Combine(_root, "Notifications"));
                    File.AppendAllText(Path.Combine(_root, "Notifications", "notifications.log"),
                        string.Format("{0:s} {1} {2}\n", DateTime.Now, call, ctx.Request.Url.Query));
                    Reply(ctx, 200, "", "text/xml");
                    break;
                case "ReportError":
                    Directory.CreateDirectory(Path.Combine(_root, "ErrorReports"));
                    File.WriteAllText(Path.Combine(_root, "ErrorReports", DateTime.Now.Ticks + ".xml"), body);
                    Reply(ctx, 200, "", "text/xml");
                    break;
                default:
                    Reply(ctx, 404, "Unknown call " + call, "text/plain");
                    break;
            }
        }

        /// <summary>The first file of Lookup/&lt;folder&gt; as a Due_SoftwarePrerequisites; empty when there is none.</summary>
        private string Lookup(string folder)
        {
            string local = Path.Combine(_root, "Lookup", folder);
            string file = Directory.Exists(local) ? Directory.GetFiles(local).Select(Path.GetFileName).OrderBy(n => n).FirstOrDefault() : null;
            if (file == null)
                return "";
            return string.Format("<Due_SoftwarePrerequisites><FileName>{0}</FileName><DownloadUri>{1}</DownloadUri></Due_SoftwarePrerequisites>",
                SecurityElement.Escape(file), SecurityElement.Escape(BaseUrl + "Lookup/" + folder + "/" + Uri.EscapeDataString(file)));
        }

        private static void Reply(HttpListenerContext ctx, int status, string text, string contentType)
        {
            Reply(ctx, status, Encoding.UTF8.GetBytes(text), contentType);
        }

        private static void Reply(HttpListenerContext ctx, int status, byte[] content, string contentType)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = content.Length;
            ctx.Response.OutputStream.Write(content, 0, content.Length);
            ctx.Response.OutputStream.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
