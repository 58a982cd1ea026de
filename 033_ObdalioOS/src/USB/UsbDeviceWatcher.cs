/*
 * Turns WMI creation and deletion events for USB Plug and Play devices into two .NET events on one
 * shared instance. The constructor builds one watcher per event class. Each watcher's callback
 * takes the device id from the event's target instance and invokes the matching public event.
 * Watching starts when the class is first used.
 */
using System;
using System.Management;

namespace Obdalio.OS.USB
{
    /// <summary>
    /// Raises an event when a USB device is plugged in or pulled out (WMI device events); where
    /// WMI events are not available it raises none.
    /// </summary>
    public class UsbDeviceWatcher
    {
        public static UsbDeviceWatcher Instance { get; } = new UsbDeviceWatcher();

        public event EventHandler<UsbDeviceStatusChangedEventArgs> OnUsbDeviceInserted;
        public event EventHandler<UsbDeviceStatusChangedEventArgs> OnUsbDeviceRemoved;

        readonly ManagementEventWatcher _InsertedWatcher;
        readonly ManagementEventWatcher _RemovedWatcher;

        UsbDeviceWatcher()
        {
            // The lambdas read the event field only when an event arrives, so handlers added after
            // construction still receive it.
            _InsertedWatcher = Watch("__InstanceCreationEvent", e => OnUsbDeviceInserted?.Invoke(this, e));
            _RemovedWatcher = Watch("__InstanceDeletionEvent", e => OnUsbDeviceRemoved?.Invoke(this, e));
        }

        static ManagementEventWatcher Watch(string eventClass, Action<UsbDeviceStatusChangedEventArgs> raise)
        {
            try
            {
                // WITHIN 2 lets WMI poll every two seconds, so an event can come up to about that
                // late. LIKE 'USB%' keeps only devices enumerated under USB.
                var watcher = new ManagementEventWatcher(new WqlEventQuery(
                    $"SELECT * FROM {eventClass} WITHIN 2 WHERE TargetInstance ISA 'Win32_PnPEntity' AND TargetInstance.DeviceID LIKE 'USB%'"));
                watcher.EventArrived += (s, e) =>
                {
                    var device = (ManagementBaseObject)e.NewEvent["TargetInstance"];
                    raise(new UsbDeviceStatusChangedEventArgs(device?["DeviceID"]?.ToString() ?? string.Empty));
                };
                watcher.Start();
                return watcher;
            }
            catch (Exception)
            {
                // The field then stays null, and that kind of event is never raised.
                return null;
            }
        }

        public class UsbDeviceStatusChangedEventArgs : EventArgs
        {
            /// <summary>
            /// PnP device id, e.g. USB\VID_0A12&amp;PID_0001\5&amp;2A3B4C5D&amp;0&amp;1.
            /// </summary>
            public string DeviceID { get; }

            public UsbDeviceStatusChangedEventArgs(string deviceId)
            {
                DeviceID = deviceId;
            }
        }
    }
}
