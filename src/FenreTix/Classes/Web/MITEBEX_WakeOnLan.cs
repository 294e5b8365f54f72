/*
 * Static WakeUp builds a MITEBEX_MagicPacket from a MAC address string and returns the result of
 * that packet's own WakeUp call.
 */
using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Web
{
    /// <summary>
    /// A simple implementation of the WakeOnLan function
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_WakeOnLan
    {
        public static int WakeUp (string macAdress)
        {
            try
            {
                MITEBEX_MagicPacket packet = new MITEBEX_MagicPacket(macAdress);
                return packet.WakeUp();
            }
            catch (Exception)
            {
                // An exception thrown by the packet constructor or by WakeUp is turned into -1 and
                // does not reach the caller.
                return -1;
            }
        }
    }
}
