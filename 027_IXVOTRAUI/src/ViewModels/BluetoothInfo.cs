/*
 * Holds one Bluetooth device's address, its connection flag, a corner-radius string and an
 * offline-separator flag as bindable properties. Each setter goes through SetProperty, which
 * stores the value and raises change notification only when the new value differs, so bound views
 * refresh only on real changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace IXVOTRA.UI.ViewModels
{
    public class BluetoothInfo:ObservableObject
    {
        private string _MAC=string.Empty;
        private bool _IsConnected;
        private string _StrCornerRadius= string.Empty;
        /// <summary>
        /// Starts true, so a new item shows the offline separator until a caller clears it.
        /// </summary>
        private bool _IsShowSplitOffline=true;
        public string MAC
        {
            get => _MAC;
            set
            {
                SetProperty(ref _MAC, value);
            }
        }

        public bool IsConnected
        {
            get => _IsConnected;
            set
            {
                SetProperty(ref _IsConnected, value);
            }
        }

        public string StrCornerRadius
        {
            get => _StrCornerRadius;
            set
            {
                SetProperty(ref _StrCornerRadius, value);
            }
        }
        public bool IsShowSplitOffline
        {
            get => _IsShowSplitOffline;
            set
            {
                SetProperty(ref _IsShowSplitOffline, value);
            }
        }
    }
}
