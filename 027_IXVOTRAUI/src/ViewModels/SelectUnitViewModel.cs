/*
 * Lets the user pick one unit from a paged list of a range's units and closes with the chosen name
 * and ID in SelectUnit and SelectUnitID. The constructor loads the units through ModuleAPI into
 * UnitDataInfo items and works out which page holds the checked unit. It then builds a
 * PagingConfig of 20 items per page and fills AllDatas. ShowDatas is always rebuilt as the slice
 * of AllDatas for the current page. The page buttons wrap round at both ends, adding a custom unit
 * reloads the list, and a theme change recolours the items.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Obdalio.Log;

namespace IXVOTRA.UI.ViewModels
{
    public class SelectUnitViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// Holds the clicked item's name and ID until SaveUnit copies them to the public results.
        /// </summary>
        private string _TempUnit;
        private int _TempUnitID;
        private List<UnitDataInfo> unitDataInfos; //所有数据单位

        private ObservableCollection<UnitDataInfo> _AllDatas;       //所有数据单位
        private ObservableCollection<UnitDataInfo> _ShowDatas;      //屏幕显示的数据单位
        private PagingConfig _PagingConfig;         //单位分页数据

        public string SelectUnit { get; set; }      //被选择的单位
        public int SelectUnitID { get; set; }      //被选择的单位

        public ObservableCollection<UnitDataInfo> AllDatas
        {
            get { return _AllDatas; }
            set { SetProperty(ref _AllDatas, value); }
        }
        public ObservableCollection<UnitDataInfo> ShowDatas
        {
            get { return _ShowDatas; }
            set { SetProperty(ref _ShowDatas, value); }
        }
        public PagingConfig PagingConfig
        {
            get { return _PagingConfig; }
            set { SetProperty(ref _PagingConfig, value); }
        }

        private bool _IsShowCustPUnit { get; set; }
        private bool _IsShowDisabledUnit { get; set; }

        /// <summary>
        /// int.MinValue means no unit was passed in, so the unit the range data marks as selected
        /// is checked instead.
        /// </summary>
        private int _UnitId = int.MinValue;
        private bool _IsShowCustomUnitButton = true;
        /// <summary>
        /// 是否显示自定义单位
        /// </summary>
        public bool IsShowCustomUnitButton
        {
            get => _IsShowCustomUnitButton;
            set => SetProperty(ref _IsShowCustomUnitButton, value);
        }

        private bool _IsShowPagingButton = true;
        /// <summary>
        /// 是否显示分页
        /// </summary>
        public bool IsShowPagingButton
        {
            get => _IsShowPagingButton;
            set => SetProperty(ref _IsShowPagingButton, value);
        }

        public ICommand CustomUnitCommand { get; set; }
        /// <summary>
        /// #单位点击效果#
        /// </summary>
        public ICommand ClickCommand { get; private set; }
        public ICommand SlideFlipUpCommand { get; private set; }
        public ICommand SlideFlipDownCommand { get; private set; }

        public SelectUnitViewModel(string rangeId = "", int unitId = int.MinValue, bool isShowCustPUnit = true, bool isShowDisabledUnit = true)
        {
            CustomUnitCommand = new RelayCommand(CustomUnit);
            ClickCommand = new RelayCommand<UnitDataInfo>(Click);
            SlideFlipUpCommand = new RelayCommand(SlideFlipUp);
            SlideFlipDownCommand = new RelayCommand(SlideFlipDown);
            RefreshThemeAction = RefreshTheme;

            _IsShowCustPUnit = isShowCustPUnit;
            _IsShowDisabledUnit = isShowDisabledUnit;
            _UnitId = unitId;

            int selectIndex = 0;
            // Units must be loaded before paging is set up, because the page to open comes from
            // the index of the checked unit.
            unitDataInfos = InitMethodUnits(ref selectIndex, rangeId);
            // Pages are 1-based with 20 items. A checked unit at index 45 opens page 45 / 20 + 1 =
            // 3, which holds indices 40 to 59.
            int pageNumber = (selectIndex / 20) + 1;

            // The callback stores the page picked in the paging control and rebuilds ShowDatas.
            // PagingConfig must exist before RefreshData runs, because RefreshData reads it.
            PagingConfig = new PagingConfig(pageNumber, 20, _ => {
                PagingConfig.PageNumber = _;
                RefreshShowDataList();
            });
            RefreshData(unitDataInfos);
        }


        /// <summary>
        /// 初始化方法和单位数据
        /// </summary>
        private List<UnitDataInfo> InitMethodUnits(ref int selectIndex, string rangeId)
        {
            List<UnitDataInfo> dataInfos = new List<UnitDataInfo>();
            var data = rangeId == "" ? IXVOTRA.NngClient.API.Module.ModuleAPI.GetCurrentRangeUnits() : IXVOTRA.NngClient.API.Module.ModuleAPI.GetRangeUnits(rangeId);
            // When the range cannot be read, an empty list is returned and selectIndex keeps the
            // caller's value.
            if (data == null)
            {
                LogHelper.Warn("CommonAPI.GetPressureUnits Error");
                return dataInfos;
            }
            if (data.Units.Count > 0)
            {
                // Custom units are removed from the returned Units list itself before items are
                // built, so they are neither shown nor counted for paging.
                if (!_IsShowCustPUnit)
                {
                    var customUnits = data.Units.Where(o => o.IsCustomized).ToList();
                    foreach (var unit in customUnits)
                    {
                        data.Units.Remove(unit);
                    }
                }
            }
            var unitId = _UnitId;
            if (unitId == int.MinValue) unitId = data.SelectedUnitId;
            for (int i = 0; i < data.Units.Count; i++)
            {
                // IsChecked matches by ID. When _IsShowDisabledUnit is false, every item is
                // enabled whatever the unit's Enable flag says; otherwise the item mirrors that
                // flag.
                dataInfos.Add(new UnitDataInfo()
                {
                    Id = data.Units[i].Id,
                    Unit = data.Units[i].Name,
                    IsChecked = unitId == data.Units[i].Id,
                    IsEnabled = _IsShowDisabledUnit ? data.Units[i].Enable : true,
                    IsCustom = data.Units[i].IsCustomized,
                    Color = GetUnitColor(data.Units[i].IsCustomized),
                });
                // Items are added in the same order as Units, so i indexes both lists. If several
                // units match, the last one sets selectIndex; if none matches, it stays at 0.
                if (dataInfos[i].IsChecked) selectIndex = i;
            }
            return dataInfos;
        }

        /// <summary>
        /// Custom units get the same colour in both themes; only built-in units change between Dark
        /// and other themes. RefreshTheme applies the same mapping, so the two must be kept in
        /// step.
        /// </summary>
        public string GetUnitColor(bool isCustom)
        {
            var colorString = "#333333";
            if (UserConfig.Instance.Theme == IXVOTRA.Common.Enum.ThemeType.Dark)
            {
                colorString = isCustom ? "#02803C" : "#F7F7F7";
            }
            else
            {
                colorString = isCustom ? "#02803C" : "#333333";
            }
            return colorString;
        }
        private void RefreshShowDataList()
        {
            List<UnitDataInfo> temp = new List<UnitDataInfo>();
            // Takes indices in [start, end): page 2 of 20 covers items 20 to 39. A new collection
            // is assigned so that the view is notified of the ShowDatas change.
            var startIndex = (PagingConfig.PageNumber - 1) * PagingConfig.ItemsCountPerPage;
            var endIndex = PagingConfig.PageNumber * PagingConfig.ItemsCountPerPage;
            for (int i = 0; i < AllDatas.Count; i++)
            {
                if (startIndex <= i && i < endIndex)
                {
                    temp.Add(AllDatas[i]);
                }
            }
            ShowDatas = new ObservableCollection<UnitDataInfo>(temp);
        }

        private void RefreshData(List<UnitDataInfo> pressureUnits)
        {
            AllDatas = new ObservableCollection<UnitDataInfo>(pressureUnits);
            // Rounded up so a partial last page still counts: 41 units give 3 pages, and the last
            // one holds a single item.
            PagingConfig.PageCount = (int)Math.Ceiling(AllDatas.Count / (double)PagingConfig.ItemsCountPerPage);
            //如果新设置的页数比当前缓存的总页数小，则把showdatas设置为最大页数并重新设置ShowDatas
            if (PagingConfig.PageNumber > PagingConfig.PageCount) { PagingConfig.PageNumber = PagingConfig.PageCount; }
            // With no units, PageCount is 0, the clamp sets PageNumber to 0, and the slice from
            // -20 to 0 is empty.
            RefreshShowDataList();
        }

        private void CustomUnit()
        {
            CustomUnitWindow win = new CustomUnitWindow();
            // Only a confirmed dialog reloads. The list is read again from the current range, not
            // from the rangeId given to the constructor. The new selected index is ignored, and
            // the current page is kept unless the clamp lowers it.
            if (win.ShowDialog().Value)
            {
                int selectIndex = 0;
                unitDataInfos = InitMethodUnits(ref selectIndex, "");
                RefreshData(unitDataInfos);
            }
        }

        private void SaveUnit()
        {
            SelectUnit = _TempUnit;
            SelectUnitID = _TempUnitID;
            // Closes with a true result; callers read SelectUnit and SelectUnitID after that.
            RaiseCloseRequest(true);
        }

        /// <summary>
        /// 一键完成
        /// </summary>
        private void Click(UnitDataInfo unitDataInfo)
        {
            _TempUnit = unitDataInfo.Unit;
            _TempUnitID = unitDataInfo.Id;
            SaveUnit();
        }

        #region 翻页
        /// <summary>
        /// 上一页
        /// </summary>
        private void SlideFlipUp()
        {
            // From page 1 it wraps to the last page: with 3 pages, Up on page 1 shows page 3.
            if (PagingConfig.PageNumber == 1)
            {
                PagingConfig.PageNumber = PagingConfig.PageCount;
                RefreshShowDataList();
            }
            else if (PagingConfig.PageNumber > 1)
            {
                PagingConfig.PageNumber--;
                RefreshShowDataList();
            }
        }

        /// <summary>
        /// 下一页
        /// </summary>
        private void SlideFlipDown()
        {
            // From the last page it wraps back to page 1.
            if (PagingConfig.PageNumber == PagingConfig.PageCount)
            {
                PagingConfig.PageNumber = 1;
                RefreshShowDataList();
            }
            else if (PagingConfig.PageNumber < PagingConfig.PageCount)
            {
                PagingConfig.PageNumber++;
                RefreshShowDataList();
            }
        }
        #endregion

        /// <summary>
        /// Assigned to RefreshThemeAction in the constructor. It recolours every item in AllDatas,
        /// not only the page on screen.
        /// </summary>
        private void RefreshTheme()
        {
            foreach (var item in AllDatas)
            {
                if (UserConfig.Instance.Theme == IXVOTRA.Common.Enum.ThemeType.Dark)
                {
                    item.Color = item.IsCustom ? "#02803C" : "#F7F7F7";
                }
                else
                {
                    item.Color = item.IsCustom ? "#02803C" : "#333333";
                }
            }
        }
    }
}
