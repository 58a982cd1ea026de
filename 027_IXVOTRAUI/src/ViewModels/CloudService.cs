/*
 * Backs the cloud-service settings screen. It loads the saved enable flag, group and tenant into a
 * CloudServiceSetting, turns the cloud client on or off through the static ClientWrapper, and
 * writes the settings back through CommunicationAPI when the window closes. RefreshGroup only
 * calls QueryOrg; the group and tenant names are applied later, when a reply comes through
 * RefreshGroupAction to RefreshGroupHandle. Enabling requires Ethernet or Wi-Fi and runs off the
 * UI thread while IsRefresh is true.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.CloudClient;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.Views;
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class CloudServiceViewModel : WindowViewModelMainBase
    {
        private CloudServiceSetting _CloudServiceInfo;
        /// <summary>
        /// SN and ProductID come from the product info and are passed to ClientWrapper.Enable and
        /// the group list window. Both stay empty when the product info or the cloud settings
        /// cannot be read.
        /// </summary>
        private string SN { get; set; } = string.Empty;
        private string ProductID { get; set; } = string.Empty;
        /// <summary>
        /// 判断是否正在刷新
        /// </summary>
        private bool _IsRefresh = false;
        /// <summary>
        /// True while EnableCloudService runs in the background after a toggle.
        /// </summary>
        public bool IsRefresh
        {
            get => _IsRefresh;
            set => SetProperty(ref _IsRefresh, value);
        }

        public CloudServiceSetting CloudServiceInfo
        {
            get => _CloudServiceInfo;
            set => SetProperty(ref _CloudServiceInfo, value);
        }

        public ICommand ChangeEnabledCommand { get; private set; }
        public ICommand CheckGroupListCommand { get; private set; }

        public CloudServiceViewModel()
        {
            ChangeEnabledCommand = new RelayCommand(ChangeEnabled);
            CheckGroupListCommand = new RelayCommand(CheckGroupList);
            //订阅刷新组名的委托
            ClientWrapper.RefreshGroupAction -= RefreshGroupHandle;
            ClientWrapper.RefreshGroupAction += RefreshGroupHandle;

            InitCloudSetting();
        }

        private async void ChangeEnabled()
        {
            var lr = LanguageHelper.LanguageResource;
            // The flag is flipped first so the check below sees the requested state. Switching off
            // is never blocked by the network check.
            CloudServiceInfo.Enable = !CloudServiceInfo.Enable;
            if (!CommunicationAPI.IsEthernetOrWifiConnect && CloudServiceInfo.Enable)
            {
                // Enabling without a network shows a warning and puts the flag back to false
                // without touching the client.
                WarningInfoDialog infoDialog = new WarningInfoDialog(lr["LAN_Warning"], lr["LAN_ConnetNetAndRetry"], true);
                infoDialog.ShowDialog();
                CloudServiceInfo.Enable = false;
                return;
            }
            IsRefresh = true;
            // EnableCloudService runs on the thread pool, and IsRefresh drops back to false only
            // after it has finished.
            await Task.Run(() =>
            {
                EnableCloudService(CloudServiceInfo.Enable);
            });
            IsRefresh=false;
        }

        /// <summary>
        /// 初始化云服务配置
        /// </summary>
        private void InitCloudSetting()
        {
            var cloudService = CommunicationAPI.GetCloudService();

            var productInfo = SystemAPI.GetProductInfo();

            // A fresh object is always assigned, so CloudServiceInfo is never null afterwards. If
            // either read fails, Enable stays false and Group and Tenant stay empty.
            CloudServiceInfo = new CloudServiceSetting();
            if (cloudService != null && productInfo != null)
            {
                SN = productInfo.Host.SN;
                ProductID = productInfo.Host.ProductID;

                CloudServiceInfo.IsConnected = ClientWrapper.IsOnline;
                CloudServiceInfo.Enable = cloudService.Enable;
                CloudServiceInfo.Group = cloudService.GroupName ?? string.Empty;
                CloudServiceInfo.Tenant = cloudService.TenantName ?? string.Empty;

            }
            // Without a network the screen shows the service as off, and OnClosed will then save
            // it as off.
            if (!CommunicationAPI.IsEthernetOrWifiConnect) CloudServiceInfo.Enable = false;
            //如果发布订阅则刷新组名和租户名
            if (ClientWrapper.IsOnline)
            {
                RefreshGroup();
            }
        }
        /// <summary>
        /// 开启关闭云服务
        /// </summary>
        /// <param name="enable"></param>
        private void EnableCloudService(bool enable)
        {
            if (enable)
            {
                //打开服务
                ClientWrapper.Enable(SN, ProductID);
                // IsConnected takes whatever IsOnline reports right after Enable. The group query
                // is sent whether or not the client came online.
                CloudServiceInfo.IsConnected = ClientWrapper.IsOnline;
                //查询组名
                RefreshGroup();
            }
            else
            {
                //关闭客户端
                if (ClientWrapper.IsOnline) ClientWrapper.OffOline();
                CloudServiceInfo.IsConnected = ClientWrapper.IsOnline;
            }
        }
        /// <summary>
        /// 刷新组名和租户名
        /// </summary>
        private void RefreshGroupHandle(MqttSubscribeParm param)
        {
            // Only a reply with the success code changes the names; any other reply leaves Group
            // and Tenant as they were.
            var result = Base.MQResult.Parser.ParseFrom(param.Message);
            if (result != null && result.Code == Base.MQResultCode.ResultSuccess)
            {
                CloudServiceInfo.Group = result.DeviceBindingInfo.OrgName;
                CloudServiceInfo.Tenant = result.DeviceBindingInfo.TenantName;
            }
        }

        /// <summary>
        /// 刷新组名和租户名
        /// </summary>
        private void RefreshGroup()
        {
            ClientWrapper.QueryOrg();
        }

        private void CheckGroupList()
        {
            // Modal. After it closes, the names are queried again when online, so changes made in
            // that window reach this screen.
            CloudGroupListWindow cloudGroupList = new CloudGroupListWindow(SN, CloudServiceInfo.Group, CloudServiceInfo.Tenant);
            cloudGroupList.ShowDialog();
            //如果发布订阅则刷新组名和租户名
            if (ClientWrapper.IsOnline)
            {
                RefreshGroup();
            }
        }

        public override void OnClosed(EventArgs e)
        {
            // Saves the current toggle, group and tenant every time the window closes, whether or
            // not anything changed.
            CommunicationAPI.SetCloudService(new NngCloudService
            {
                Enable = CloudServiceInfo.Enable,
                GroupName = CloudServiceInfo.Group,
                TenantName = CloudServiceInfo.Tenant
            });
            base.OnClosed(e);
        }
    }


    public class CloudServiceSetting : ObservableObject
    {
        private bool _Enable ;
        public bool Enable
        {
            get => _Enable;
            set => SetProperty(ref _Enable, value);
        }
        private bool _IsConnected;
        public bool IsConnected
        {
            get => _IsConnected;
            set
            {
                // ConnectImageSource is set on every assignment, and it stays null until
                // IsConnected is first assigned.
                SetProperty(ref _IsConnected, value);
                ConnectImageSource = _IsConnected ? "CloudServise_Connect_DrawingImage" : "CloudServise_Unconnect_DrawingImage";
            }
        }

        private string _ConnectImageSource;
        public string ConnectImageSource
        {
            get => _ConnectImageSource;
            set => SetProperty(ref _ConnectImageSource, value);
        }
        private string _Group = string.Empty;
        public string Group
        {
            get => _Group;
            set => SetProperty(ref _Group, value);
        }
        private string _Tenant = string.Empty;
        public string Tenant
        {
            get => _Tenant;
            set => SetProperty(ref _Tenant, value);
        }
    }
}
