/*
 * Edits the Wi-Fi adapter's IP settings: DHCP on or off, address, subnet mask and gateway. Values
 * come from the communication API's current Wi-Fi snapshot when one exists. Otherwise a wait
 * indicator stays on until the WifiReceivedChanged event delivers the first data. The view model
 * subscribes to that event in both constructor branches and unsubscribes in GoBack and GoHomepage.
 * Save sends the fields on a worker task, with IsWait on while it runs, and reports success or
 * failure in a dialog.
 */
using Configuration;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using System.Threading.Tasks;
using Obdalio.Log;

namespace IXVOTRA.UI.ViewModels
{
    public class WifiAdvancedViewModel : WindowViewModelBase
    {
        #region Property


        private bool _IsSelectedDHCP;

        public bool IsSelectedDHCP
        {
            get { return _IsSelectedDHCP; }
            set { SetProperty(ref _IsSelectedDHCP, value, nameof(IsSelectedDHCP)); }
        }

        private string _IPAddress = "0.0.0.0";

        public string IPAddress
        {
            get { return _IPAddress; }
            set { SetProperty(ref _IPAddress, value, nameof(IPAddress)); }
        }

        private string _SubnetMask = "0.0.0.0";

        public string SubnetMask
        {
            get { return _SubnetMask; }
            set { SetProperty(ref _SubnetMask, value, nameof(SubnetMask)); }
        }

        private string _GateWay = "0.0.0.0";

        public string GateWay
        {
            get { return _GateWay; }
            set { SetProperty(ref _GateWay, value, nameof(GateWay)); }
        }

        /// <summary>
        /// Holds the WLAN interface GUID taken from the Wi-Fi data, and its setter raises no change
        /// notice. A null value together with IsWait means no data has arrived yet.
        /// </summary>
        private string _AdapterName;

        public string AdapterName
        {
            get { return _AdapterName; }
            set
            {
                _AdapterName = value;
            }
        }

        private bool _IsWait = false;
        /// <summary>
        /// 等待网卡信息
        /// </summary>
        public bool IsWait
        {
            get { return _IsWait; }
            set { SetProperty(ref _IsWait, value, nameof(IsWait)); }
        }

        #endregion

        #region Command

        public IRelayCommand SelectedDHCPCommand { get; private set; }

        public IRelayCommand SetIPAddressCommand { get; private set; }

        public IRelayCommand SetSubnetMaskCommand { get; private set; }

        public IRelayCommand SetGateWayCommand { get; private set; }

        #endregion

        #region Ctor/Dtor

        public WifiAdvancedViewModel() : base()
        {
            SelectedDHCPCommand = new RelayCommand(SelectedDHCP);
            SetIPAddressCommand = new RelayCommand(SetIPAddress);
            SetSubnetMaskCommand = new RelayCommand(SetSubnetMask);
            SetGateWayCommand = new RelayCommand(SetGateWay);

            // With no Wi-Fi data the wait indicator stays on until the first update fills the fields.
            if (IXVOTRA.NngClient.API.CommunicationAPI.Wifi == null || IXVOTRA.NngClient.API.CommunicationAPI.Wifi.Ethernet == null)
            {
                IsWait = true;
                LogHelper.Warn("CommunicationAPI.Wifi Error");
                IXVOTRA.NngClient.API.CommunicationAPI.WifiReceivedChanged += CommunicationAPI_WifiReceivedChanged;
            }
            else
            {
                var etherNet = NngClient.API.CommunicationAPI.Wifi;
                if (etherNet?.Ethernet != null)
                {
                    AdapterName = etherNet.WlanInterfaceGuid;
                    // With DHCP on, the DHCP-assigned values are shown; otherwise the statically
                    // configured ones are shown.
                    if (etherNet.Ethernet.DhcpEnabled)
                    {
                        this.IsSelectedDHCP = etherNet.Ethernet.DhcpEnabled;
                        this.IPAddress = etherNet.Ethernet.DhcpIpAddress;
                        this.SubnetMask = etherNet.Ethernet.DhcpSubnetMask;
                        this.GateWay = etherNet.Ethernet.DhcpGateway;
                    }
                    else
                    {
                        this.IsSelectedDHCP = etherNet.Ethernet.DhcpEnabled;
                        this.IPAddress = etherNet.Ethernet.IpAddress;
                        this.SubnetMask = etherNet.Ethernet.SubnetMask;
                        this.GateWay = etherNet.Ethernet.Gateway;
                    }
                }
                // Subscribed in this branch too, so later DHCP updates still reach the fields.
                IXVOTRA.NngClient.API.CommunicationAPI.WifiReceivedChanged += CommunicationAPI_WifiReceivedChanged;
            }
        }


        #endregion

        #region Event


