/*
 * Lets the user view, refresh and unbind the device's cloud group and tenant, and shows a QR code
 * for binding. The constructor stores the values, creates five commands and registers callbacks on
 * ClientWrapper. It then renders the QR code for "/p?Id=" plus the serial number, optionally with
 * a logo in its centre. After construction, group and tenant change only in RefreshGroupHandle,
 * which applies a successful query result; refresh, hiding the QR code and unbinding all send such
 * a query. On close the refresh callback is detached, and the current group and tenant are saved
 * as an enabled cloud service setting.
 */
using Configuration;
using Framework;
using IXVOTRA.CloudClient;
using IXVOTRA.Common;
using IXVOTRA.NngClient.API;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZXing;
using ZXing.Common;

namespace IXVOTRA.UI.ViewModels.Settings.Communication
{
    public class CloudGroupListViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// Used only to build the QR code text.
        /// </summary>
        private string SN { get; set; } = string.Empty;

        private string _CloudGroup;

        public string CloudGroup
        {
            get { return _CloudGroup; }
            set { this.SetProperty(ref _CloudGroup, value); }
        }

        private string _CloudTenant;

        public string CloudTenant
        {
            get { return _CloudTenant; }
            set { this.SetProperty(ref _CloudTenant, value); }
        }

        private bool _IsShowQRcode = false;

        public bool IsShowQRcode
        {
            get { return _IsShowQRcode; }
            set { this.SetProperty(ref _IsShowQRcode, value); }
        }

        /// <summary>
        /// Read only inside InitialQRCode, which runs in the constructor, so setting this in an
        /// object initializer comes too late to affect the image.
        /// </summary>
        public bool IsUselogo { get; set; } = true;

        private ImageSource _QRcodeSource;

        public ImageSource QRcodeSource
        {
            get { return _QRcodeSource; }
            set { this.SetProperty(ref _QRcodeSource, value); }
        }

        public ICommand DeleteGroupCommand { get; private set; }

        public ICommand RefreshCommand { get; private set; }

        public ICommand ShowQRcodeCommand { get; private set; }

        public ICommand ExitCommand { get; private set; }

        public ICommand HideQRcodeCommand { get; private set; }

        /// <summary>
        /// Frees the GDI bitmap handle that Bitmap.GetHbitmap creates in BitmapToImageSource.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Ansi)]
        static extern bool DeleteObject(IntPtr hObject);

        public CloudGroupListViewModel(string sn, string group, string tenant)
        {
            this.SN = sn;
            this.CloudTenant = tenant;
            this.CloudGroup = group;

            DeleteGroupCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(DeleteGroup);
            RefreshCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(RefreshGroup);
            ShowQRcodeCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ShowQRcode);
            HideQRcodeCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(HideQRcode);
            ExitCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(Exit);

            // These two callbacks are assigned outright, so the most recently built instance
            // replaces any earlier one. The refresh callback is combined instead, and removing
            // before adding keeps one copy of this handler.
            ClientWrapper.BindingVerifyAction = BindingVerify;
            ClientWrapper.UnBindAction = UnBindGroupHandle;
            ClientWrapper.RefreshGroupAction -= RefreshGroupHandle;
            ClientWrapper.RefreshGroupAction += RefreshGroupHandle;

