/*
 * Builds the product information pages. Device data from SystemAPI.GetProductInfo becomes a flat
 * list of ProductItem cards, each a titled list of ItemInfo rows, covering the host, the
 * controller, every pressure module (two cards each) and every electrical module. ProductItemList
 * holds all cards and ShowDatas holds only the current page, which RefreshShowData cuts out using
 * PagingConfig. GetProductInfo rebuilds the list, recomputes the page count and refreshes the
 * page, while the pager callback and the flip commands only move PageNumber and refresh. A primary
 * unit row that shows its arrow lets the user move a pressure module to another unit; the view
 * then waits for the module to come back online and reloads everything.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obdalio.Core;
using Obdalio.Log;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// Owns the card list, the visible page and the busy flag. After a unit change, the rebuild is
    /// marshalled through Dispatcher.Invoke because it replaces collections bound to the view.
    /// </summary>
    public class ProductInfoViewModel : WindowViewModelBase
    {

        /// <summary>
        /// Every card from the last rebuild, in display order; each rebuild replaces it with a new
        /// collection instead of clearing it in place.
        /// </summary>
        private ObservableCollection<ProductItem> _ProductItemList=null!;
        /// <summary>
        /// Slice of ProductItemList for the current page; each refresh assigns a fresh collection,
        /// so bindings see the change through SetProperty.
        /// </summary>
        private ObservableCollection<ProductItem> _ShowDatas=null!;
        private PagingConfig _PagingConfig=null!;
        /// <summary>
        /// True while a primary unit change waits for its module to report online again; the
        /// background task sets and clears it.
        /// </summary>
        private bool _IsWait;

        public ICommand SlideFlipUpCommand { get; private set; }
        public ICommand SlideFlipDownCommand { get; private set; }
        public ICommand PrimaryUnitSwitchCommand { get; private set; }

        public ObservableCollection<ProductItem> ProductItemList
        {
            get { return _ProductItemList; }
            set { SetProperty(ref _ProductItemList, value); }
        }
        public ObservableCollection<ProductItem> ShowDatas
        {
            get { return _ShowDatas; }
            set { SetProperty(ref _ShowDatas, value); }
        }

        public PagingConfig PagingConfig
        {
            get { return _PagingConfig; }
            set { SetProperty(ref _PagingConfig, value); }
        }

        public bool IsWait
        {
            get { return _IsWait; }
            set { SetProperty(ref _IsWait, value); }
        }

        public ProductInfoViewModel() : base()
        {
            SlideFlipUpCommand = new RelayCommand(SlideFlipUp);
            SlideFlipDownCommand = new RelayCommand(SlideFlipDown);
            // Bound per row, so the command receives the ItemInfo that was tapped.
            PrimaryUnitSwitchCommand = new RelayCommand<ItemInfo>(PrimaryUnitSwitch);
            var language = LanguageHelper.LanguageResource;
            // The callback runs when the pager selects a page: it stores the index and redraws the
            // slice without rebuilding the card list.
            PagingConfig = new PagingConfig(1, 2, (int pageIndex) =>
            {
                PagingConfig.PageNumber = pageIndex;
                RefreshShowData();
            });
            // Builds the cards once at construction; the starting page number is clamped to the
            // resulting page count.
            GetProductInfo();
        }

        /// <summary>
        /// Changes the primary unit of one pressure module. After the user confirms, a picker
        /// offers the two units of the row's pair, and the chosen unit id is sent with the module
        /// type read from the row's Tag. On success, a background task waits for the module to come
        /// back before reloading.
        /// </summary>
        private void PrimaryUnitSwitch(ItemInfo info)
        {
            var language = LanguageHelper.LanguageResource;
            // Rows without the arrow belong to modules that do not report range transfer support,
            // so tapping them does nothing.
            if (info == null) return;
            if (!info.IsShowRightArrow) return;
            var questionDialog = new QuestionDialog(language["Tip"], language["LAN_PrimaryUnitChangeTip"], "", "").ShowDialog();
            if (questionDialog == false) return;
            // Runs before any unit is picked, so it happens even if the picker is later cancelled.
            ControllerAPI.SetVent();
            try
            {
                // PmH offline warnings are turned off while the change is handled. The finally
                // block turns them back on when this method returns, which is right after the
                // background task is started, not when that task ends.
                if (ControllerAPI.IsLiquidControl) ControllerAPI.SetPMHOfflineWarnDisabled(true);
                List<string> unitNames = new List<string>();
                // Units are compared in upper case, so a row showing psi or PSI matches the
                // psi/bar pair; a unit outside both pairs leaves the list empty.
                if (info.Content.ToUpper().Equals(PressureUnit.psi.Name.ToUpper()) || info.Content.ToUpper().Equals(PressureUnit.bar.Name.ToUpper()))
                {
                    unitNames.Add(PressureUnit.psi.Name.ToUpper());
                    unitNames.Add(PressureUnit.bar.Name.ToUpper());
                }
                else if (info.Content.ToUpper().Equals(PressureUnit.inH2O_4C.Name.ToUpper()) || info.Content.ToUpper().Equals(PressureUnit.mbar.Name.ToUpper()))
                {
                    unitNames.Add(PressureUnit.inH2O_4C.Name.ToUpper());
                    unitNames.Add(PressureUnit.mbar.Name.ToUpper());
                }
                SelectItemWindow selectItemWindow = new SelectItemWindow(language["LAN_PrimaryUnit"], unitNames, info.Content.ToUpper());
                // Only a confirmed picker whose selection differs from the current upper-case unit
                // goes on; cancelling, or picking the same unit, ends here.
                if (selectItemWindow.ShowDialog().Value && (selectItemWindow.DataContext as SelectItemViewModel).SelectItem != info.Content.ToUpper())
                {
                    var unit = (selectItemWindow.DataContext as SelectItemViewModel).SelectItem;
                    if (unit != info.Content.ToUpper())
                    {
                        // Tag holds the module's BoardPMType name as written by
                        // AnalysisProductInfo, so parsing it gives back the module to change; a
                        // tag that cannot be parsed throws and is logged by the catch below.
                        BoardPMType boardPMType = (BoardPMType)Enum.Parse(typeof(BoardPMType), info.Tag);
                        var unitId = Units.GetUnitByName(unit).Id;
                        if (ModuleAPI.PrimaryUnitTransfer(boardPMType, unitId))
                        {
                            // Set only when the transfer call succeeds; a false result leaves the
                            // page unchanged and shows no message.
                            IsWait = true;
                            bool isOnlie = false;
                            Task.Run(() =>
                            {
                                // The first online check comes after 4 seconds, then one every 200
                                // ms until the flag is true.
                                Thread.Sleep(4000);
                                // Only PmH and PmL have an online flag here; other module types
                                // have nothing to poll, so the loop ends after the first pass.
                                while (!isOnlie)
                                {
                                    if (boardPMType == BoardPMType.PMH)
                                    {
                                        isOnlie = ControllerAPI.GetLiveData().IPMHIsOnline;
                                    }
                                    else if (boardPMType == BoardPMType.PML)
                                    {
                                        isOnlie = ControllerAPI.GetLiveData().IPMLIsOnline;
                                    }
                                    else
                                    {
                                        isOnlie = true;
                                    }
                                    Thread.Sleep(200);
                                }
                                IsWait = false;
                                // Rebuilding replaces collections bound to the view, so it runs on
                                // the UI thread; it also clamps and redraws the current page.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    GetProductInfo();
                                });
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the dialogs, the parse or the API calls is logged as a
                // warning with its message only, and the page stays as it was.
                LogHelper.Warn(ex.Message);
            }
            finally
            {
                if (ControllerAPI.IsLiquidControl) ControllerAPI.SetPMHOfflineWarnDisabled(false);
            }
        }

        /// <summary>
        /// Recomputes PageCount as the card count divided by ItemsCountPerPage, rounded up: 9 cards
        /// at 2 per page give ceil(4.5) = 5 pages. If the current page is past the new end, it
        /// moves to the last page. With no cards, both PageCount and PageNumber become 0 and the
        /// page shows nothing.
        /// </summary>
        private void GetProductInfo()
        {
            AnalysisProductInfo();
            PagingConfig.PageCount = (int)Math.Ceiling((double)ProductItemList.Count / PagingConfig.ItemsCountPerPage);
            if (PagingConfig.PageNumber > PagingConfig.PageCount)
            {
                PagingConfig.PageNumber = PagingConfig.PageCount;
            }
            RefreshShowData();
        }

        /// <summary>
        /// Turns the product info into cards in a fixed order: host, control unit, two cards per
        /// pressure module (identity, then ranges), then one card per electrical module. If the API
        /// returns null, the list stays empty. Cards are padded with blank ItemInfo rows to at
        /// least five rows, so cards on one page line up.
        /// </summary>
        private void AnalysisProductInfo()
        {
            var language = LanguageHelper.LanguageResource;
            ProductItemList = new ObservableCollection<ProductItem>();   // 先清空产品信息列表
            var productInfo = SystemAPI.GetProductInfo();  // 获取产品信息数据
            if (productInfo == null) return;
            // Only PmH modules use the board type, since their label and icon depend on it.
            ControllerBoardType boardType = ControllerAPI.GetLiveData().BoardType;
            // 增加主机信息
            var productItem = new ProductItem();
            productItem.Title = language["LAN_Host"];
            productItem.IconSource = "host_Icon_DrawingImage";
            productItem.ItemList.Add(new ItemInfo() { Name = language["LAN_ProductInfo_Model"], Content = productInfo.Host.Model });
            productItem.ItemList.Add(new ItemInfo() { Name = language["LAN_ProductInfo_SN"], Content = productInfo.Host.SN });
            productItem.ItemList.Add(new ItemInfo() { Name = language["LAN_ProductInfo_MainVersion"], Content = productInfo.Host.FirmwareVersion });
            productItem.ItemList.Add(new ItemInfo() { Name = language["LAN_ProductInfo_OSVersion"], Content = productInfo.Host.OSVersion });
            productItem.ItemList.Add(new ItemInfo() { Name = language["LAN_ProductInfo_BIOSVersion"], Content = productInfo.Host.BiosVersion });
            ProductItemList.Add(productItem);

            // 增加控制板信息
            var productItem1 = new ProductItem();
            productItem1.Title = language["LAN_ProductInfo_ControlUnit"];
            productItem1.IconSource = "controlBoard_Icon_DrawingImage";
            productItem1.ItemList.Add(new ItemInfo() { Name = language["LAN_ProductInfo_SN"], Content = productInfo.Controller.SN });
            productItem1.ItemList.Add(new ItemInfo() { Name = language["LAN_FirmwareVersion"], Content = productInfo.Controller.FirmwareVersion });
            productItem1.ItemList.Add(new ItemInfo() { Name = language["LAN_ProductInfo_HardWareVersion"], Content = productInfo.Controller.HardWareVersion });
            // The medium is read from the host record but shown on the control unit card.
            productItem1.ItemList.Add(new ItemInfo() { Name = language["LAN_WorkingMedium"], Content = GetMediumText(productInfo.Host.Medium) });
            productItem1.ItemList.Add(new ItemInfo() { Name = language["LAN_ProductInfo_PressureRange"], Content = productInfo.Host.ControlPressureRange });
            ProductItemList.Add(productItem1);

            // 增加压力模块信息
            for (int i = 0; i < productInfo.Modules.Count; i++)
            {
                var productItem2 = new ProductItem();  // 显示产品信息模块
                var productItem3 = new ProductItem(); // 显示量程信息模块
                // Stays empty for Unknown modules and for PmH on a board that is neither liquid
                // nor barometer; the title is then only the word for module and the icon stays
                // empty.
                string moduleType = string.Empty;  // 显示模块类型
                switch (productInfo.Modules[i].PMType)
                {
                    case BoardPMType.Unknown:
                        break;
                    case BoardPMType.Controlling:
                        // 内置模块
                        moduleType = language["LAN_Pressure"];
                        productItem2.IconSource = "intModule_Range_DrawingImage";
                        break;
                    case BoardPMType.PMH:
                        if (boardType == ControllerBoardType.LiquidController)
                        {
                            moduleType = language["LAN_ProductInfo_HighPressure"];
                            productItem2.IconSource = "pmhModule_Range_DrawingImage";
                        }
                        else if (boardType == ControllerBoardType.BarometerController)
                        {
                            moduleType = language["LAN_Internal"];
                            productItem2.IconSource = "intModule_Range_DrawingImage";
                        }
                        break;
                    case BoardPMType.PML:
                        moduleType = language["LAN_ProductInfo_LowPressure"];
                        productItem2.IconSource = "pmlModule_Range_DrawingImage";
                        break;
                    case BoardPMType.ExtA:
                    case BoardPMType.ExtB:
                        // 扩展模块
                        moduleType = language["LAN_Extend"];
                        productItem2.IconSource = "extModule_Range_DrawingImage";
                        break;
                    case BoardPMType.ATM:
                    case BoardPMType.BPM:
                        // 大气压模块
                        moduleType = language["LAN_AtmosphericPressure"];
                        productItem2.IconSource = "atmModule_Range_DrawingImage";
                        break;
                }
                // Joins the module type and the word for module in the current language.
                productItem2.Title = CombineMultiLanguage(new List<string> { moduleType, language["LAN_Module"] });

                productItem3.IconSource = "  ";
                productItem2.ItemList.Add(new ItemInfo() { Name = language["LAN_ProductInfo_SN"], Content = productInfo.Modules[i].SN });
                productItem2.ItemList.Add(new ItemInfo() { Name = language["LAN_Version"], Content = productInfo.Modules[i].Version });
                // This row carries what PrimaryUnitSwitch needs: the arrow appears only when the
                // module supports range transfer, and Tag stores the BoardPMType name for parsing
                // later. A null unit is shown as an empty string.
                productItem2.ItemList.Add(new ItemInfo() { Name = language["LAN_PrimaryUnit"], Content = productInfo.Modules[i].Unit ?? "", IsShowRightArrow = productInfo.Modules[i].IsSupportRangeTransfer ,Tag=productInfo.Modules[i].PMType.ToString() });

                // One range gets plain labels; several get numbered ones, so two ranges yield the
                // localized range and precision labels with 1 and 2 appended. A module with no
                // ranges leaves this card with only blank rows.
                if (productInfo.Modules[i].Ranges.Count == 1)
                {
                    productItem3.ItemList.Add(new ItemInfo() { Name = language["LAN_InstrumentRange"], Content = productInfo.Modules[i].Ranges[0].RangeText });
                    // A null accuracy is shown as an empty string.
                    string strAccuracy = string.IsNullOrEmpty(productInfo.Modules[i].Ranges[0].Accuracy) ? string.Empty : productInfo.Modules[i].Ranges[0].Accuracy;
                    productItem3.ItemList.Add(new ItemInfo() { Name = language["LAN_Precision"], Content = strAccuracy });
                }
                else if (productInfo.Modules[i].Ranges.Count > 1)
                {
                    for (int j = 0; j < productInfo.Modules[i].Ranges.Count; j++)
                    {
                        productItem3.ItemList.Add(new ItemInfo() { Name = language["LAN_InstrumentRange"]+ (j+1).ToString(), Content = productInfo.Modules[i].Ranges[j].RangeText });
                        string strAccuracy = string.IsNullOrEmpty(productInfo.Modules[i].Ranges[j].Accuracy) ? string.Empty : productInfo.Modules[i].Ranges[j].Accuracy;
                        productItem3.ItemList.Add(new ItemInfo() { Name = language["LAN_Precision"]+ (j + 1).ToString(), Content = strAccuracy });
                    }
                }
                // Pads to five rows. If the card already has five or more, for example three
                // ranges giving six rows, the count is zero or negative and the loop adds nothing.
                int productItem2Capacity = 5-productItem2.ItemList.Count;
                for (int j = 0; j < productItem2Capacity; j++)
                {
                    productItem2.ItemList.Add(new ItemInfo());
                }
                int productItem3Capacity = 5 - productItem3.ItemList.Count;
                for (int j = 0; j < productItem3Capacity; j++)
                {
                    productItem3.ItemList.Add(new ItemInfo());
                }
                ProductItemList.Add(productItem2);
                ProductItemList.Add(productItem3);
            }

            // 增加电测模块信息
            for (int i = 0; i < productInfo.Electricals.Count; i++)
            {
                var productItem2 = new ProductItem();  // 显示产品信息模块
                productItem2.IconSource = "electrical_Range_DrawingImage";
                productItem2.Title = language["LAN_ElectricalModule"];
                productItem2.ItemList.Add(new ItemInfo() { Name = language["LAN_ProductInfo_SN"], Content = productInfo.Electricals[i].SN });
                productItem2.ItemList.Add(new ItemInfo() { Name = language["LAN_FirmwareVersion"], Content = productInfo.Electricals[i].FirmwareVersion });
                productItem2.ItemList.Add(new ItemInfo() { Name = language["LAN_ProductInfo_HardWareVersion"], Content = productInfo.Electricals[i].HardWareVersion });
                // Three real rows plus two blanks keep electrical cards at the same five-row
                // height.
                productItem2.ItemList.Add(new ItemInfo());
                productItem2.ItemList.Add(new ItemInfo());
                ProductItemList.Add(productItem2);
            }

            // 设置圆角边界
            for (int i = 0; i < ProductItemList.Count; i++)
            {
                // Every card built above has at least five rows, so the first and last indexes
                // exist. The first row gets rounded top corners, and the last row loses its corner
                // radius and split line.
                ProductItemList[i].ItemList[0].StrCornerRadius = "5,5,0,0";
                ProductItemList[i].ItemList[ProductItemList[i].ItemList.Count - 1].StrCornerRadius = "0,0,0,0";
                ProductItemList[i].ItemList[ProductItemList[i].ItemList.Count - 1].IsShowSplitOffline = false;
            }
        }

        /// <summary>
        /// Maps the host's medium to a localized word; any other value gives an empty string.
        /// </summary>
        private string GetMediumText(IXVOTRA.Common.Enum.PressureMedium pressureMedium)
        {
            string text=string.Empty;
            var language = LanguageHelper.LanguageResource;
            switch (pressureMedium)
            {
                case Common.Enum.PressureMedium.Gas:
                    text = language["LAN_Gas"];
                    break;
                case Common.Enum.PressureMedium.Water:
                    text = language["LAN_Water"];
                    break;
                case Common.Enum.PressureMedium.Oil:
                    text = language["LAN_Oil"];
                    break;
            }
            return text;
        }

        /// <summary>
        /// Copies the cards whose index falls in [(PageNumber-1)*n, PageNumber*n), where n is
        /// ItemsCountPerPage. Page 2 with n = 2 takes indexes 2 and 3, and a short last page takes
        /// whatever remains.
        /// </summary>
        private void RefreshShowData()
        {
            List<ProductItem> list = new List<ProductItem>();
            int firstIndex = (PagingConfig.PageNumber - 1) * PagingConfig.ItemsCountPerPage;
            int lastIndex = PagingConfig.PageNumber * PagingConfig.ItemsCountPerPage;
            for (int i = 0; i < ProductItemList.Count; i++)
            {
                if (firstIndex <= i && i < lastIndex)
                {
                    list.Add(ProductItemList[i]);
                }
            }
            ShowDatas = new ObservableCollection<ProductItem>(list);
        }

        /// <summary>
        /// Moves one page back, wrapping from page 1 to the last page.
        /// </summary>
        private void SlideFlipUp()
        {
            if (PagingConfig.PageNumber == 1)
            {
                PagingConfig.PageNumber = PagingConfig.PageCount;
                RefreshShowData();
            }
            else if (PagingConfig.PageNumber > 1)
            {
                PagingConfig.PageNumber--;
                RefreshShowData();
            }
        }

        /// <summary>
        /// Moves one page forward, wrapping from the last page to page 1.
        /// </summary>
        private void SlideFlipDown()
        {
            if (PagingConfig.PageNumber == PagingConfig.PageCount)
            {
                PagingConfig.PageNumber = 1;
                RefreshShowData();
            }
            else if (PagingConfig.PageNumber < PagingConfig.PageCount)
            {
                PagingConfig.PageNumber++;
                RefreshShowData();
            }
        }

    }

    /// <summary>
    /// One card on the page: a title, the resource key of its icon, and its rows.
    /// </summary>
    public class ProductItem:ObservableObject
    {
        private string _Title = string.Empty;
        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        private string _IconSource=string.Empty;

        public string IconSource
        {
            get { return _IconSource; }
            set { SetProperty(ref _IconSource, value); }
        }


        /// <summary>
        /// Starts empty and is filled by AnalysisProductInfo.
        /// </summary>
        private ObservableCollection<ItemInfo> _ItemList = new ObservableCollection<ItemInfo>();

        public ObservableCollection<ItemInfo> ItemList
        {
            get { return _ItemList; }
            set { SetProperty(ref _ItemList, value); }
        }

    }

    /// <summary>
    /// One label/value row of a card, plus the display flags that the card builder sets.
    /// </summary>
    public class ItemInfo : ObservableObject
    {
        private string _Name = string.Empty;

        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }

        private string _Content = string.Empty;

        public string Content
        {
            get { return _Content; }
            set { SetProperty(ref _Content, value); }
        }

        /// <summary>
        /// Corner radius as four comma-separated numbers; the card builder gives the first row
        /// 5,5,0,0 and the last row 0,0,0,0.
        /// </summary>
        private string _StrCornerRadius = string.Empty;
        public string StrCornerRadius
        {
            get { return _StrCornerRadius; }
            set { SetProperty(ref _StrCornerRadius, value); }
        }

        /// <summary>
        /// True by default; the card builder clears it only on each card's last row.
        /// </summary>
        private bool _IsShowSplitOffline = true;
        public bool IsShowSplitOffline
        {
            get { return _IsShowSplitOffline; }
            set { SetProperty(ref _IsShowSplitOffline, value); }
        }

        /// <summary>
        /// Set on primary unit rows of modules that support range transfer; PrimaryUnitSwitch
        /// ignores rows where it is false.
        /// </summary>
        private bool _IsShowRightArrow=false;
        public bool IsShowRightArrow
        {
            get { return _IsShowRightArrow; }
            set { SetProperty(ref _IsShowRightArrow, value); }
        }

        /// <summary>
        /// On primary unit rows, this is the module's BoardPMType name, which PrimaryUnitSwitch
        /// parses back.
        /// </summary>
        private string _Tag=string.Empty;

        public string Tag
        {
            get { return _Tag; }
            set { SetProperty(ref _Tag, value); }
        }

    }
}
