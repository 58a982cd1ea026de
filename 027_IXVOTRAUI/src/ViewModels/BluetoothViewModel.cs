/*
 * Mirrors the device's Bluetooth state into bindable properties by polling
 * CommunicationAPI.NngBluetooth on a thread-pool timer, and exposes two commands: one asks the
 * backend to switch Bluetooth on or off, the other confirms a disconnect. Each poll copies the
 * switch, name, MAC and connection flags. It then rebuilds DeviceInfoList on the UI dispatcher and
 * marks the first and last rows so the list draws as one rounded block. The timer starts in the
 * constructor and keeps re-arming itself until OnClosed disposes it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using Obdalio.DotNetEx;

namespace IXVOTRA.UI.ViewModels
{
    public class BluetoothViewModel : WindowViewModelMainBase
    {
        private bool _IsOpenBluetooth;
        private string _BluetoothName = string.Empty;
        private string _BluetoothMAC = string.Empty;
        private bool _IsConnected;
        private ObservableCollection<DeviceInfo> _DeviceInfoList = new ObservableCollection<DeviceInfo>();

        public bool IsOpenBluetooth
        {
            get => _IsOpenBluetooth;
            set => SetProperty(ref _IsOpenBluetooth, value);
        }

        public string BluetoothName
        {
            get => _BluetoothName;
            set => SetProperty(ref _BluetoothName, value);
        }

        public string BluetoothMAC
        {
            get => _BluetoothMAC;
            set => SetProperty(ref _BluetoothMAC, value);
        }

        public bool IsConnected
        {
            get => _IsConnected;
            set => SetProperty(ref _IsConnected, value);
        }

        public ObservableCollection<DeviceInfo> DeviceInfoList
        {
            get => _DeviceInfoList;
            set => SetProperty(ref _DeviceInfoList, value);
        }

        private Timer _BluetoothTimer;
        private int _BluetoothInterval = 500;//500ms刷新一次
        public IRelayCommand OpenBluetoothCommand { get; private set; }
        public IRelayCommand ConnectBluetoothCommand { get; private set; }

        public BluetoothViewModel()
        {
            OpenBluetoothCommand = new RelayCommand(OpenBluetooth);
            ConnectBluetoothCommand = new RelayCommand(ConnectBluetooth);

            // Created disarmed, then fired once straight away with no period. RefreshBluetoothData
            // re-arms it at the end of each run, so the 500 ms is counted from the end of one poll
            // and two polls can never overlap.
            _BluetoothTimer = new Timer(RefreshBluetoothData, null, Timeout.Infinite, Timeout.Infinite);
            _BluetoothTimer.Change(TimeSpan.Zero, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// 刷新蓝牙连接设备
        /// </summary>
        private void RefreshBluetoothData(object state)
        {
            // With no bluetooth object, the properties and the list keep their previous values and
            // only the timer is re-armed.
            NngBluetooth? bluetooth = CommunicationAPI.NngBluetooth;
            if (bluetooth != null)
            {
                // These setters run on the timer's thread-pool thread; only the collection edits
                // below are marshalled to the UI thread.
                IsOpenBluetooth = bluetooth.IsTurnON;
                BluetoothName = bluetooth.Name;
                BluetoothMAC = bluetooth.MAC;

                IsConnected = bluetooth.IsConnected;
                
                if (bluetooth.ConnectedDevices.Count > 0)
                {
                    // Invoke blocks the timer thread until the UI thread has rebuilt the list, so
                    // the collection bound to the view changes only on that thread. The list is
                    // cleared and refilled on every poll, even when the devices have not changed.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // 刷新蓝牙连接设备集合
                        DeviceInfoList.Clear();
                        for (int i = 0; i < bluetooth.ConnectedDevices.Count; i++)
                        {
                            DeviceInfoList.Add(new DeviceInfo()
                            {
                                DeviceName = bluetooth.ConnectedDevices[i].Name,
                                DeviceMAC = bluetooth.ConnectedDevices[i].MacAddress,
                            });
                        }
                        // Corner radii use WPF order: top-left, top-right, bottom-right,
                        // bottom-left. With three devices, row 0 gets "4,4,0,0" and row 2 gets
                        // "0,0,4,4" and hides its separator. Row 1 keeps an empty radius and shows
                        // its separator. A single row is rounded on every corner and shows no
                        // separator.
                        if (DeviceInfoList.Count == 1)
                        {
                            DeviceInfoList[0].StrCornerRadius = "4,4,4,4";
                            DeviceInfoList[0].IsShowSplitOffline = false;
                        }
                        else if (DeviceInfoList.Count > 1)
                        {
                            DeviceInfoList[0].StrCornerRadius = "4,4,0,0";
                            DeviceInfoList[DeviceInfoList.Count - 1].StrCornerRadius = "0,0,4,4";
                            DeviceInfoList[DeviceInfoList.Count - 1].IsShowSplitOffline = false;
                        }
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DeviceInfoList.Clear();
                    });
                }
            }
            // Schedules one more shot after the interval. Once OnClosed has disposed the timer,
            // Change throws ObjectDisposedException; it is swallowed, so the last poll simply
            // ends.
            try
            {
                _BluetoothTimer.Change(_BluetoothInterval, Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void OpenBluetooth()
        {
            // Requests the opposite of the state shown now. The switch on screen only changes when
            // a later poll reads IsTurnON.
            var result = CommunicationAPI.SetBluetoothSwitch(!IsOpenBluetooth);
            if (!result)
            {
                var languageModel = LanguageHelper.LanguageResource;
                // On failure, shows a tip whose message joins the localized setting and failed
                // texts.
                InformationDialog information = new InformationDialog(languageModel["LAN_Tip"], CombineMultiLanguage(new List<string>() { languageModel["LAN_Setting"], languageModel["LAN_Failed"] }), false);
                information.ShowDialog();
            }
        }

        private void ConnectBluetooth()
        {
            // Acts only while a connection is shown. A confirm clears just this view model's
            // IsConnected flag, and the next poll sets it again from the bluetooth object.
            if (!IsConnected) return;
            var languageModel = LanguageHelper.LanguageResource;
            QuestionDialog dialog = new QuestionDialog(languageModel["LAN_Tip"], languageModel["LAN_DoYouWantToDisconnectTheConnectedDevice"], "", "");
            if (dialog.ShowDialog().Value)
            {
                IsConnected = false;
            }
        }

        private void SaveData()
        {
        }

        public override void GoBack()
        {
            SaveData();
            // Closes the window with a true result instead of calling the base GoBack.
            RaiseCloseRequest(true);
        }

        public override void GoHomepage()
        {
            SaveData();
            base.GoHomepage();
        }

        public override void OnClosed(EventArgs e)
        {
            // Stops polling. A callback that is already running still finishes and ends at the
            // swallowed ObjectDisposedException when it tries to re-arm.
            _BluetoothTimer.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Bindable row for one connected device in DeviceInfoList.
        /// </summary>
        public class DeviceInfo : ObservableObject
        {
            private string _DeviceName = string.Empty;
            public string DeviceName
            {
                get => _DeviceName;
                set => SetProperty(ref _DeviceName, value);
            }
            private string _DeviceMAC = string.Empty;
            public string DeviceMAC
            {
                get => _DeviceMAC;
                set => SetProperty(ref _DeviceMAC, value);
            }

            private bool _IsConnected;
            public bool IsConnected
            {
                get => _IsConnected;
                set => SetProperty(ref _IsConnected, value);
            }
            private string _StrCornerRadius = string.Empty;
            public string StrCornerRadius
            {
                get => _StrCornerRadius;
                set => SetProperty(ref _StrCornerRadius, value);
            }

            /// <summary>
            /// Starts true, so each row shows its separator unless the poll turns it off for the
            /// last row.
            /// </summary>
            private bool _IsShowSplitOffline = true;
            public bool IsShowSplitOffline
            {
                get => _IsShowSplitOffline;
                set => SetProperty(ref _IsShowSplitOffline, value);
            }
        }
    }
}