        /// <summary>
        /// Handles each new Wi-Fi snapshot. After the first fill, fields are refreshed only when
        /// both the received data and the current choice are DHCP. This keeps static values the
        /// user is entering from being overwritten.
        /// </summary>
        private void CommunicationAPI_WifiReceivedChanged(NngWifi wifi)
        {
            if (wifi?.Ethernet != null)
            {
                // Computed before AdapterName is assigned below, because assigning it would make
                // this test false.
                bool isFirstData = AdapterName == null && IsWait;
                // Every snapshot that has Ethernet data replaces the adapter GUID, even when the
                // fields are not refreshed.
                AdapterName = wifi.WlanInterfaceGuid;
                // The first data received while waiting fills all fields and ends the wait.
                if (isFirstData)
                {
                    this.IsSelectedDHCP = wifi.Ethernet.DhcpEnabled;
                    this.IPAddress = IsSelectedDHCP ? wifi.Ethernet.DhcpIpAddress : wifi.Ethernet.IpAddress;
                    this.SubnetMask = IsSelectedDHCP ? wifi.Ethernet.DhcpSubnetMask : wifi.Ethernet.SubnetMask;
                    this.GateWay = IsSelectedDHCP ? wifi.Ethernet.DhcpGateway : wifi.Ethernet.Gateway;
                    IsWait = false;
                }
                else if (wifi.Ethernet.DhcpEnabled && this.IsSelectedDHCP)
                {
                    this.IsSelectedDHCP = wifi.Ethernet.DhcpEnabled;
                    this.IPAddress = wifi.Ethernet.DhcpIpAddress;
                    this.SubnetMask = wifi.Ethernet.DhcpSubnetMask;
                    this.GateWay = wifi.Ethernet.DhcpGateway;
                }
            }
        }

        #endregion

        #region PrivateMethod

        /// <summary>
        /// Refills the fields from the latest snapshot to match the DHCP choice in IsSelectedDHCP:
        /// DHCP values when it is true and static values otherwise. It does nothing when no
        /// snapshot exists or when the snapshot's adapter name differs from AdapterName.
        /// </summary>
        public void SelectedDHCP()
        {
            // Wi-Fi may not have been received yet.
            var etherNet = NngClient.API.CommunicationAPI.Wifi?.Ethernet;
            if (etherNet != null && etherNet.AdapterName == AdapterName)
            {
                if (IsSelectedDHCP)
                {
                    this.IPAddress = etherNet.DhcpIpAddress;
                    this.SubnetMask = etherNet.DhcpSubnetMask;
                    this.GateWay = etherNet.DhcpGateway;
                }
                else
                {
                    this.IPAddress = etherNet.IpAddress;
                    this.SubnetMask = etherNet.SubnetMask;
                    this.GateWay = etherNet.Gateway;
                }
            }
        }

        private void SetIPAddress()
        {
            var languageResource = Configuration.LanguageHelper.LanguageResource;
            Framework.DigitalKeyboard dialog = new Framework.DigitalKeyboard(languageResource["LAN_IPAddress"].ToString(), this.IPAddress);

            // The typed text replaces IPAddress only when the keypad returns true; cancelling
            // keeps the old value.
            if (dialog.ShowDialog() == true)
            {
                this.IPAddress = dialog.ReturnValue;
            }
        }

        private void SetSubnetMask()
        {
            var languageResource = Configuration.LanguageHelper.LanguageResource;
            Framework.DigitalKeyboard Dialog = new Framework.DigitalKeyboard(languageResource["LAN_Netmask"].ToString(), this.SubnetMask);

            // As with the address, cancelling the keypad keeps the old mask.
            if (Dialog.ShowDialog() == true)
            {
                this.SubnetMask = Dialog.ReturnValue;
            }
        }

        private void SetGateWay()
        {
            var languageResource = Configuration.LanguageHelper.LanguageResource;
            Framework.DigitalKeyboard dialog = new Framework.DigitalKeyboard(languageResource["LAN_Gateway"].ToString(), this.GateWay);
            // As with the address, cancelling the keypad keeps the old gateway.
            if (dialog.ShowDialog() == true)
            {
                this.GateWay = dialog.ReturnValue;
            }
        }

        /// <summary>
        /// Declared async void so the UI thread stays free while SetWlanEthernet runs on a worker
        /// task. IsWait is raised before the call and cleared after it, so the wait indicator
        /// covers the call.
        /// </summary>
        public override async void Save()
        {
            NngSetEthernet paras = new NngSetEthernet();
            // Carries the WLAN GUID received earlier; if no data has arrived yet it is still null.
            paras.AdapterName = this.AdapterName;
            paras.IsSelectedDHCP = IsSelectedDHCP;
            paras.IPAddress = IPAddress;
            paras.SubnetMask = SubnetMask;
            paras.Gateway = GateWay;

            IsWait = true;
            bool isSucceed = await Task.Run(() =>
            {
                return IXVOTRA.NngClient.API.CommunicationAPI.SetWlanEthernet(paras);
            });
            IsWait = false;
            if (isSucceed)
            {
                var languageResource = Configuration.LanguageHelper.LanguageResource;
                Framework.InformationDialog dialog = new Framework.InformationDialog(languageResource["LAN_Tip"],
                    CombineMultiLanguage(new List<string> { languageResource["LAN_Save"], languageResource["LAN_Successful"] }), true);
                dialog.ShowDialog();
            }
            else
            {
                IsWait = false;
                var languageResource = Configuration.LanguageHelper.LanguageResource;
                Framework.InformationDialog dialog = new Framework.InformationDialog(languageResource["LAN_Tip"], 
                    CombineMultiLanguage(new List<string> { languageResource["LAN_Save"], languageResource["LAN_Failed"] }));
                dialog.ShowDialog();
            }
        }

        public override void GoBack()
        {
            // The event is reached through the API type, so the handler stays attached after the
            // window closes unless it is removed here.
            IXVOTRA.NngClient.API.CommunicationAPI.WifiReceivedChanged -= CommunicationAPI_WifiReceivedChanged;
            RaiseCloseRequest(true);
        }

        public override void GoHomepage()
        {
            // Removed on the home path for the same reason as in GoBack.
            IXVOTRA.NngClient.API.CommunicationAPI.WifiReceivedChanged -= CommunicationAPI_WifiReceivedChanged;
            base.GoHomepage();
        }

        #endregion
    }
}
