using System;
using System.Net;
using System.Runtime.InteropServices;

namespace Due.Net
{
    [ComVisible(true)]
    public static class Due_NetUtils
    {
        /// <summary>
        /// True when <paramref name="host"/> names this PC: ".", "(local)", "localhost", a loopback address,
        /// the machine name, its DNS name or one of its addresses.
        /// </summary>
        public static bool IsCurrentPc(string host)
        {
            if (host == null) return false;
            host = host.Trim();
            if (host == "." || host.Equals("(local)", StringComparison.OrdinalIgnoreCase) || host.Equals("localhost", StringComparison.OrdinalIgnoreCase))
                return true;
            if (host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                return true;
            try
            {
                IPAddress address;
                if (IPAddress.TryParse(host, out address) && IPAddress.IsLoopback(address))
                    return true;
                string localName = Dns.GetHostName();
                if (host.Equals(localName, StringComparison.OrdinalIgnoreCase))
                    return true;
                IPAddress[] localAddresses = Dns.GetHostAddresses(localName);
                foreach (IPAddress hostAddress in Dns.GetHostAddresses(host))
                {
                    if (IPAddress.IsLoopback(hostAddress)) return true;
                    foreach (IPAddress localAddress in localAddresses)
                        if (localAddress.Equals(hostAddress)) return true;
                }
            }
            catch (Exception)
            {
                // a name that does not resolve is not this PC
            }
            return false;
        }
    }
}
