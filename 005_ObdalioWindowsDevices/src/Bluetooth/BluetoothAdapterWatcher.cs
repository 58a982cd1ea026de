/*
 * Tracks whether a USB Bluetooth adapter is attached: it keeps the current adapter device and an
 * online flag that raises an event whenever the flag changes. The constructor checks for an
 * adapter that is already attached. Start subscribes to the shared UsbDeviceWatcher insert and
 * remove events, and Stop unsubscribes from them. An insertion that resolves to a Bluetooth
 * adapter sets the flag online. A removal sets it offline only if it matches the tracked device.
 */
using Obdalio.OS.USB;

namespace Obdalio.Windows.Devices.Bluetooth
{
    public class BluetoothAdapterWatcher
    {
        public UsbBluetoothDevice? UsbBluetoothDevice { get; private set; }

        private bool _IsOnline = false;

        public bool IsOnline
        {
            get => _IsOnline;
            private set
            {
                // The event fires only on a real transition, so a second adapter inserted while
                // already online raises nothing.
                if (_IsOnline == value) return;
                _IsOnline = value;
                TriggerOnBluetoothAdapterOnlineStatusChanged(value);
            }
        }

        public delegate void OnBluetoothAdapterOnlineStatusChangedHandle(BluetoothAdapterWatcher watcher, bool isOnline);
        public event OnBluetoothAdapterOnlineStatusChangedHandle? OnBluetoothAdapterOnlineStatusChanged = null;

        public BluetoothAdapterWatcher()
        {
            // The cast picks the string-typed overload for the null argument.
            UsbBluetoothDevice = UsbBluetoothDevice.GetAttachedBluetoothDeviceByDescr((string?)null);
            if (UsbBluetoothDevice != null)
            {
                // No handler can be attached while the constructor runs, so this change notifies
                // no one; callers should read IsOnline after construction.
                IsOnline = true;
            }
        }

        public void Start()
        {
            // Removing before adding keeps Start repeatable: calling it twice still leaves one
            // subscription per handler, and removing an unattached handler does nothing.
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

        private void UsbWatcher_OnUsbDeviceRemoved(object? sender, UsbDeviceWatcher.UsbDeviceStatusChangedEventArgs e)
        {
            // Removal of any other USB device leaves the tracked adapter and flag untouched.
            if (UsbBluetoothDevice != null && UsbBluetoothDevice.DeviceId == e.DeviceID)
            {
                UsbBluetoothDevice = null;
                IsOnline = false;
            }

        }

        private void UsbWatcher_OnUsbDeviceInserted(object? sender, UsbDeviceWatcher.UsbDeviceStatusChangedEventArgs e)
        {
            // Any inserted adapter replaces the tracked one, even when one is already tracked; the
            // flag then stays true and no event fires.
            UsbBluetoothDevice? tmp = UsbBluetoothDevice.GetAttachedBluetoothDeviceByDeviceID(e.DeviceID);
            if (tmp != null)
            {
                UsbBluetoothDevice = tmp;
                IsOnline = true;
            }
        }

        /// <summary>
        /// Invokes the OnBluetoothAdapterOnlineStatusChanged
        /// </summary>
        private void TriggerOnBluetoothAdapterOnlineStatusChanged(bool isOnline)
        {
            OnBluetoothAdapterOnlineStatusChanged?.Invoke(this, isOnline);
        }
    }
}
