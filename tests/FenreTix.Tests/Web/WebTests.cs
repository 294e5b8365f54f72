/*
 * Tests drawing, web and wake-on-LAN helpers. Bitmaps are saved as JPEG and PNG and resampled into
 * a letterbox. URL and text helpers are checked on fixed strings. The content-fetching helpers run
 * against an HttpListener on a free loopback port, served by a background thread that echoes the
 * request cookie or returns a PNG. Wake-on-LAN sends from a separate application domain so that
 * the test configuration is read, and a UDP socket bound beforehand receives the packet.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using FenreTix.Classes.Drawing;
using FenreTix.Classes.Web;
using FenreTix.Tests.Data;
using Xunit;

namespace FenreTix.Tests.Web
{
    public class WebTests
    {
        /// <summary>
        /// Returns a bitmap filled solid red; the Graphics object is disposed before the bitmap is
        /// returned.
        /// </summary>
        private static Bitmap RedBitmap(int w, int h)
        {
            var bmp = new Bitmap(w, h);
            using (var g = Graphics.FromImage(bmp)) g.Clear(Color.Red);
            return bmp;
        }

        [Fact]
        public void Bitmap_SavesAsJpegAndPng_AndResamplesIntoALetterbox()
        {
            string dir = DataTests.NewFolder();
            using (Bitmap bmp = RedBitmap(40, 20))
            {
                var jpg = new MemoryStream();
                MITEBEX_BitmapExtensions.SaveJPG100(bmp, jpg);
                // A JPEG stream starts with the start-of-image marker 0xFF 0xD8.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpg.ToArray().Take(2));
                string png = Path.Combine(dir, "a.png");
                MITEBEX_BitmapExtensions.SavePNG(bmp, png);
                using (Image back = Image.FromFile(png))
                    Assert.Equal(ImageFormat.Png.Guid, back.RawFormat.Guid);

                // The 40×20 red image drawn into 20×20 over blue leaves blue bands: row 1 lies
                // outside the scaled image and row 10 inside it.
                using (Bitmap r = MITEBEX_HelperDrawing.ResampleImageToFitToNewSize(bmp, Color.Blue, new Size(20, 20)))
                {
                    Assert.Equal(new Size(20, 20), r.Size);
                    Assert.Equal(Color.Blue.ToArgb(), r.GetPixel(10, 1).ToArgb());
                    Assert.Equal(Color.Red.ToArgb(), r.GetPixel(10, 10).ToArgb());
                }
                // Keeps the 2:1 ratio: 40×20 fitted into 20×20 becomes 20×10.
                Assert.Equal(new Size(20, 10), MITEBEX_HelperDrawing.FitTargetInSource(new Size(40, 20), new Size(20, 20)));
            }
        }

        [Fact]
        public void Checks_AndLinkResolving()
        {
            Assert.True(MITEBEX_UtilsWeb.checkIP("10.0.0.1"));
            Assert.False(MITEBEX_UtilsWeb.checkIP("ten.0.0.1"));
            Assert.True(MITEBEX_UtilsWeb.checkEmail("mario@example.it"));
            Assert.False(MITEBEX_UtilsWeb.checkEmail("mario.example.it"));
            // Appends "?" when the URL has no query and "&" when it already has one.
            Assert.Equal("a.aspx?", MITEBEX_UtilsWeb.addTokenizersToURL("a.aspx"));
            Assert.Equal("a.aspx?x=1&", MITEBEX_UtilsWeb.addTokenizersToURL("a.aspx?x=1"));
            // Only the first label of the host is returned.
            Assert.Equal("shop", MITEBEX_UtilsWeb.GetSubDomain(new Uri("http://shop.example.com/x")));
            Assert.Equal("see <a href=\"http://www.example.com\" target=\"_blank\">http://www.example.com</a> and <a href=\"http://www.other.org\" target=\"_blank\">www.other.org</a> now",
                MITEBEX_UtilsWeb.ResolveLinks("see http://www.example.com and www.other.org now"));

            var root = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "app"));
            // The file's path relative to the root is appended to the base URL with forward
            // slashes, including nested folders.
            Assert.Equal("http://h/a.txt", MITEBEX_UtilsWeb.ResolveVirtualFileNameAgainstPhysicalFileName(new FileInfo(Path.Combine(root.FullName, "a.txt")), root, "http://h/"));
            Assert.Equal("http://h/m/n/a.txt", MITEBEX_UtilsWeb.ResolveVirtualFileNameAgainstPhysicalFileName(new FileInfo(Path.Combine(root.FullName, "m", "n", "a.txt")), root, "http://h/"));
        }

        /// <summary>
        /// A page request to 127.0.0.1 on the given port that carries a session cookie.
        /// </summary>
        private sealed class SessionRequest : SimpleWorkerRequest
        {
            private readonly int _port;
            public SessionRequest(int port) : base("/", Path.GetTempPath(), "p.aspx", string.Empty, TextWriter.Null) { _port = port; }
            public override string GetServerName() { return "127.0.0.1"; }
            public override int GetLocalPort() { return _port; }
            /// <summary>
            /// The Cookie header is answered with a fixed session cookie; every other header comes
            /// from the base request.
            /// </summary>
            public override string GetKnownRequestHeader(int index) { return index == HeaderCookie ? "ASP.NET_SessionId=s1" : base.GetKnownRequestHeader(index); }
        }

        [Fact]
        public void LocalHttpUri_ContentBytesStatusAndImage()
        {
            byte[] png;
            using (Bitmap bmp = RedBitmap(8, 6))
                png = MITEBEX_HelperDrawing.ToBytes(bmp, ImageFormat.Png);

            // Port 0 makes the system choose a free port, and the probe is stopped so that
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string baseUrl = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            // Paths ending in .png get the PNG bytes. Every other path gets the request's Cookie
            // header, or "ciao è" when there is none, as UTF-8. The loop ends when closing the
            // listener makes GetContext throw, and that exception is swallowed.
            var server = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext ctx = listener.GetContext();
                        bool image = ctx.Request.Url.AbsolutePath.EndsWith(".png");
                        byte[] body = image ? png : Encoding.UTF8.GetBytes(ctx.Request.Headers["Cookie"] ?? "ciao è");
                        ctx.Response.ContentType = image ? "image/png" : "text/plain; charset=utf-8";
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true };
            server.Start();
            try
            {
                // Without a context no cookie is sent, so the body tests UTF-8 decoding of "è".
                Assert.Equal("ciao è", MITEBEX_UtilsWeb.GetUriContent(new Uri(baseUrl + "text")));
                // Given an HttpContext and true, the request's session cookie is forwarded and
                // comes back in the echoed body.
                Assert.Equal("ASP.NET_SessionId=s1", MITEBEX_UtilsWeb.GetUriContent(new Uri(baseUrl + "text"), new HttpContext(new SessionRequest(port)), true));
                Assert.Equal(HttpStatusCode.OK, MITEBEX_UtilsWeb.HttpStatus(baseUrl + "text"));
                Assert.Equal(png, MITEBEX_UtilsWeb.GetContentBytes(baseUrl + "i.png"));
                string contentType;
                using (Stream s = MITEBEX_UtilsWeb.GetImageStream(new Uri(baseUrl + "i.png"), out contentType))
                    Assert.Equal(png.Length, s.Length);
                Assert.Equal("image/png", contentType);
                using (Image img = MITEBEX_UtilsWeb.DownloadImage(baseUrl + "i.png"))
                {
                    // Forces finalization of anything the download left unreferenced, then checks
                    // that the image can still be measured and encoded.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Assert.Equal(new Size(8, 6), img.Size);
                    Assert.NotEmpty(MITEBEX_HelperDrawing.ToBytes(img, ImageFormat.Png));
                }
            }
            finally
            {
                // Closing the listener makes the pending GetContext throw, which ends the server
                // thread.
                listener.Close();
            }
        }
    }

    public class WakeOnLanTests
    {
        /// <summary>
        /// Runs in its own application domain, whose configuration is the test assembly's: once a
        /// test touches ASP.NET, Mono reads appSettings from the web configuration instead. Nothing
        /// is sent unless the test configuration is in force.
        /// </summary>
        private static void SendFromOwnDomain()
        {
            // If the domain did not get the test configuration, -2 is recorded and nothing is
            // sent.
            bool local = ConfigurationManager.AppSettings[MITEBEX_MagicPacket.AddressSettingKey] == "127.0.0.1";
            // The results travel back across the domain boundary through domain data.
            AppDomain.CurrentDomain.SetData("sent", local ? MITEBEX_WakeOnLan.WakeUp("01:23:45:67:89:AB") : -2);
            // A MAC with only three bytes is expected to return -1.
            AppDomain.CurrentDomain.SetData("malformed", MITEBEX_WakeOnLan.WakeUp("01:23:45"));
        }

        [Fact]
        public void WakeOnLan_SendsTheMagicPacketToTheConfiguredLocalAddress()
        {
            // The test configuration points the packet at 127.0.0.1:40909, never at a broadcast.
            // The port is bound exclusively (Mono shares ports by default), waiting while another
            // test run on this machine holds it.
            Socket receiver = null;
            // Attempts 0 to 149 are caught and retried every 200 ms, about 30 seconds in all; at
            // attempt 150 the filter is false and the SocketException fails the test.
            for (int attempt = 0; receiver == null; attempt++)
            {
                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { ExclusiveAddressUse = true, ReceiveTimeout = 5000 };
                try { socket.Bind(new IPEndPoint(IPAddress.Loopback, 40909)); receiver = socket; }
                catch (SocketException) when (attempt < 150) { socket.Close(); Thread.Sleep(200); }
            }
            string bin = Path.GetDirectoryName(typeof(WakeOnLanTests).Assembly.Location);
            // The new domain gets the test assembly's own configuration file, as SendFromOwnDomain
            // needs.
            AppDomain domain = AppDomain.CreateDomain("WakeOnLan", null, new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = Path.Combine(bin, "FenreTix.Tests.dll.config") });
            using (receiver)
            {
                try
                {
                    domain.DoCallBack(SendFromOwnDomain);
                    // 102 bytes sent: 6 bytes of 0xFF plus 16 × 6 MAC bytes.
                    Assert.Equal(102, domain.GetData("sent"));
                    Assert.Equal(-1, domain.GetData("malformed"));
                }
                finally
                {
                    // The domain is unloaded before receiving; the packet already waits in the
                    // receiver's buffer.
                    AppDomain.Unload(domain);
                }
                var packet = new byte[200];
                // Waits at most the five-second ReceiveTimeout set on the socket.
                int length = receiver.Receive(packet);
                byte[] mac = { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB };
                // A magic packet is six 0xFF bytes followed by the MAC repeated 16 times.
                Assert.Equal(Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Range(0, 16).SelectMany(i => mac)).ToArray(), packet.Take(length).ToArray());
            }
        }
    }
}
