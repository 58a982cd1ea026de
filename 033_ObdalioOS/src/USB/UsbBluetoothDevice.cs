using System;
using System.Linq;
using System.Management;
using System.Text;
using Microsoft.Win32;

namespace Obdalio.OS.USB
{
    /// <summary>
    /// A Bluetooth adapter attached over USB, found through WMI. Its local name is the "Local Name"
    /// value Windows keeps under the device's parameters; without one the radio uses the computer name.
    /// </summary>
    public class UsbBluetoothDevice
    {
        const string DeviceQuery = "SELECT DeviceID, Description FROM Win32_PnPEntity WHERE PNPClass = 'Bluetooth' AND DeviceID LIKE 'USB%'";
        const string LocalNameValue = "Local Name";

        public string DeviceId { get; }
        public string Description { get; }

        UsbBluetoothDevice(ManagementBaseObject device)
        {
            DeviceId = device["DeviceID"]?.ToString() ?? string.Empty;
            Description = device["Description"]?.ToString() ?? string.Empty;
        }

        public string LocalName
        {
            get
            {
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ParametersKey))
                        if (key?.GetValue(LocalNameValue) is byte[] name)
                            return Encoding.UTF8.GetString(name).TrimEnd('\0');
                }
                catch (Exception)
                {
                }
                return Environment.MachineName;
            }
        }

        /// <summary>
        /// Stores the name and restarts the adapter so the radio takes it up.
        /// </summary>
        public bool SetLoacalName(string name)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ParametersKey, true))
                {
                    if (key == null)
                        return false;
                    key.SetValue(LocalNameValue, Encoding.UTF8.GetBytes(name + "\0"), RegistryValueKind.Binary);
                }
                foreach (ManagementObject device in SystemManagement.Query($"SELECT * FROM Win32_PnPEntity WHERE DeviceID = {SystemManagement.WqlString(DeviceId)}"))
                    return Convert.ToInt32(device.InvokeMethod("Disable", null)) == 0 && Convert.ToInt32(device.InvokeMethod("Enable", null)) == 0;
            }
            catch (Exception)
            {
            }
            return false;
        }

        string ParametersKey => @"SYSTEM\CurrentControlSet\Enum\" + DeviceId + @"\Device Parameters";

        /// <summary>
        /// The first attached USB Bluetooth adapter, or the first whose description equals descr;
        /// null when there is none.
        /// </summary>
        public static UsbBluetoothDevice GetAttachedBluetoothDeviceByDescr(string descr = null)
        {
            string wql = descr == null ? DeviceQuery : DeviceQuery + " AND Description = " + SystemManagement.WqlString(descr);
            var device = SystemManagement.Query(wql).FirstOrDefault();
            return device == null ? null : new UsbBluetoothDevice(device);
        }

        /// <summary>
        /// The adapter with that PnP device id, or null when that device is not a USB Bluetooth adapter.
        /// </summary>
        public static UsbBluetoothDevice GetAttachedBluetoothDeviceByDeviceID(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
                return null;
            var device = SystemManagement.Query(DeviceQuery + " AND DeviceID = " + SystemManagement.WqlString(deviceId)).FirstOrDefault();
            return device == null ? null : new UsbBluetoothDevice(device);
        }
    }
}
