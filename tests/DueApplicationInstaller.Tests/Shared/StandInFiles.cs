using System.IO;
using System.Net;
using System.Net.Sockets;
using Ionic.Zip;
using Stubs.UpgradeServer;

namespace DueApplicationInstaller.Tests
{
    /// <summary>
    /// The upgrade server stand-in on a free port of 127.0.0.1, and the files the tests give it or the program.
    /// </summary>
    internal static class StandInFiles
    {
        public static UpgradeServerStub StartUpgradeServer(string folder)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return new UpgradeServerStub(Directory.CreateDirectory(folder).FullName, "http://127.0.0.1:" + port + "/");
        }

        public static string WriteFile(string path, string content = "x")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// A zip of the entries, each "x" but ReadMe.txt, which names the update to version 18.2.5.
        /// </summary>
        public static string Zip(string path, params string[] entries)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var zip = new ZipFile())
            {
                foreach (string entry in entries)
                    zip.AddEntry(entry, entry == "ReadMe.txt" ? "Aggiornamento selvaRio\r\nVersione 18.2.5" : "x");
                zip.Save(path);
            }
            return path;
        }
    }
}
