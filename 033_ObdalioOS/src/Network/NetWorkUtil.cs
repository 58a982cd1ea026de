/*
 * Returns the connection names of Ethernet-type adapters, or an empty list when the interface list
 * cannot be read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Obdalio.OS.Network
{
    public static class NetWorkUtil
    {
        /// <summary>
        /// Names of the wired adapters (the connection names Windows shows, e.g. "Ethernet").
        /// </summary>
        public static List<string> GetEthernetAdapterList()
        {
            try
            {
                // Reads a fresh snapshot on each call; nothing is cached.
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    .Select(n => n.Name)
                    .ToList();
            }
            catch (NetworkInformationException)
            {
                return new List<string>();
            }
        }
    }
}