            InitialQRCode();
        }

        private void Exit()
        {
            this.RaiseCloseRequest(false);
        }

        private void InitialQRCode()
        {
            string text = "/p?Id=" + this.SN;
            // Requests a 300 by 300 QR code with no quiet-zone margin.
            BarcodeWriterPixelData barcodeWriter = new BarcodeWriterPixelData()
            {
                Format = BarcodeFormat.QR_CODE,              
                Options = new ZXing.Common.EncodingOptions
                {
                    Width = 300,
                    Height = 300,
                    Margin = 0
                }
            };    
            
            var pixelData = barcodeWriter.Write(text);
            // A 32 bpp bitmap uses 4 bytes per pixel, so its stride is width times 4 with no
            // padding, and the raw pixel copy lines up row by row.
            Bitmap bitmap = new Bitmap(pixelData.Width, pixelData.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            var bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            System.Runtime.InteropServices.Marshal.Copy(pixelData.Pixels, 0, bitmapData.Scan0, pixelData.Pixels.Length);
            bitmap.UnlockBits(bitmapData);
            // Without this logo file, or with IsUselogo false, the plain code is shown.
            string dir = ConfigDefine.Path_resources_logo;
            string fileName = "CloudService_link.png";
            string filePath = Path.Combine(dir, fileName);
            if (this.IsUselogo && File.Exists(filePath))
            {
                using (Bitmap logoBitmap = new Bitmap(filePath))
                {
                    if (logoBitmap != null)
                    {
                        // The logo is a square one sixth of the code's width, centred; for a 300
                        // pixel code it is 50 pixels wide and drawn at (125, 125).
                        var width = bitmap.Width / 6;
                        var height = width;
                        using (Graphics g = Graphics.FromImage(bitmap))
                        {
                            g.DrawImage(logoBitmap, (bitmap.Width - width) / 2, (bitmap.Height - width) / 2, width, height);
                        }
                    }
                }
            }

            this.QRcodeSource = BitmapToImageSource(bitmap);
        }

        private ImageSource BitmapToImageSource(Bitmap bitmap)
        {
            // The handle from GetHbitmap is not released by the managed Bitmap, so DeleteObject
            // frees it once the WPF source has been built from it.
            IntPtr hBitmap = bitmap.GetHbitmap();
            ImageSource wpfBitmap = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(hBitmap);
            return wpfBitmap;
        }

        private void HideQRcode()
        {
            this.IsShowQRcode = false;
            this.RefreshGroup();
        }

        private void BindingVerify(MqttSubscribeParm param)
        {
            var deviceLoginConfirm = Base.MQRequest.Parser.ParseFrom(param.Message);
            // Dispatcher.Invoke runs the confirmation on the UI thread and blocks this callback
            // until the user answers; the answer then goes to ConfirmBinding.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var localizationResource = LanguageHelper.LanguageResource;
                QuestionDialog dialog = new QuestionDialog(localizationResource["LAN_Tip"], localizationResource["LAN_bindGroupWarn"], "");
                var result = dialog.ShowDialog().Value;
                ClientWrapper.ConfirmBinding(param, result);
            });
        }

        private void UnBindGroupHandle(MqttSubscribeParm param)
        {
            var result = Base.MQResult.Parser.ParseFrom(param.Message);
            if (result != null)
            {
                if (result.Code == Base.MQResultCode.Success)
                {

                }
            }
        }

        private void RefreshGroupHandle(MqttSubscribeParm param)
        {
            // Any result other than success leaves the displayed group and tenant unchanged.
            var result = Base.MQResult.Parser.ParseFrom(param.Message);
            if (result != null)
            {
                if (result.Code == Base.MQResultCode.Success)
                {
                    this.CloudGroup = result.DeviceBindingInfo.OrgName;
                    this.CloudTenant = result.DeviceBindingInfo.TenantName;
                }
            }
        }

        private void DeleteGroup()
        {
            var localizationResource = LanguageHelper.LanguageResource;

            // The information dialog appears only when both values are empty; if just one is set,
            // the unbind confirmation is still offered.
            if (string.IsNullOrEmpty(this.CloudGroup) && string.IsNullOrEmpty(this.CloudTenant))
            {
                InformationDialog dialog = new InformationDialog(localizationResource["LAN_Tip"], localizationResource["LAN_bindGroupTipWarn"]);
                dialog.ShowDialog();
            }
            else
            {

                QuestionDialog dialog = new QuestionDialog(localizationResource["LAN_Tip"], localizationResource["LAN_UnbindGroupWarn"], "");
                var result = dialog.ShowDialog().Value;

                if (result)
                {
                    // After unbinding, a group query is sent so the displayed values can be
                    // updated from its result.
                    ClientWrapper.Unbind();
                    this.RefreshGroup();
                }
            }
        }



        private void RefreshGroup()
        {
            ClientWrapper.QueryOrg();
        }

        private void ShowQRcode()
        {
            this.IsShowQRcode = !this.IsShowQRcode;
        }

        /// <summary>
        /// The saved setting always has Enable true and carries the group and tenant shown at
        /// close, which are null if the constructor received null and no successful refresh
        /// followed.
        /// </summary>
        public override void OnClosed(EventArgs e)
        {
            ClientWrapper.RefreshGroupAction -= RefreshGroupHandle;
            CommunicationAPI.SetCloudService(new NngComm.BusinessModel.SysData.NngCloudService()
            {
                Enable = true,
                GroupName = this.CloudGroup,
                TenantName = this.CloudTenant

            });
            base.OnClosed(e);
        }

    }
}
