using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using Microsoft.Win32;

namespace Obdalio.OS.Network
{
    /// <summary>
    /// One network adapter by its connection name. The setters write the adapter's TCP/IP settings
    /// in the registry (Windows keeps them under the adapter's id); RestartAdapter applies them.
    /// Where there is no such key or WMI, nothing is written and RestartAdapter returns false.
    /// </summary>
    public class EthernetClass
    {
        const string InterfacesKey = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces\";

        readonly NetworkInterface _Interface;

        public string AdapterName { get; }

        public EthernetClass(string adapterName)
        {
            AdapterName = adapterName;
            try
            {
                _Interface = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.Name == adapterName);
            }
            catch (NetworkInformationException)
            {
            }
        }

        /// <summary>
        /// Windows lists only enabled adapters, so a listed adapter is an enabled one.
        /// </summary>
        public bool AdapterEnabled => _Interface != null;

        public bool DhcpEnabled
        {
            get
            {
                try
                {
                    return _Interface?.GetIPProperties().GetIPv4Properties()?.IsDhcpEnabled ?? false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public void SetDHCPEnabled(bool enabled) => WriteSetting("EnableDHCP", enabled ? 1 : 0, RegistryValueKind.DWord);

        public void SetIpAddress(string ipAddress) => WriteSetting("IPAddress", new[] { ipAddress }, RegistryValueKind.MultiString);

        public void SetSubnetMask(string subnetMask) => WriteSetting("SubnetMask", new[] { subnetMask }, RegistryValueKind.MultiString);

        public void SetDefaultGateway(string gateway) => WriteSetting("DefaultGateway", new[] { gateway }, RegistryValueKind.MultiString);

        /// <summary>
        /// Disables and enables the adapter so it takes up the written settings.
        /// </summary>
        public bool RestartAdapter()
        {
            string name = SystemManagement.WqlString(AdapterName);
            foreach (ManagementObject adapter in SystemManagement.Query($"SELECT * FROM Win32_NetworkAdapter WHERE NetConnectionID = {name}"))
            {
                try
                {
                    return Convert.ToInt32(adapter.InvokeMethod("Disable", null)) == 0
                        && Convert.ToInt32(adapter.InvokeMethod("Enable", null)) == 0;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }

        void WriteSetting(string name, object value, RegistryValueKind kind)
        {
            if (_Interface == null)
                return;
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(InterfacesKey + _Interface.Id, true))
                    key?.SetValue(name, value, kind);
            }
            catch (Exception)
            {
            }
        }
    }
}
