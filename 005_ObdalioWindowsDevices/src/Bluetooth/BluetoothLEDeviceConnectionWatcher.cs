/*
 * Keeps a list of Bluetooth LE devices that are currently connected, using a WinRT DeviceWatcher
 * filtered to connected LE devices. Added events record each device's Id, its MAC derived from the
 * Id, and its name. The first recorded device becomes FirstConnectedDeviceInfo and drives
 * IsConnected, which raises OnConnectionStatusChanged on each change. Removed and Stopped events
 * prune or clear the list and reset the connection state. Subscribe to the event before calling
 * Start so the first connection is reported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Versioning;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;

namespace Obdalio.Windows.Devices.Bluetooth
{
    [SupportedOSPlatform("Windows10.0.10586.0")]
    public class BluetoothLEDeviceConnectionWatcher
    {
        /// <summary>
        /// The watcher is created once in the constructor, and Start and Stop reuse it.
        /// </summary>
        private DeviceWatcher _Watcher;

        public delegate void OnConnectionStatusChangedHandle(BluetoothLEDeviceConnectionWatcher watcher, bool isConnect);
        /// <summary>
        /// 蓝牙设备连接状态发生变化
        /// </summary>
        public event OnConnectionStatusChangedHandle? OnConnectionStatusChanged = null;

        public bool IsConnected
        {
            get => _IsConnected;
            private set
            {
                // The event is raised only on transitions, not on every assignment.
                if (_IsConnected == value) { return; }
                _IsConnected = value;
                OnConnectionStatusChanged?.Invoke(this, _IsConnected);
            }
        }
        private bool _IsConnected = false;
        /// <summary>
        /// Entries are identified by DeviceInformation.Id; FindConnectedDeviceInfo searches the
        /// list linearly.
        /// </summary>
        private List<LEConnectedDeviceInfo> _DeviceInfoList = new List<LEConnectedDeviceInfo>();
        private bool _IsEnumerationComplete = false;

        /// <summary>
        /// 包含了蓝牙设备的名字，MAC地址，Windows.Device.DeviceInformation.Id 信息
        /// </summary>
        public LEConnectedDeviceInfo? FirstConnectedDeviceInfo { get; private set; }

        public BluetoothLEDeviceConnectionWatcher()
        {
            //Restrict the search to Bluetooth LE device
            string selector = BluetoothLEDevice.GetDeviceSelectorFromConnectionStatus(BluetoothConnectionStatus.Connected);


            _Watcher = DeviceInformation.CreateWatcher(selector);
            // Handlers are attached before Start can run, so no notification arrives unhandled.
            _Watcher.Added += Watcher_Added;
            _Watcher.Updated += Watcher_Updated;
            _Watcher.Removed += Watcher_Removed;
            _Watcher.Stopped += Watcher_Stopped;
            _Watcher.EnumerationCompleted += Watcher_EnumerationCompleted;
        }

        public void Start()
        {
            try
            {
                // DeviceWatcher.Start throws if the watcher is not in a startable state, for
                // example when it is already started; the empty catch turns that into a no-op.
                _Watcher.Start();
            }
            catch { }
        }

        public void Stop()
        {
            try
            {
                _Watcher.Stop();
            }
            catch { }
        }


        #region private methods

        /// <summary>
        /// Find the BLE device by the connection watcher
        /// </summary>
        /// <param name="id">Windows.Devices.Enumeration.DeviceInformation.Id</param>
        private LEConnectedDeviceInfo? FindConnectedDeviceInfo(string id)
        {
            // Null or empty ids never match an entry.
            if (!string.IsNullOrEmpty(id))
            {
                foreach (LEConnectedDeviceInfo deviceInfo in _DeviceInfoList)
                {
                    if (string.Equals(id, deviceInfo.Id)) return deviceInfo;
                }
            }
            return null;
        }

        private async void Watcher_Added(DeviceWatcher sender, DeviceInformation? deviceInfo)
        {
            if (deviceInfo == null) return;
            // A repeated Added event for a known Id is ignored.
            if (FindConnectedDeviceInfo(deviceInfo.Id) == null)
            {
                string macAddress = Bluetooth.GetMACFromBLEDeviceId(deviceInfo.Id);
                string name = deviceInfo.Name;
                // An empty name is filled by opening the device; if FromIdAsync yields null, the
                // name stays empty.
                if (string.IsNullOrEmpty(name))
                {
                    //连接才会读 如果后续用户查询获取不到就需要手动连接
                    BluetoothLEDevice bleDevice = await BluetoothLEDevice.FromIdAsync(deviceInfo.Id);
                    name = bleDevice?.Name ?? string.Empty;
                }
                this._DeviceInfoList.Add(new LEConnectedDeviceInfo { Id = deviceInfo.Id, Address = macAddress, Name = name });

                //初始化的时候只拿第一个设备的信息
                if (FirstConnectedDeviceInfo == null && _DeviceInfoList.Count > 0)
                {
                    FirstConnectedDeviceInfo = _DeviceInfoList[0];
                    IsConnected = true;
                }
            }
        }

        private async void Watcher_Updated(DeviceWatcher sender, DeviceInformationUpdate devUpdate)
        {
            //通过Id查找已登记的DeviceInfo
            var deviceInfo = FindConnectedDeviceInfo(devUpdate.Id);
            // Updates for ids never recorded are ignored.
            if (deviceInfo != null)
            {
                //更新信息
                var macAddress = Bluetooth.GetMACFromBLEDeviceId(devUpdate.Id);
                deviceInfo.Address = macAddress;
                var bleDevice = await BluetoothLEDevice.FromIdAsync(devUpdate.Id);
                // The previous name is kept when the device cannot be opened.
                deviceInfo.Name = bleDevice?.Name ?? deviceInfo.Name;
            }
        }

        private void Watcher_EnumerationCompleted(DeviceWatcher sender, object args)
        {
            //设备枚举已完成
            _IsEnumerationComplete = true;
        }

        private void Watcher_Stopped(DeviceWatcher sender, Object args)
        {
            // A stop resets all state, so the next Start rebuilds the list from an empty state.
            _IsEnumerationComplete = false;
            _DeviceInfoList.Clear();
            FirstConnectedDeviceInfo = null;
            IsConnected = false;
        }

        private void Watcher_Removed(DeviceWatcher sender, DeviceInformationUpdate devUpdate)
        {
            // Removing the first device clears the connection state even while other devices
            // remain in the list; it is restored only by a later Added event.
            if (FirstConnectedDeviceInfo != null && devUpdate.Id == FirstConnectedDeviceInfo.Id)
            {
                FirstConnectedDeviceInfo = null;
                IsConnected = false;
            }
            var deviceInfo = FindConnectedDeviceInfo(devUpdate.Id);
            if (deviceInfo != null)
            {
                _DeviceInfoList.Remove(deviceInfo);
            }
        }


        private async void DebugOutputDeviceInformation(string descrptionText, DeviceInformation deviceInterface)
        {
            Debug.WriteLine("----------------------------------------------");
            Debug.WriteLine(descrptionText);
            string id = "Id:" + deviceInterface.Id;
            string name = "Name: " + deviceInterface.Name;
            string isEnabled = "IsEnabled:" + deviceInterface.IsEnabled.ToString();

            string consoleText = id + " is \n" + name + "\n" + isEnabled;
            Debug.WriteLine(consoleText);
        }
        #endregion

        /// <summary>
        /// The setters are internal, so only this assembly fills in device details.
        /// </summary>
        public class LEConnectedDeviceInfo
        {
            public string Id { get; internal set; } = string.Empty;
            public string Address { get; internal set; } = string.Empty;
            public string Name { get; internal set; } = string.Empty;
        }
    }
}
