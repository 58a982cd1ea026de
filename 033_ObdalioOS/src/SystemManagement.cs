using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;

namespace Obdalio.OS
{
    /// <summary>
    /// Board, BIOS and network card facts. BIOS and base board come from WMI and are empty where WMI
    /// is not available.
    /// </summary>
    public static class SystemManagement
    {
        public static string GetBiosVersion() => QueryFirst("SELECT SMBIOSBIOSVersion FROM Win32_BIOS", "SMBIOSBIOSVersion");

        public static string GetBaseBoardVersion() => QueryFirst("SELECT Version FROM Win32_BaseBoard", "Version");

        /// <summary>
        /// MAC addresses of the physical network cards as "AA:BB:CC:DD:EE:FF", in system order.
        /// </summary>
        public static string[] GetNetCardMACAddressList()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet || n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                    .Select(n => n.GetPhysicalAddress().GetAddressBytes())
                    .Where(b => b.Length == 6 && b.Any(x => x != 0))
                    .Select(b => string.Join(":", b.Select(x => x.ToString("X2"))))
                    .ToArray();
            }
            catch (NetworkInformationException)
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Rows of a WMI query; empty where WMI is not available.
        /// </summary>
        internal static List<ManagementBaseObject> Query(string wql, string scope = @"root\cimv2")
        {
            var list = new List<ManagementBaseObject>();
            try
            {
                using (var searcher = new ManagementObjectSearcher(scope, wql))
                    foreach (ManagementBaseObject o in searcher.Get())
                        list.Add(o);
            }
            catch (Exception)
            {
            }
            return list;
        }

        /// <summary>
        /// A WQL string literal: quoted, with backslashes and quotes escaped.
        /// </summary>
        internal static string WqlString(string value) => "'" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'") + "'";

        static string QueryFirst(string wql, string property) => Query(wql).Select(o => o[property]?.ToString()?.Trim()).FirstOrDefault(s => !string.IsNullOrEmpty(s)) ?? string.Empty;
    }
}
