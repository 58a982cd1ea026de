/*
 * Main tool window code-behind. Once loaded, it closes any startup self-test window, checks module
 * calibration dates against the remind settings and shows a warning dialog, then signals a named
 * system event that the UI is ready. Tapping the range bar reads live controller data and range
 * info, builds a menu model of modules and their ranges, and opens either the liquid or the gas
 * range dialog depending on board type. Icon resource keys for menu entries and warnings are
 * chosen from each module's BoardPMType. Because the calibration dialogs are modal, the ready
 * signal waits until the user closes them.
 */
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : ToolWindow
    {
        #region 私有变量

        /// <summary>
        /// Kept only until Loaded, so the self-test window stays on screen while this window
        /// initializes; it is cleared after closing.
        /// </summary>
        private SelfTestWindow? _SelfTestWindow = null;
        /// <summary>
        /// Named, manual-reset and initially unsignaled; any process opening the same name can wait
        /// on it, and once Set it stays signaled.
        /// </summary>
        private EventWaitHandle EventWaitUICompleted = new EventWaitHandle(false, EventResetMode.ManualReset, "EventWait.IXVOTRA.UI.Completed");

        #endregion 私有变量

        #region 构造方法

        /// <summary>
        /// The view model is created right after InitializeComponent, and start-up work is deferred
        /// to Loaded, when the visual tree is ready.
        /// </summary>
        public MainWindow(SelfTestWindow? selfTestWindow = null)
        {
            InitializeComponent();
            _ViewModel = new MainViewModel(this);

            if (selfTestWindow != null) _SelfTestWindow = selfTestWindow;

            this.Loaded += MainWindow_Loaded;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (_SelfTestWindow != null)
            {
                _SelfTestWindow.Close();
                _SelfTestWindow= null;
            }
            // Runs before the signal: the calibration dialogs are modal, so SignalUICompleted
            // happens only after the user dismisses them.
            CheckCalibrationRemind();
            SignalUICompleted();
        }

        #endregion 构造方法

        #region 方法

        private void SignalUICompleted()
        {
            EventWaitUICompleted.Set();
        }

        #endregion 方法

        #region 事件

        /// <summary>
        /// Opens the range picker. Both dialog objects are created, but only the one matching the
        /// board type is filled and shown. Int boards use the liquid dialog with one auto entry per
        /// module; every other board type uses the gas dialog with a single shared auto entry.
        /// </summary>
        private void bdSwitchRange_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (UserConfig.Instance.IsEnableButtonTone) SoundHelper.PlayKeyTone();
            //量程
            var liveData = ControllerAPI.GetLiveData();
            ControllerBoardType boardType = liveData.BoardType;
            RangeSelectionMode rangeSelectionMod = liveData.RangeSelectionMode;
            var models = ControllerAPI.GetRangeInfo();
            // With no modules there is nothing to list, and no dialog opens.
            if (models.Modules.Count == 0) return;

            SelectRangeMenuLiquidWindow selectRangeMenuWindow = new SelectRangeMenuLiquidWindow();
            SelectRangeMenuGasWindow selectRangeMenuGasWindow = new SelectRangeMenuGasWindow();
            var lang = LanguageHelper.LanguageResource;
            if (boardType == ControllerBoardType.Int)//液隔
            {
                selectRangeMenuWindow.TopMargin = gdIdentifyBar.ActualHeight;
                selectRangeMenuWindow.RangeItemWidth = bdSwitchRange.ActualWidth;
                selectRangeMenuWindow.MenuItemList.Clear();
            }
            else//气体
            {
                selectRangeMenuGasWindow.TopMargin = gdIdentifyBar.ActualHeight;
                selectRangeMenuGasWindow.RangeItemWidth = bdSwitchRange.ActualWidth;
                // The shared auto entry spans one 440-wide column, or two columns plus a 2 gap
                // (882) when there are two or more modules.
                selectRangeMenuGasWindow.AutoRangeItemWidth = models.Modules.Count == 1 ? 440 : 440 * 2 + 2;
                selectRangeMenuGasWindow.MenuItemList.Clear();

                RangeMenuItem autoRangeMenuItem = new RangeMenuItem();
                autoRangeMenuItem.Unit = models.Modules[0].AutoRangePUnitText;
                autoRangeMenuItem.Range = lang["LAN_AutoRange"];
                autoRangeMenuItem.RangeTag = "Auto";
                autoRangeMenuItem.IsChecked = rangeSelectionMod == RangeSelectionMode.Auto;
                // Auto entries carry the first range's ControlRangeIndex plus "Auto", so index 3
                // gives "3Auto" while the manual entry gives "3". Modules[0] must have at least
                // one range.
                autoRangeMenuItem.CommandParameter = models.Modules[0].Ranges[0].ControlRangeIndex.ToString() + "Auto";
                string IconSource = string.Empty;
                string SelectedIconSource = string.Empty;
                GetIconSource(boardType, models.Modules[0].BoardPMType, ref IconSource, ref SelectedIconSource);
                autoRangeMenuItem.IconSource = IconSource;
                autoRangeMenuItem.SelectedIconSource = SelectedIconSource;
                // Only the first two modules supply icons to the shared auto entry; a third module
                // adds no icon here.
                if (models.Modules.Count > 1)
                {
                    autoRangeMenuItem.IsShowIcon2 = true;
                    string IconSource2 = string.Empty;
                    string SelectedIconSource2 = string.Empty;
                    GetIconSource(boardType, models.Modules[1].BoardPMType, ref IconSource2, ref SelectedIconSource2);
                    autoRangeMenuItem.IconSource2 = IconSource2;
                    autoRangeMenuItem.SelectedIconSource2 = SelectedIconSource2;
                }
                autoRangeMenuItem.Tag = "Auto";
                selectRangeMenuGasWindow.AutoRangeMenuItem = autoRangeMenuItem;

                var viewModel = ((MainViewModel)_ViewModel);
                // In the meteorology variant, the shared auto entry is hidden while an external
                // module is online.
                if (viewModel.IsMeteorologyVersion && liveData.IsExternalModuleOnline)
                    selectRangeMenuGasWindow.AutoRangeMenuItem.IsShowAutoRangeItem = false;
            }

            for (int i = 0; i < models.Modules.Count; i++)
            {
                ModuleMenuItem moduleMenuItem = new ModuleMenuItem();
                // Each liquid module gets its own auto entry first, reading Ranges[0], so each
                // module needs at least one range. The entry is checked only in auto mode and only
                // for a module that has some selected range.
                if (boardType == ControllerBoardType.Int)//液隔
                {
                    RangeMenuItem autoRangeItem = new RangeMenuItem();
                    autoRangeItem.Unit = models.Modules[i].Ranges[0].UnitText;
                    autoRangeItem.Range = lang["LAN_AutoRange"];
                    autoRangeItem.RangeTag = "Auto";
                    autoRangeItem.IsChecked = rangeSelectionMod == RangeSelectionMode.Auto && models.Modules[i].Ranges.Where(x => x.IsSelected).Count() > 0;
                    autoRangeItem.CommandParameter = models.Modules[i].Ranges[0].ControlRangeIndex.ToString() + "Auto";
                    string IconSource = string.Empty;
                    string SelectedIconSource = string.Empty;
                    GetIconSource(boardType, models.Modules[i].BoardPMType, ref IconSource, ref SelectedIconSource);
                    autoRangeItem.IconSource = IconSource;
                    autoRangeItem.SelectedIconSource = SelectedIconSource;
                    autoRangeItem.Tag = "Auto";
                    moduleMenuItem.RangeList.Add(autoRangeItem);
                }

                for (int j = 0; j < models.Modules[i].Ranges.Count; j++)
                {
                    RangeMenuItem rangeMenuItem = new RangeMenuItem();
                    rangeMenuItem.Unit = models.Modules[i].Ranges[j].UnitText;
                    rangeMenuItem.Range = models.Modules[i].Ranges[j].RangeTextWithoutUnit;
                    rangeMenuItem.RangeTag = models.Modules[i].Ranges[j].RangeIndexName;
                    // Manual entries are checked only in manual mode, so in auto mode every manual
                    // entry appears unchecked.
                    rangeMenuItem.IsChecked = rangeSelectionMod == RangeSelectionMode.Manual && models.Modules[i].Ranges[j].IsSelected;
                    rangeMenuItem.CommandParameter = models.Modules[i].Ranges[j].ControlRangeIndex.ToString();
                    rangeMenuItem.Tag = "Manual";

                    string IconSource = string.Empty;
                    string SelectedIconSource = string.Empty;
                    GetIconSource(boardType, models.Modules[i].BoardPMType, ref IconSource, ref SelectedIconSource);
                    rangeMenuItem.IconSource = IconSource;
                    rangeMenuItem.SelectedIconSource = SelectedIconSource;

                    moduleMenuItem.RangeList.Add(rangeMenuItem);
                }
                if (boardType == ControllerBoardType.Int)//液隔
                {
                    selectRangeMenuWindow.MenuItemList.Add(moduleMenuItem);
                }
                else
                {
                    selectRangeMenuGasWindow.MenuItemList.Add(moduleMenuItem);
                }
            }
            if (boardType == ControllerBoardType.Int)//液隔
            {
                selectRangeMenuWindow.ShowDialog();
            }
            else
            {
                selectRangeMenuGasWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Writes icon resource keys through the refs. Unknown, ATMRefInner, PMH on any board other
        /// than Liquid or Int, and any unlisted value leave both strings as passed. Callers pass
        /// empty strings, so those entries get no icon. Controlling, and PMH on Int boards, share
        /// the int icon.
        /// </summary>
        private void GetIconSource(ControllerBoardType controllerBoardType, BoardPMType boardPMType,
            ref string IconSource, ref string SelectedIconSource)
        {
            switch (boardPMType)
            {
                case BoardPMType.Unknown:
                case BoardPMType.ATMRefInner://绝压
                    break;
                case BoardPMType.Controlling:
                    IconSource = "intModule_Range_DrawingImage";
                    SelectedIconSource = "intModule_White_Range_DrawingImage";
                    break;
                case BoardPMType.PMH:
                    if (controllerBoardType == ControllerBoardType.Liquid)
                    {
                        IconSource = "pmhModule_Range_DrawingImage";
                        SelectedIconSource = "pmhModule_White_Range_DrawingImage";
                    }
                    else if (controllerBoardType == ControllerBoardType.Int)
                    {
                        IconSource = "intModule_Range_DrawingImage";
                        SelectedIconSource = "intModule_White_Range_DrawingImage";
                    }
                    break;
                case BoardPMType.PML:
                    IconSource = "pmlModule_Range_DrawingImage";
                    SelectedIconSource = "pmlModule_White_Range_DrawingImage";
                    break;
                case BoardPMType.ExtB:
                case BoardPMType.ExtA:
                    IconSource = "extModule_Range_DrawingImage";
                    SelectedIconSource = "extModule_White_Range_DrawingImage";
                    break;
                case BoardPMType.ATM:
                case BoardPMType.BPM:
                    IconSource = "atmModule_Range_DrawingImage";
                    SelectedIconSource = "atmModule_White_Range_DrawingImage";
                    break;
            }
        }

        #endregion

        #region 校准更换提醒
        /// <summary>
        /// Collects online modules whose calibration is due and, if there are any, shows a modal
        /// warning; with no remind configuration it does nothing.
        /// </summary>
        private void CheckCalibrationRemind()
        {
            var remindConfig = ModuleAPI.GetModuleCalibrationRemindConfig();
            if (remindConfig == null) return;

            // Decides whether one module's reminder is due. The Date type ignores the calibration
            // date and fires once the configured date is reached. The Day type parses the date and
            // fires when elapsed whole days reach RemindDays: 400 days against 365 gives true, and
            // because TimeSpan.Days truncates, 364.9 days counts as 364. A disabled setting, an
            // unparsable date under Day, or any other type returns false.
            Func<string, NngRemindTime, bool> checkCaliDateSxpire = (dateStr, config) =>
            {
                if (!config.Enable)
                    return false;

                if (config.Type == RemindType.Date)//按日期提醒X年X月
                {
                    return DateTime.Now >= config.RemindDate;
                }
                else
                {
                    if (!DateTime.TryParse(dateStr, out DateTime calibrationDate))
                        return false;
                    if (config.Type == RemindType.Day)//按天数提醒X天
                    {
                        return (DateTime.Now - calibrationDate).Days >= config.RemindDays;
                    }
                }
                return false;
            };

            // Chooses the warning icon key and fetches live data on each call. If live data is
            // null, the ?. comparison is false and the pmh or pml icon is used. On Int boards PMH
            // and PML both get the int icon, and unlisted types get an empty string.
            Func<BoardPMType, string> getPMIcon = (BoardPMType t) =>
            {
                var liveData = ControllerAPI.GetNngLiveData();
                string IconSource = "";
                switch (t)
                {
                    case BoardPMType.PMH:
                        IconSource = liveData?.BoardType == ControllerBoardType.Int ? "intModule_Range_DrawingImage" : "pmhModule_Range_DrawingImage";
                        break;
                    case BoardPMType.PML:
                        IconSource = liveData?.BoardType == ControllerBoardType.Int ? "intModule_Range_DrawingImage" : "pmlModule_Range_DrawingImage";
                        break;
                    case BoardPMType.ExtB:
                    case BoardPMType.ExtA:
                        IconSource = "extModule_Range_DrawingImage";
                        break;
                    case BoardPMType.ATM:
                    case BoardPMType.BPM:
                        IconSource = "atmModule_Range_DrawingImage";
                        break;
                }
                return IconSource;
            };

            // Each BoardPMType value (once, though several names share some) is used directly as a
            // module index, so the enum values and the module indices must stay aligned.
            var infos = Enum.GetValues<BoardPMType>().Distinct().Select(x =>
            (
                ModuleAPI.GetModuleInfoByIndex((int)x),
                ModuleAPI.GetCalDateWithoutRole((int)x),
                x,
                getPMIcon(x)
            ))
            .Where(x =>
            {
                // Modules with a null calibration date are dropped, but an empty string passes on.
                // Under a Date-type reminder it can still be reported, and it is then shown as
                // "------".
                if (x.Item2 == null) return false;
                if (!x.Item1.IsOnline)
                    return false;

                // Each type is checked against its group setting: PMH and PML share the
                // inner-module setting, ExtA uses the external one, ATM and BPM use the ATM one.
                // Any other type is never reported.
                switch (x.x)
                {
                    case BoardPMType.PMH:
                    case BoardPMType.PML:
                        return checkCaliDateSxpire(x.Item2, remindConfig.InnerModuleRemindTime);
                    case BoardPMType.ExtB:
                        return false;//海平面无需校准
                    case BoardPMType.ExtA:
                        return checkCaliDateSxpire(x.Item2, remindConfig.ExterModuleRemindTime);
                    case BoardPMType.ATM:
                    case BoardPMType.BPM:
                        return checkCaliDateSxpire(x.Item2, remindConfig.ATMModuleRemindTime);
                }
                return false;
            }).ToList();

            if (infos != null && infos.Count > 0)
            {
                var warningInfo = new CalibrationRemindWarningDialog();
                // Adds one warning row per due module, with its icon, serial number and the texts
                // of all its ranges.
                infos.ForEach(x => warningInfo.RemindWarningInfos.Add(new CalibrationRemindWarningDialog.RemindWarningInfo
                {
                    Icon = x.Item4,
                    SN = x.Item1.SN,
                    RangeList = x.Item1.Ranges.Select(r => r.RangeText).ToList(),
                    CalibrationDate = String.IsNullOrEmpty(x.Item2) ? "------" : x.Item2
                }));
                // The reminder button asks for a password first. Only a true dialog result opens
                // CalibrationRemindWindow, and the typed value is not used here.
                warningInfo.RemindButtonClickedAction = () =>
                {
                    var strReturnValue = string.Empty;
                    if (OpenPasswordKeyboard(ref strReturnValue) == true)
                    {
                        var win = new CalibrationRemindWindow();
                        win.ShowDialog();
                    }
                };
                warningInfo.ShowDialog();
            }
        }

        /// <summary>
        /// Shows a digit keyboard titled with the localized password label, given the configured
        /// password list and the error text. It returns the dialog's result and copies the typed
        /// value out after the keyboard closes.
        /// </summary>
        private bool? OpenPasswordKeyboard(ref string strReturnValue)
        {
            var lang = LanguageHelper.LanguageResource;
            string title = lang["LAN_Password"];
            List<string> checkValues = SystemConfig.Instance.Passwords;
            string errTip = lang["LAN_PasswordIsError"];

            var digitKeyboard = new DigitalKeyboard((object)title, string.Empty, 0, false, true, false, false, checkValues, true, errTip);
            bool? openResult = digitKeyboard.ShowDialog();
            strReturnValue = digitKeyboard.ReturnValue;
            return openResult;
        }
        #endregion
    }
}
