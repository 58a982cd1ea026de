/*
 * Tracks whether a USB Bluetooth device is attached. It checks once when constructed, and after
 * Start it follows insert and remove notifications from the shared UsbDeviceWatcher instance.
 * Every change goes through the IsOnline setter, which raises the event only when the value really
 * changes.
 */
using Obdalio.OS.USB;

namespace Obdalio.Windows.Devices.Bluetooths
{
    public class BluetoothAdapterWatcher
    {
        bool _IsOnline;
        public UsbBluetoothDevice UsbBluetoothDevice { get; private set; }

        public event OnBluetoothAdapterOnlineStatusChangedHandle OnBluetoothAdapterOnlineStatusChanged = null;

        public bool IsOnline
        {
            get => _IsOnline;
            private set
            {
                // Filters out repeat values, so setting true while already online raises nothing.
                if (!(_IsOnline == value))
                {
                    _IsOnline = value;
                    TriggerOnBluetoothAdapterOnlineStatusChanged(value);
                }
            }
        }
        public BluetoothAdapterWatcher()
        {
            // The event can fire here before any handler exists, so subscribers must read IsOnline
            // or UsbBluetoothDevice to learn the starting state.
            UsbBluetoothDevice = UsbBluetoothDevice.GetAttachedBluetoothDeviceByDescr(null);
            if (UsbBluetoothDevice != null)
                IsOnline = true;  // bluetooth on
        }
        public void Start()
        {
            // Unsubscribing first means a repeated Start still leaves one subscription per event.
            UsbDeviceWatcher.Instance.OnUsbDeviceInserted -= UsbWatcher_OnUsbDeviceInserted;
            UsbDeviceWatcher.Instance.OnUsbDeviceInserted += UsbWatcher_OnUsbDeviceInserted;

            UsbDeviceWatcher.Instance.OnUsbDeviceRemoved -= UsbWatcher_OnUsbDeviceRemoved;
            UsbDeviceWatcher.Instance.OnUsbDeviceRemoved += UsbWatcher_OnUsbDeviceRemoved;
        }
        public void Stop()
        {
            UsbDeviceWatcher.Instance.OnUsbDeviceInserted -= UsbWatcher_OnUsbDeviceInserted;
            UsbDeviceWatcher.Instance.OnUsbDeviceRemoved -= UsbWatcher_OnUsbDeviceRemoved;
        }
        private void UsbWatcher_OnUsbDeviceRemoved(object sender, UsbDeviceWatcher.UsbDeviceStatusChangedEventArgs e)
        {
            // Only the removal of the tracked device counts; removals of any other USB device are
            // ignored.
            if ((UsbBluetoothDevice != null) && (UsbBluetoothDevice.DeviceId == e.DeviceID))
            {
                UsbBluetoothDevice = null;
                IsOnline = false;
            }
        }

        private void UsbWatcher_OnUsbDeviceInserted(object sender, UsbDeviceWatcher.UsbDeviceStatusChangedEventArgs e)
        {
            // Any inserted Bluetooth device replaces the tracked one; if the watcher was already
            // online, no event fires even though the device changed.
            UsbBluetoothDevice device = UsbBluetoothDevice.GetAttachedBluetoothDeviceByDeviceID(e.DeviceID);
            if (device != null)
            {
                UsbBluetoothDevice = device;
                IsOnline = true;
            }

        }

        void TriggerOnBluetoothAdapterOnlineStatusChanged(bool isOnline)
        {
            OnBluetoothAdapterOnlineStatusChanged?.Invoke(this, isOnline);
        }

        public delegate void OnBluetoothAdapterOnlineStatusChangedHandle(BluetoothAdapterWatcher watcher, bool isOnline);

    }
}
