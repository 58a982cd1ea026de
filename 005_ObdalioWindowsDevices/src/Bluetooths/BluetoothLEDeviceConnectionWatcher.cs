/*
 * Keeps a live list of Bluetooth LE devices that are currently connected. It uses a Windows
 * DeviceWatcher built from the connected-status selector. Added stores a new entry and raises
 * Connected, Updated refreshes the address and name of a known entry and raises Updated, and
 * Removed drops the entry and raises Disconnected. Stopped clears the list without raising any
 * event. Entries are matched by device Id, so the list holds each Id at most once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Versioning;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;

namespace Obdalio.Windows.Devices.Bluetooths
{
    [SupportedOSPlatform("Windows10.0.10586.0")]
    public class BluetoothLEDeviceConnectionWatcher
    {

        public event OnLEDeviceConnectionStatusChangedHandle OnLEDeviceConnectionStatusChanged = null;

        DeviceWatcher _Watcher;
        List<LEConnectedDeviceInfo> _DeviceInfoList = new List<LEConnectedDeviceInfo>();
        public bool HasConnected => _DeviceInfoList.Count > 0;
        public bool IsStarted
        {
            get
            {
                // True only in the Started status; once the first enumeration finishes the watcher
                // reports EnumerationCompleted, so this then reads false.
                return _Watcher.Status == DeviceWatcherStatus.Started;
            }
        }

        bool _IsEnumerationComplete = false;
        public IReadOnlyList<LEConnectedDeviceInfo> DeviceInfoList => _DeviceInfoList;

        public BluetoothLEDeviceConnectionWatcher()
        {
            string query = BluetoothLEDevice.GetDeviceSelectorFromConnectionStatus(BluetoothConnectionStatus.Connected);
            _Watcher = DeviceInformation.CreateWatcher(query);
            // All handlers are attached once here, so Start and Stop can run repeatedly without
            // adding subscriptions.
            _Watcher.Added += Watcher_Added;
            _Watcher.Updated += Watcher_Updated;
            _Watcher.Removed += Watcher_Removed;
            _Watcher.Stopped += Watcher_Stopped;
            _Watcher.EnumerationCompleted += Watcher_EnumerationCompleted;
        }

        public void Start()
        {
            // Any exception from Start, such as one thrown when the watcher's status does not
            // allow starting, is discarded, so callers get no failure signal.
            try
            {
                _Watcher.Start();
            }
            catch
            {
            }

        }

        public void Stop()
        {
            try
            {
                _Watcher.Stop();
            }
            catch
            {

            }

        }



        /// <summary>
        /// Linear search with an ordinal, case-sensitive Id comparison; a null or empty id returns
        /// null without searching.
        /// </summary>
        LEConnectedDeviceInfo FindConnectedDeviceInfo(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            foreach (var dev in _DeviceInfoList)
            {
                if (string.Equals(id, dev.Id))
                    return dev;
            }
            return null;
        }

        private async void Watcher_Added(DeviceWatcher sender, DeviceInformation deviceInfo)
        {
            if (deviceInfo != null)
            {

                LEConnectedDeviceInfo info = FindConnectedDeviceInfo(deviceInfo.Id);

                // A repeated Added callback for a known Id is ignored, which keeps one entry per
                // Id.
                if (info == null)
                {
                    string address = Bluetooth.GetMACFromBLEDeviceId(deviceInfo.Id);
                    string name = deviceInfo.Name;
                    // If the watcher gives no name, the device is opened to read its name; when
                    // that lookup returns null, the name stays empty.
                    if (string.IsNullOrEmpty(name))
                    {
                        BluetoothLEDevice dev = await BluetoothLEDevice.FromIdAsync(deviceInfo.Id);

                        System.Diagnostics.Debug.WriteLine("Add: " + dev?.Name);
                        name = dev?.Name ?? string.Empty;
                    }
                    var newInfo = new LEConnectedDeviceInfo()
                    {
                        Id = deviceInfo.Id,
                        Address = address,
                        Name = name
                    };
                    _DeviceInfoList.Add(newInfo);
                    OnLEDeviceConnectionStatusChanged?.Invoke(this, newInfo, BluetoothLEDeviceConnectionStatus.Connected);
                }

            }

        }

        private async void Watcher_Updated(DeviceWatcher sender, DeviceInformationUpdate devUpdate)
        {
            LEConnectedDeviceInfo info = FindConnectedDeviceInfo(devUpdate.Id);

            // Updates for Ids that were never added are ignored.
            if (info != null)
            {
                string address = Bluetooth.GetMACFromBLEDeviceId(devUpdate.Id);
                info.Address = address;
                BluetoothLEDevice dev = await BluetoothLEDevice.FromIdAsync(devUpdate.Id);

                // If the device lookup returns null, the previous name is kept.
                info.Name = dev?.Name ?? info.Name;
                OnLEDeviceConnectionStatusChanged?.Invoke(this, info, BluetoothLEDeviceConnectionStatus.Updated);



            }

        }
        private void Watcher_EnumerationCompleted(DeviceWatcher sender, object args)
        {
            _IsEnumerationComplete = true;

        }
        private void Watcher_Stopped(DeviceWatcher sender, object args)
        {
            // Entries are dropped silently here, with no Disconnected event per device.
            _IsEnumerationComplete = false;
            _DeviceInfoList.Clear();
        }


        private void Watcher_Removed(DeviceWatcher sender, DeviceInformationUpdate devUpdate)
        {
            LEConnectedDeviceInfo info = FindConnectedDeviceInfo(devUpdate.Id);

            if (info != null)
            {
                _DeviceInfoList.Remove(info);
                OnLEDeviceConnectionStatusChanged?.Invoke(this, info, BluetoothLEDeviceConnectionStatus.Disconnected);
            }

        }

        /// <summary>
        /// Any index outside 0 to Count - 1 gives an empty string instead of throwing.
        /// </summary>
        public string GetDeviceId(int idx)
        {
            if ((idx >= 0) && (idx < _DeviceInfoList.Count))
                return _DeviceInfoList[idx].Id;
            return string.Empty;
        }

        private async void DebugOutputDeviceInformation(string descrptionText, DeviceInformation deviceInterface)
        {
            System.Diagnostics.Debug.WriteLine("----------------------------------------------");
            System.Diagnostics.Debug.WriteLine(descrptionText);
            string id = "Id:" + deviceInterface.Id;
            string name = "Name: " + deviceInterface.Name;
            string isEnabled = "IsEnabled:" + deviceInterface.IsEnabled.ToString();

            string txt = id + " is \n" + name + "\n" + isEnabled;
            System.Diagnostics.Debug.WriteLine(txt);
        }

        /// <summary>
        /// The setters are internal, so code outside this assembly can read entries but not change
        /// them.
        /// </summary>
        public class LEConnectedDeviceInfo
        {
            public string Id { get; internal set; } = string.Empty;
            public string Address { get; internal set; } = string.Empty;

            public string Name { get; internal set; } = string.Empty;

            public override string ToString()
            {
                // Example: Name "Sensor" and Address "11:22:33:44:55:66" give "Sensor,
                // 11:22:33:44:55:66".
                return Name + ", " + Address;
            }

        }

        public enum BluetoothLEDeviceConnectionStatus
        {
            Disconnected,
            Connected,
            Updated
        }

        public delegate void OnLEDeviceConnectionStatusChangedHandle(BluetoothLEDeviceConnectionWatcher watcher, LEConnectedDeviceInfo deviceInfo, BluetoothLEDeviceConnectionStatus connectionStatus);

    }
}
