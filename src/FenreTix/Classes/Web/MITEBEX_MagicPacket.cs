using System;
using System.Configuration;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using FenreTix.Classes.Utils;
using log4net;

namespace FenreTix.Classes.Web
{
    /// <summary>
    /// A Wake-on-LAN magic packet: six 0xFF bytes followed by sixteen copies of the MAC address,
    /// sent by UDP to the broadcast address, port 9. The appSettings keys
    /// MITEBEX_MagicPacket.Address and MITEBEX_MagicPacket.Port send it elsewhere.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_MagicPacket
    {
        public const string AddressSettingKey = "MITEBEX_MagicPacket.Address";
        public const string PortSettingKey = "MITEBEX_MagicPacket.Port";
        private const int _defaultPort = 9;

        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_MagicPacket));

        private readonly byte[] _packet = new byte[6 + 16 * 6];

        /// <summary>
        /// Takes twelve hex digits, optionally separated by ':', '-' or '.'.
        /// </summary>
        public MITEBEX_MagicPacket(string macAddress)
        {
            string hex = MITEBEX_Utils.SafeCastToString(macAddress).Replace(":", string.Empty).Replace("-", string.Empty).Replace(".", string.Empty).Trim();
            byte[] mac = new byte[6];
            for (int i = 0; i < mac.Length; i++)
            {
                if (hex.Length != 12 || !byte.TryParse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out mac[i]))
                {
                    throw new MITEBEX_ArgumentException(2115L, "Invalid MAC address '" + macAddress + "'", "macAddress");
                }
            }

            for (int i = 0; i < 6; i++)
            {
                _packet[i] = 0xFF;
            }
            for (int i = 0; i < 16; i++)
            {
                Buffer.BlockCopy(mac, 0, _packet, 6 + i * 6, 6);
            }
        }

        /// <summary>
        /// Sends the packet and returns the number of bytes sent.
        /// </summary>
        public int WakeUp()
        {
            string address = ConfigurationManager.AppSettings[AddressSettingKey];
            string port = ConfigurationManager.AppSettings[PortSettingKey];
            IPEndPoint target = new IPEndPoint(string.IsNullOrEmpty(address) ? IPAddress.Broadcast : IPAddress.Parse(address),
                                               string.IsNullOrEmpty(port) ? _defaultPort : int.Parse(port, CultureInfo.InvariantCulture));
            using (UdpClient client = new UdpClient())
            {
                client.EnableBroadcast = true;
                _log.Info("Sending the magic packet to " + target);
                return client.Send(_packet, _packet.Length, target);
            }
        }
    }
}
