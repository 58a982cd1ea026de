/*
 * Keeps process-wide Bluetooth state in static members, which the static constructor sets up
 * through Initialize. Initialize fetches the default adapter and its radio, hooks radio state
 * changes, and then creates and starts one adapter watcher and one LE connection watcher.
 * Initialize is async void, so the static constructor returns at its first pending await, and the
 * adapter, radio, watchers and IsOnline can still be unset just after first use. Later adapter
 * online changes fetch the adapter and radio again and are passed on through
 * OnAdapterOnlineStatusChanged. Radio changes are checked against the last seen state before
 * OnRadioStateChanged fires.
 */
using System;
using System.Runtime.Versioning;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using Windows.Devices.Radios;
using Obdalio.OS.USB;

namespace Obdalio.Windows.Devices.Bluetooths
{
    [SupportedOSPlatform("Windows10.0.15086.0")]
    public class Bluetooth
    {
        /// <summary>
        /// Last radio state seen, used to drop repeated StateChanged callbacks that carry the same
        /// state; it is reset from Radio.State each time a radio is fetched.
        /// </summary>
        static RadioState s_LastRadioState = RadioState.Unknown;
        public static bool IsOnline { get; private set; } = false;

        /// <summary>
        /// Holds the all-F value until Initialize replaces it with the result of
        /// GetBroadcastMACAddressFromNetCard.
        /// </summary>
        public static string BroadcastMACAddress = "FF:FF:FF:FF:FF:FF";

        public static BluetoothAdapter DefaultAdpater { get; private set; }

        /// <summary>
        /// Returns null until Initialize has created the adapter watcher, which happens only after
        /// its awaits finish.
        /// </summary>
        public static UsbBluetoothDevice UsbBluetoothDevice
        {
            get
            {
                if (AdapterWatcher != null)
                    return AdapterWatcher.UsbBluetoothDevice;
                return null;
            }
        }
        public static BluetoothAdapterWatcher AdapterWatcher { get; private set; }
        public static BluetoothLEDeviceConnectionWatcher LEDeviceConnectionWatcher { get; private set; }



        public static event OnAdapterOnlineStatusChangedHandle OnAdapterOnlineStatusChanged = null;
        public static event OnRadioStateChangedHandle OnRadioStateChanged = null;

        public static Radio Radio { get; private set; }

        static Bluetooth()
        {
            Initialize();
        }

        async static void Initialize()
        {
            DefaultAdpater = await BluetoothAdapter.GetDefaultAsync();
            if (DefaultAdpater != null)
            {
                Radio = await DefaultAdpater.GetRadioAsync();
                if (Radio != null)
                {
                    s_LastRadioState = Radio.State;
                    // Removing the handler before adding it leaves at most one subscription of
                    // this handler on the radio.
                    Radio.StateChanged -= Radio_StateChanged;
                    Radio.StateChanged += Radio_StateChanged;
                }

            }

            if (AdapterWatcher == null)
            {
                AdapterWatcher = new BluetoothAdapterWatcher();
                AdapterWatcher.OnBluetoothAdapterOnlineStatusChanged += AdapterWatcher_OnBluetoothAdapterOnlineStatusChanged;
                AdapterWatcher.Start();
            }
            if (LEDeviceConnectionWatcher == null)
            {
                LEDeviceConnectionWatcher = new BluetoothLEDeviceConnectionWatcher();
                LEDeviceConnectionWatcher.Start();
            }
            // The watcher's constructor may already set itself online before this class
            // subscribes, so that first change raises no event here; the state is therefore read
            // directly.
            IsOnline = AdapterWatcher.UsbBluetoothDevice != null;
            BroadcastMACAddress = GetBroadcastMACAddressFromNetCard();
        }
        async static void AdapterWatcher_OnBluetoothAdapterOnlineStatusChanged(BluetoothAdapterWatcher watcher, bool isOnline)
        {
            IsOnline = isOnline;
            if (IsOnline)
            {
                // The radio is fetched again on each online change, so after a remove and re-insert
                // the new adapter's radio replaces the earlier one.
                if (Radio != null)
                    Radio.StateChanged -= Radio_StateChanged;
                {
                    DefaultAdpater = await BluetoothAdapter.GetDefaultAsync();
                    if (DefaultAdpater != null)
                    {
                        Radio = await DefaultAdpater.GetRadioAsync();
                        if (Radio != null)
                        {
                            s_LastRadioState = Radio.State;
                            Radio.StateChanged -= Radio_StateChanged;
                            Radio.StateChanged += Radio_StateChanged;
                        }

                    }
                }
            }

            // Raised for both online and offline; when offline, the adapter passed is whichever
            // one was last fetched, and it may be null.
            OnAdapterOnlineStatusChanged?.Invoke(DefaultAdpater, isOnline);
        }

        private static void Radio_StateChanged(Radio sender, object args)
        {
            // Example: the radio reports On, On, Off; the second On is dropped and only On and Off
            // are forwarded.
            if (!(s_LastRadioState == sender.State))
            {
                s_LastRadioState = sender.State;
                // The bool is true only for RadioState.On, so Off, Disabled and Unknown all give
                // false.
                OnRadioStateChanged?.Invoke(Radio, sender.State == RadioState.On);
            }
        }


        /// <summary>
        /// Returns the text after the last '-', for example "xx-11:22:33:44:55:66" gives
        /// "11:22:33:44:55:66"; a null, empty or dash-free id gives an empty string.
        /// </summary>
        public static string GetMACFromBLEDeviceId(string deviceId)
        {
            if (!string.IsNullOrEmpty(deviceId))
            {

                int pos = deviceId.LastIndexOf('-');
                if (pos != -1)
                {
                    return deviceId.Substring(pos + 1);

                }
            }
            return string.Empty;
        }

        public static string GetBroadcastMACAddressFromNetCard()
        {
            var list = OS.SystemManagement.GetNetCardMACAddressList();
            string mac = "FF:FF:FF:FF:FF:FF";
            // Uses the first entry of the network card list and keeps the all-F fallback when the
            // list is null or empty.
            if ((list != null) && (list.Length > 0))
                mac = list[0];
            return mac;
        }

        public delegate void OnAdapterOnlineStatusChangedHandle(BluetoothAdapter adapter, bool isOnline);
        public delegate void OnRadioStateChangedHandle(Radio radio, bool isOn);

    }
}
