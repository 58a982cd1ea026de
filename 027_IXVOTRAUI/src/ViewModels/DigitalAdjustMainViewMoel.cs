/*
 * Drives a touch screen for viewing and stepping a pressure controller's setpoint. It subscribes
 * to the controller's live-data event and mirrors each sample into a bound LiveData object. It
 * picks status colours and icon resource keys, shows or closes a module-changing dialog, and
 * splits the target value into nine digit cells. Tapping a digit cell first selects it. Tapping it
 * again steps the setpoint by that digit's place value and sets a matching slew rate. The slew
 * rate read at construction is written back when the setpoint is edited by keyboard and when the
 * view closes, so fine-tune rates do not persist.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using IXVOTRA.UI.Views.Diglog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Obdalio.DotNetEx;


namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// View model for the digital setpoint-adjust screen. Its state is filled by the live-data
    /// handler and read by the command handlers.
    /// </summary>
    public class DigitalAdjustMainViewMoel : WindowViewModelBase
    {
        #region Variable
        /// <summary>
        /// Starts true and gates the meteorology-version automatic range switch in ReceiveLiveData.
        /// </summary>
        private bool _IsMainViewActived = true;
        /// <summary>
        /// Starts at -1 so that the first live sample's auto-zero count is always recorded as a
        /// change.
        /// </summary>
        private int _AutoZeroExecutedCount = -1;
        /// <summary>
        /// Nine display cells, one per character of the signed, zero-padded target text built in
        /// UpdateDigits.
        /// </summary>
        private ObservableCollection<DigitalPressureAdjustInfo> _PressureAdjustDigits;
        /// <summary>
        /// True unless the controller reports 7 display digits.
        /// </summary>
        private bool _IsZoomValue = true;

        /// <summary>
        /// A single instance updated field by field on each sample, so bindings to its properties
        /// stay attached.
        /// </summary>
        private LiveData _LiveData = new LiveData();

        /// <summary>
        /// The index in this list decides the mode. Entry 0 is standard revision and any later
        /// entry is external-module revision. Entry 1 is what EditSetPoint and Control compare
        /// against.
        /// </summary>
        private ObservableCollection<string> _MeteorologyTypeList;
        private string _CurrentMeteorologyType;
        private bool _IsMeteorologyVersion = false;

        /// <summary>
        /// Filled in place by NngClientHelper.GetExtendInfoList on the UI dispatcher for each live
        /// sample.
        /// </summary>
        private ObservableCollection<ExtendInfo> _ExtendInfoList = new ObservableCollection<ExtendInfo>();
        #endregion

        #region Properties
        private ReciprocationDialog _ReciprocationDialog { get; set; } = null;
        private ErrorInfoDialog _ReciprocationErrorDialog { get; set; } = null;

        public ObservableCollection<DigitalPressureAdjustInfo> PressureAdjustDigits { get => _PressureAdjustDigits; set => SetProperty(ref _PressureAdjustDigits, value); }

        public bool IsZoomValue { get => _IsZoomValue; set => SetProperty(ref _IsZoomValue, value); }

        public LiveData LiveData { get => _LiveData; set => SetProperty(ref _LiveData, value); }

        public ObservableCollection<string> MeteorologyTypeList { get => _MeteorologyTypeList; set => SetProperty(ref _MeteorologyTypeList, value); }

        /// <summary>
        /// Slew rate taken from the stored control setup at construction. It is written back to the
        /// controller before a keyboard setpoint edit and on close, which replaces the rate set by
        /// fine-tune steps.
        /// </summary>
        private SlewRate LastSlewRate;

        ControllerRunningStatus LoadVolumeExpanderErrorControlStatus = ControllerRunningStatus.Measuring;

        /// <summary>
        /// Changing the meteorology type sends the matching mode to the controller before the new
        /// value is stored. Null, unchanged and unlisted values are ignored and never reach the
        /// controller.
        /// </summary>
        public string CurrentMeteorologyType
        {
            get => _CurrentMeteorologyType;
            set
            {
                if (value != null && CurrentMeteorologyType != value)
                {
                    int index = MeteorologyTypeList.IndexOf(value);
                    if (index != -1)
                    {
                        // Example: with a two-entry list, selecting entry 0 sends StandardRevision
                        // and selecting entry 1 sends ExternalModuleRevision.
                        MeteorologyMode selectType = index == 0 ? MeteorologyMode.StandardRevision : MeteorologyMode.ExternalModuleRevision;
                        ControllerAPI.SetControllerMeteorologyMode(selectType);
                        SetProperty(ref _CurrentMeteorologyType, value);
                    }
                }
            }
        }

        public bool IsMeteorologyVersion
        {
            get => _IsMeteorologyVersion;
            set => SetProperty(ref _IsMeteorologyVersion, value);
        }

        public ObservableCollection<ExtendInfo> ExtendInfoList  { get => _ExtendInfoList; set => SetProperty(ref _ExtendInfoList, value); }

        /// <summary>
        /// Last signed, padded target text from UpdateDigits. The fine-tune handlers parse it and
        /// index it by cell position, so it must match the cells currently displayed.
        /// </summary>
        private string _FormattedDigitalTagetValueText = string.Empty;
        #endregion

        /// <summary>
        /// Non-null only while a module-changing dialog is open. ReceiveLiveData uses it to know
        /// whether there is a dialog to close.
        /// </summary>
        IXVOTRA.UI.Views.ModuleChangingDialog moduleChangingDialog;

        IXVOTRA.UI.Views.Diglog.LoadVolumeExpanderResetingDialog loadVolumeExpanderResetingDialog;

        #region Commands
        public ICommand EditSetPointCommand { get; set; }
        public ICommand SelectUnitCommand { get; set; }
        public ICommand EditValueCommand { get; set; }
        public ICommand VentCommand { get; set; }
        public ICommand MeasureCommand { get; set; }
        public ICommand ControlCommand { get; set; }
        public ICommand ZeroCommand { get; set; }
        public ICommand ControlSettingCommand { get; set; }
        public ICommand MeasureSettingCommand { get; set; }
        public ICommand FineTuneDecreaseCommand { get; set; }
        public ICommand FineTuneIncreaseCommand { get; set; }

        #endregion
        /// <summary>
        /// Wires each command to its handler and builds the nine digit cells. The live-data
        /// subscription is made last, so cells and commands exist before the first sample can
        /// arrive.
        /// </summary>
        internal DigitalAdjustMainViewMoel() : base()
        {
            EditSetPointCommand = new RelayCommand(EditSetPoint);
            SelectUnitCommand = new RelayCommand(SelectUnit);
            EditValueCommand = new RelayCommand(EditValue);
            VentCommand = new RelayCommand(Vent);
            MeasureCommand = new RelayCommand(Measure);
            ControlCommand = new RelayCommand(Control);
            ZeroCommand = new RelayCommand(Zero);
            ControlCommand = new RelayCommand(Control);
            ZeroCommand = new RelayCommand(Zero);
            ControlSettingCommand = new RelayCommand(ControlSetting);
            MeasureSettingCommand = new RelayCommand(MeasureSetting);

            // The digit commands take the tapped cell as their parameter, so one handler serves
            // every cell.
            FineTuneDecreaseCommand = new RelayCommand<DigitalPressureAdjustInfo>(FineTuneDecrease);
            FineTuneIncreaseCommand = new RelayCommand<DigitalPressureAdjustInfo>(FineTuneIncrease);
            // Captures the slew rate before any fine-tune step changes it on the controller.
            LastSlewRate = CommonData.GetControlSetupInfo().SlewRate;

            #region Init Digits
            // Nine cells are the most UpdateDigits can show. Characters beyond the ninth in the
            // formatted text are not displayed.
            PressureAdjustDigits = new ObservableCollection<DigitalPressureAdjustInfo>()
            {
                new DigitalPressureAdjustInfo (),
                new DigitalPressureAdjustInfo  (),
                new DigitalPressureAdjustInfo  (),
                new DigitalPressureAdjustInfo (),
                new DigitalPressureAdjustInfo (),
                new DigitalPressureAdjustInfo (),
                new DigitalPressureAdjustInfo (),
                new DigitalPressureAdjustInfo (),
                new DigitalPressureAdjustInfo (),
            };
            #endregion


            // 接收数据
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        /// <summary>
        /// 接收实时数据
        /// </summary>
        /// <param name="liveData"></param>
        private void ReceiveLiveData(LiveData liveData)
        {
            // Copies the sample onto the bound LiveData rather than replacing the instance.
            LiveData.IsLiquid = liveData.BoardType == ControllerBoardType.INT;
            LiveData.RangeText = liveData.RangeText;
            LiveData.SetPoint = liveData.TargetValue;

            // Resets the expander error count whenever a valid target differs from the last one
            // seen. LastTargetPV starts as NaN, so the first valid target always counts as a
            // change. A NaN target leaves both fields untouched.
            if (!double.IsNaN(liveData.TargetValue) && (double.IsNaN(LastTargetPV) || LastTargetPV != liveData.TargetValue))
            {
                LastTargetPV = liveData.TargetValue;
                ExpanderErrorCount = 0;
            }

            LiveData.SetPointText = liveData.TargetValueText;
            LiveData.UnitID = liveData.UnitID;
            LiveData.UnitText = liveData.UnitText;
            LiveData.ValueText = liveData.ValueText;
            LiveData.ControlStatus = liveData.ControlStatus;
            LiveData.ManualStepMode = liveData.ManualStepInfo.ManualStepMode;
            LiveData.ManualStepValueText = liveData.ManualStepInfo.ValueStep.ValueStepText;
            LiveData.InnerPVText = liveData.InnerPVText;
            LiveData.OuterPVText = liveData.OuterPVText;
            LiveData.NormalDisplay = liveData.NormalDisplay;

            //根据Digits 切换数字显示
            if (liveData.Digits == 7)
            {
                // A 7-digit display turns zoom off, and any other digit count turns it on.
                IsZoomValue = false;
            }
            else
            {
                IsZoomValue = true;
            }

            #region 数值显示色块
            // Colour priority is over-range red first, then stable green, then a neutral colour
            // chosen by theme.
            if (liveData.IsOverRange == true)
            {
                LiveData.ValueTextColor = "#FF0000";
            }
            else
            {
                if (liveData.IsStabled == true)
                {
                    LiveData.ValueTextColor = "#02803C";
                }
                else
                {
                    if (Configuration.UserConfig.Instance.Theme == ThemeType.LightBlue)
                        LiveData.ValueTextColor = "#111111";
                    else
                        LiveData.ValueTextColor = "#CCCCCC";
                }
            }
            #endregion

            #region 单位显示色块
            // Custom units are shown in green. Otherwise a theme-dependent grey is used.
            if (liveData.IsCustomUnit == true)
            {
                LiveData.UnitTextColor = "#02803C";
            }
            else
            {
                if (Configuration.UserConfig.Instance.Theme == ThemeType.LightBlue)
                    LiveData.UnitTextColor = "#333333";
                else
                    LiveData.UnitTextColor = "#BBBBBB";
            }
            #endregion

            #region 执行自动归零 刷新零位值
            // Only records the latest auto-zero count. No other action is taken here when it
            // changes.
            if (_AutoZeroExecutedCount != liveData.AutoZeroExecutedCount)
            {
                _AutoZeroExecutedCount = liveData.AutoZeroExecutedCount;
            }
            #endregion



            #region 增量模式
            // Invoke blocks this handler until the UI thread has refilled ExtendInfoList, because
            // the collection is bound to the view.
            Application.Current.Dispatcher.Invoke(() =>
            {
                NngClientHelper.GetExtendInfoList(liveData, ExtendInfoList, liveData.StatisticsInfo, liveData.RealTimeInfo);
            });
            #endregion

            #region 控制模式
            LiveData.ControllerMode = liveData.ControllerMode;
            // Modes other than these three leave the previous icon key in place.
            switch (LiveData.ControllerMode)
            {
                case ControlWorkingPattern.HighSpeed:
                    LiveData.ControlModeIconSource = "highSpeedControlMode_ControlSetting_DrawingImage";
                    break;
                case ControlWorkingPattern.Standard:
                    LiveData.ControlModeIconSource = "standardControlMode_ControlSetting_DrawingImage";
                    break;
                case ControlWorkingPattern.Custom:
                    LiveData.ControlModeIconSource = "customControlMode_ControlSetting_DrawingImage";
                    break;
            }
            #endregion

            #region 静音控制
            if (liveData.MuteControlEnable)
            {
                LiveData.MuteControlconSource = "passive_Control_DrawingImage";
            }
            else
            {
                LiveData.MuteControlconSource = "active_Control_DrawingImage";
            }
            #endregion

            #region 测量范围

            // Both fixed-volume flags receive the same incoming value.
            LiveData.VolumeTypeIsFixed = liveData.VolumeTypeIsFixed;
            LiveData.ShowVolumeTypeIsFixed = liveData.VolumeTypeIsFixed;
            LiveData.SetPointLimitsEnable = liveData.SetPointLimitsEnable;
            LiveData.AutoZeroEnable = liveData.AutoZeroEnable;
            LiveData.ZeroEnable = liveData.ZeroEnable;
            LiveData.HeightCorrectionEnable = liveData.HeightCorrectionEnable;
            LiveData.TareEnable = liveData.TareEnable;
            LiveData.FilterEnable = liveData.FilterEnable;
            // The live flags for slew-rate limiting map onto the control-rate and vent-rate enable
            // properties.
            LiveData.ControlPressureRateEnable = liveData.SlewRateLimitEnable;
            LiveData.VentRateEnable = liveData.VentSlewRateLimitEnable;

            #region 量程模式（自动/手动）
            // Any other selection mode keeps the previous range-mode icon.
            if (liveData.RangeSelectionMode == RangeSelectionMode.Manual)
            {
                LiveData.RangeModeIconSource = "manualRange_AutoStep_DrawingImage";
            }
            else if (liveData.RangeSelectionMode == RangeSelectionMode.Auto)
            {
                LiveData.RangeModeIconSource = "autoRange_AutoStep_DrawingImage";
            }
            #endregion

            #region 主模块显示模块图标
            // Picks the module icon key by board type, with a Black or White variant depending on
            // whether the theme is LightBlue. A PMH board that is neither EXT nor INT keeps the
            // previous icon.
            switch (liveData.ControllerPMType)
            {
                case BoardPMType.Unknown:
                case BoardPMType.Controlling:
                    LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme == ThemeType.LightBlue ? "intModule_Black_Range_DrawingImage" : "intModule_White_Range_DrawingImage";
                    break;
                case BoardPMType.PMH:
                    if (liveData.BoardType == ControllerBoardType.EXT)
                    {
                        LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme == ThemeType.LightBlue ? "pmhModule_Black_Range_DrawingImage" : "pmhModule_White_Range_DrawingImage";
                    }
                    else if (liveData.BoardType == ControllerBoardType.INT)
                        LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme == ThemeType.LightBlue ? "intModule_Black_Range_DrawingImage" : "intModule_White_Range_DrawingImage";
                    break;
                case BoardPMType.PML:
                    LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme == ThemeType.LightBlue ? "pmlModule_Black_Range_DrawingImage" : "pmlModule_White_Range_DrawingImage";
                    break;
                case BoardPMType.ExtA:
                case BoardPMType.ExtB:
                    LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme == ThemeType.LightBlue ? "extModule_Black_Range_DrawingImage" : "extModule_White_Range_DrawingImage";
                    break;
                case BoardPMType.ATM:
                case BoardPMType.BPM:
                    LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme == ThemeType.LightBlue ? "atmModule_Black_Range_DrawingImage" : "atmModule_White_Range_DrawingImage";
                    break;
            }
            #endregion
            #endregion

            #region 模块切换
            // The module-changing dialog is shown while a volume expander or adapter is loading
            // and progress is below 100. Any other status, or reaching 100, closes it.
            if (
                liveData.ControlStatus == ControllerRunningStatus.LoadVolumeExpanderOrAdapter
                    && liveData.ControlExecutinngProgress < 100
                )
            {
                // The flag makes the dialog open only once per loading phase, even though samples
                // keep arriving while the condition holds.
                if (isModuleChangingProcess)
                {
                    isModuleChangingProcess = false;
                    // Windows must be created on the UI thread, so the dialog is built and shown
                    // through the dispatcher.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        moduleChangingDialog = new IXVOTRA.UI.Views.ModuleChangingDialog()
                        {
                            IsShow = true
                        };
                        moduleChangingDialog.Show();
                    });
                }
            }
            else
            {
                // A closing sample after the dialog was shown closes it and hands activation back
                // to its owner window.
                if (moduleChangingDialog != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        moduleChangingDialog.Close();
                        var mainWindow = Window.GetWindow(moduleChangingDialog).Owner;
                        if (mainWindow != null)
                        {
                            mainWindow.Activate();
                        }
                        // Cleared inside the dispatcher call so later samples do not try to close
                        // the same dialog again.
                        moduleChangingDialog = null;
                    });
                }

                // Reached only when loading status is still reported with progress at 100 or more.
                // In that case measurement is set with false.
                if (liveData.ControlStatus == ControllerRunningStatus.LoadVolumeExpanderOrAdapter)
                {
                    ControllerAPI.SetMeasure(false);
                }

                // Re-arms the dialog for the next loading phase.
                isModuleChangingProcess = true;
            }

            #endregion

            #region 气象版额外操作

            // In the meteorology version, while the main view is active, an online external module
            // is forced as the selected range. This is done whenever the controller is on any
            // other module type.
            if (liveData.IsExternalModuleOnline && IsMeteorologyVersion && _IsMainViewActived)
            {
                if (liveData.ControllerPMType != BoardPMType.EXE)
                {
                    NngControlRangeInfo rangeInfo = ControllerAPI.GetRangeInfo();
                    // Finds the EXE module and takes the control-range index of its first range.
                    // If there is no EXE module, the index stays null and nothing is changed.
                    NngControlPM externalModule = rangeInfo.Modules.FirstOrDefault(o => o.BoardPMType == BoardPMType.EXE);
                    int? index = externalModule?.Ranges.First()?.ControlRangeIndex;
                    if (index.HasValue)
                    {
                        // The index is selected first and manual range mode is set afterwards, so
                        // auto ranging does not move away from the chosen range.
                        ControllerAPI.SetRangeSelectedIndex(index.Value);
                        ControllerAPI.SetRangeSelectionMode(RangeSelectionMode.Manual);
                    }
                }
            }


            #endregion

            // Digits are rebuilt from the target value, not from the measured value.
            UpdateDigits(liveData.TargetValue, liveData.Digits, liveData.Decimals);
        }

        /// <summary>
        /// Turns the target value into a sign character followed by a zero-padded number and
        /// spreads it across the digit cells. The work is queued on the UI dispatcher with
        /// BeginInvoke, so it runs after this call returns.
        /// </summary>
        private void UpdateDigits(double pressure, int digits, int decimals)
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                #region Update Digital
                // The digit and decimal counts go to the ToString extension from Obdalio.DotNetEx,
                // and the result is trimmed before padding.
                _FormattedDigitalTagetValueText = pressure.ToString(digits, decimals).Trim();
                if (_FormattedDigitalTagetValueText.Contains('.')) /// 如果是小数那个整个Digits就会少一位
                {
                    // The dot takes up one character, so the pad width grows by one. Example: if
                    // the text is "12.5" and digits is 6, the width becomes 7 and the result is
                    // "+00012.5".
                    digits++;
                }
                if (pressure >= 0)
                {
                    // Non-negative values, zero included, get an explicit "+", so the sign always
                    // sits in cell 0.
                    _FormattedDigitalTagetValueText = "+" + _FormattedDigitalTagetValueText.PadLeft(digits, '0');
                }
                else
                {
                    // The minus sign is removed before padding so zeros go between the sign and
                    // the number. Example: "-3.2" with digits 4 becomes width 5 and gives
                    // "-003.2". PadLeft never shortens text that is already longer than the width.
                    var originV = _FormattedDigitalTagetValueText.Replace("-", "");
                    _FormattedDigitalTagetValueText = "-" + originV.PadLeft(digits, '0');
                }

                // Cells past the end of the text are hidden and cleared. Characters past the ninth
                // cell have no cell to go into.
                for (int i = 0; i < PressureAdjustDigits.Count; i++)
                {
                    if (i < _FormattedDigitalTagetValueText.Length)
                    {
                        PressureAdjustDigits[i].Index = i;
                        PressureAdjustDigits[i].isVisible = true;

                        // Dot and sign cells are marked IsDot and made unselectable, so the
                        // fine-tune handlers ignore taps on them.
                        if (_FormattedDigitalTagetValueText[i] == '.')
                        {
                            PressureAdjustDigits[i].Value = ".";
                            PressureAdjustDigits[i].IsDot = true;
                            PressureAdjustDigits[i].isEnableSelected = false;
                        }
                        else if (_FormattedDigitalTagetValueText[i] == '-')
                        {
                            PressureAdjustDigits[i].Value = "-";
                            PressureAdjustDigits[i].IsDot = true;
                            PressureAdjustDigits[i].isEnableSelected = false;
                        }
                        else if (_FormattedDigitalTagetValueText[i] == '+')
                        {
                            PressureAdjustDigits[i].Value = "+";
                            PressureAdjustDigits[i].IsDot = true;
                            PressureAdjustDigits[i].isEnableSelected = false;
                        }
                        else
                        {
                            // Only real digit characters can be selected for fine tuning.
                            PressureAdjustDigits[i].Value = _FormattedDigitalTagetValueText[i].ToString();
                            PressureAdjustDigits[i].IsDot = false;
                            PressureAdjustDigits[i].isEnableSelected = true;
                        }
                    }
                    else
                    {
                        PressureAdjustDigits[i].isVisible = false;
                        PressureAdjustDigits[i].Value = null;
                    }
                }
                #endregion
            });
        }

        #region Commands Method

        /// <summary>
        /// FineTunt
        /// </summary>
        /// <param name="info"></param>
        private void FineTuneIncrease(DigitalPressureAdjustInfo info)
        {

            // The first tap on a digit only moves the selection to it. A second tap on the already
            // selected digit steps the value. Sign and dot cells do nothing because
            // they are never selectable.
            if (info.isEnableSelected && !info.IsSelected)
            {
                // Clears every other selection so that only one cell is selected at a time.
                ResetSelectOfDigitalPressureAdjustInfo();
                info.IsSelected = true;
            }
            else if (info.isEnableSelected)
            {
                // If the text does not parse, nothing is sent to the controller.
                double slew = 0;
                // The value stepped is the last formatted target text, not the live reading.
                if (info?.Index < _FormattedDigitalTagetValueText.Length && double.TryParse(_FormattedDigitalTagetValueText, out double current))
                {
                    int dotIndex = _FormattedDigitalTagetValueText.IndexOf('.');
                    if (dotIndex != -1)
                    {
                        // The place value comes from the cell's distance to the dot. Cells left of
                        // the dot are one closer because the dot itself is skipped. Example: in
                        // "+0012.50" the dot is at 5. Cell 4 gives 10^0 = 1, cell 6 gives 10^-1 =
                        // 0.1, and cell 7 gives 0.01.
                        int e = dotIndex - info.Index > 0 ? dotIndex - info.Index - 1 : dotIndex - info.Index;
                        slew = Math.Pow(10, (e));
                    }
                    else
                    {
                        // Without a dot, the last cell is the units place. Example: in "+01234"
                        // (length 6), cell 5 gives 1 and cell 2 gives 1000.
                        int e = _FormattedDigitalTagetValueText.Length - info.Index - 1;
                        slew = Math.Pow(10, e);
                    }

                    var target = current + slew;

                    // The step size is also passed on, so the controller's slew rate is scaled to
                    // the digit tapped. The boolean result is not used here.
                    FineTuneTarget(target, slew);
                }
            }
        }

        /// <summary>
        /// Clears the selected flag on all nine cells.
        /// </summary>
        private void ResetSelectOfDigitalPressureAdjustInfo()
        {
            foreach (var item in PressureAdjustDigits)
            {
                if (item.IsSelected)
                    item.IsSelected = false;
            }
        }

        /// <summary>
        /// Works like FineTuneIncrease, including select-then-step and the place-value rule, but
        /// subtracts the step.
        /// </summary>
        private void FineTuneDecrease(DigitalPressureAdjustInfo info)
        {
            if (info.isEnableSelected && !info.IsSelected)
            {
                ResetSelectOfDigitalPressureAdjustInfo();
                info.IsSelected = true;
            }
            else if (info.isEnableSelected)
            {
                double slew = 0;

                if (info?.Index < _FormattedDigitalTagetValueText.Length && double.TryParse(_FormattedDigitalTagetValueText, out double current))
                {
                    int dotIndex = _FormattedDigitalTagetValueText.IndexOf('.');
                    if (dotIndex != -1)
                    {
                        int e = dotIndex - info.Index > 0 ? dotIndex - info.Index - 1 : dotIndex - info.Index;
                        slew = Math.Pow(10, (e));
                    }
                    else
                    {
                        int e = _FormattedDigitalTagetValueText.Length - info.Index - 1;
                        slew = Math.Pow(10, e);
                    }
                    // Example: "+0012.50" with cell 6 selected gives 12.5 - 0.1 = 12.4 as the
                    // requested target.
                    var target = current - slew;

                    FineTuneTarget(target, slew);
                }
            }
        }

        /// <summary>
        /// Sends a fine-tuned target to the controller after checking that it lies within the
        /// target's lower and upper range values. A target outside that range plays the error sound
        /// and sends nothing.
        /// </summary>
        private bool FineTuneTarget(double target, double slew)
        {
            var controller = CommonData.GetControlSetupInfo();
            NngTargetInfo targetInfo = ControllerAPI.GetTargetInfo();

            if (target < targetInfo.Lrv || target > targetInfo.Urv)
            {
                SoundHelper.PlayErrorAudio();
                return false;
            }
            // Because of the short-circuit &&, the slew rate is set only if SetTarget succeeds.
            // The rate is enabled and equals half the step, in the units from the stored control
            // setup. Example: a 0.1 step gives a rate of 0.05.
            return
                ControllerAPI.SetTarget(target, targetInfo.UnitId, false).IsSuccess &&
                ControllerAPI.SetSlewRate((byte)1, slew * 0.5, controller.SlewRate.UnitId, controller.SlewRate.RateUnitId);
        }

        /// <summary>
        /// Opens the setpoint keyboard and sends the entered value to the controller. If the
        /// controller reports no target info, it returns without doing anything.
        /// </summary>
        private void EditSetPoint()
        {
            LanguageResource lang = LanguageHelper.LanguageResource;

            var targetInfo = ControllerAPI.GetTargetInfo();
            if (targetInfo == null)
            {
                return;
            }
            var liveData = ControllerAPI.GetLiveData();


            // In the meteorology version, with the second meteorology type selected and no
            // external module online, control is refused and an error dialog is shown instead of
            // the keyboard.
            if (IsMeteorologyVersion && CurrentMeteorologyType == MeteorologyTypeList[1] && !liveData.IsExternalModuleOnline)
            {
                ErrorInfoDialog errorInfoDialog = new ErrorInfoDialog(lang["LAN_SetPoint"], lang["LAN_VerificationBoxControlLimit"]);
                errorInfoDialog.ShowDialog();
            }
            else
            {
                var unit = " " + targetInfo.UnitText;
                // The keyboard is limited to the target's range. Zero is offered as an extra
                // allowed value only when InputZeroEnable is set, and NaN is passed otherwise.
                SetpointKeyboard dialog = new SetpointKeyboard(lang["LAN_SetPoint"], new ValueRangeType(targetInfo.Lrv, targetInfo.Urv, unit, true, true, targetInfo.InputZeroEnable ? 0 : double.NaN), targetInfo.TargetValueText);
                var flag = dialog.ShowDialog();
                if ((bool)flag)
                {
                    if (LastSlewRate != null)
                    {
                        // The saved slew rate is restored before the new target is set, so a rate
                        // left over from fine-tune steps does not govern the keyboard-entered
                        // change.
                        ControllerAPI.SetSlewRate((byte)(LastSlewRate.Enabled ? 1 : 0), LastSlewRate.SlewRatePerSeconds, LastSlewRate.UnitId, LastSlewRate.RateUnitId);
                    }
                    // The dialog's text is parsed with double.Parse, which throws if the text is
                    // not a number. The target's own unit and PType are sent with it.
                    var result = ControllerAPI.SetTarget(double.Parse(dialog.ReturnValue), targetInfo.UnitId, targetInfo.PType);
                    if (!result.IsSuccess)
                    {
                        ErrorInfoDialog errorInfoDialog = new ErrorInfoDialog(lang["LAN_SetPoint"], Framework.NngMutualInfoHelper.GetSystemErrorMessage(result.Code));
                        errorInfoDialog.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Shows the unit picker. After a confirmed choice, it applies the selected unit ID to the
        /// current range and reports failure in an information dialog.
        /// </summary>
        private void SelectUnit()
        {
            var selectUnit = new SelectUnitWindow();
            var dialog = selectUnit.ShowDialog();

            if ((bool)dialog == true)
            {
                var flag = ModuleAPI.SetCurrentRangeUnit((selectUnit.DataContext as SelectUnitViewModel).SelectUnitID);

                if (flag == false)
                {
                    LanguageResource lang = LanguageHelper.LanguageResource;
                    InformationDialog informationDialog = new InformationDialog(lang["LAN_Setting"], CombineMultiLanguage(new List<string>{
                        lang["LAN_Setting"],
                        lang["LAN_Failed"]
                    }));
                    informationDialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Tapping the value opens the same setpoint editor as the setpoint button.
        /// </summary>
        private void EditValue()
        {
            EditSetPoint();
        }

        /// <summary>
        /// Requests venting and shows a failure dialog if the controller rejects it.
        /// </summary>
        private void Vent()
        {
            var res = ControllerAPI.SetVent();

            if (!res)
            {
                LanguageResource lang = LanguageHelper.LanguageResource;
                InformationDialog informationDialog = new InformationDialog(lang["LAN_Evacuate"], CombineMultiLanguage(new List<string>{
                    lang["LAN_Evacuate"],
                    lang["LAN_Failed"]
                }));
                informationDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Switches the controller to measuring and reports failure. This is the call without an
        /// argument, unlike the SetMeasure(false) call in the module-change handling.
        /// </summary>
        private void Measure()
        {
            var result = ControllerAPI.SetMeasure();

            if (!result)
            {
                LanguageResource lang = LanguageHelper.LanguageResource;
                InformationDialog informationDialog = new InformationDialog(lang["LAN_Measure"], CombineMultiLanguage(new List<string>{
                    lang["LAN_Measure"],
                    lang["LAN_Failed"]
                }));
                informationDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Starts pressure control with the same meteorology guard as EditSetPoint, including its
        /// setpoint title. A failed start shows the controller's error message.
        /// </summary>
        private void Control()
        {
            LanguageResource lang = LanguageHelper.LanguageResource;
            var targetInfo = ControllerAPI.GetTargetInfo();
            if (targetInfo == null)
                return;
            var liveData = ControllerAPI.GetLiveData();
            if (IsMeteorologyVersion && CurrentMeteorologyType == MeteorologyTypeList[1] && !liveData.IsExternalModuleOnline)
            {
                ErrorInfoDialog errorInfoDialog = new ErrorInfoDialog(lang["LAN_SetPoint"], lang["LAN_VerificationBoxControlLimit"]);
                errorInfoDialog.ShowDialog();
            }
            else
            {
                var control = ControllerAPI.SetControl();
                if (!control.IsSuccess)
                {
                    ErrorInfoDialog errorInfoDialog = new ErrorInfoDialog(lang["LAN_Control"], Framework.NngMutualInfoHelper.GetSystemErrorMessage(control.Code));
                    errorInfoDialog.ShowDialog();
                }
            }
        }

        private void Zero()
        {

            // ZeroEnable comes from the most recent live sample. Until a sample has set it, the
            // flag holds the LiveData default.
            if (!LiveData.ZeroEnable) return;
            #region 检查零位时调压前位压力值是否为高压(根据不同配置下的最高位压，如果大于该压力值就判定当压力时高压)
            // A true result means the pressure before venting is judged high. The user is then
            // shown that pressure and unit, and no zero is attempted.
            var result = ControllerAPI.GetVentBeforeZero(out string ventPressure, out string unitText);
            if (result)
            {
                LanguageResource lang = LanguageHelper.LanguageResource;
                string notify = string.Format(lang["LAN_ZeroHighPressureTip"], $"({ventPressure} {unitText})");
                InformationDialog informationDialog = new InformationDialog(lang["LAN_Tip"], notify);
                informationDialog.ShowDialog();
            }
            else
            {
                ZeroDialog dialog = new ZeroDialog();
                var dialogResult = dialog.ShowDialog();
                // A cancelled dialog or a null dialog result is reported as a failed zero, the
                // same as an explicit failure.
                if (!dialogResult.GetValueOrDefault())
                {
                    LanguageResource lang = LanguageHelper.LanguageResource;
                    InformationDialog informationDialog = new InformationDialog(lang["LAN_ZeroClearing"], CombineMultiLanguage(new List<string>{
                        lang["LAN_ZeroClearing"],
                        lang["LAN_Failed"]
                    }));
                    informationDialog.ShowDialog();
                }
            }

            #endregion

        }

        /// <summary>
        /// Opens the control parameter preview as a modal window.
        /// </summary>
        private void ControlSetting()
        {
            ParamsPreviewWindow param = new ParamsPreviewWindow();
            param.ShowDialog();
        }

        /// <summary>
        /// Opens the measurement settings as a modal window with an empty string argument.
        /// </summary>
        private void MeasureSetting()
        {
            MeasureSettingWindow meaSet = new MeasureSettingWindow("");
            meaSet.ShowDialog();
        }

        #region 静压、气体交换 复位
        /// <summary>
        /// OperationState转换成错误代码
        /// </summary>
        /// <returns></returns>
        private int ConvertReciprocationErrorCode(int statecode)
        {
            // Maps an OperationState code to an ErrorCode. Any state not listed here maps to
            // ExceptionHasOccurred.
            var errorcode = (int)ErrorCode.ExceptionHasOccurred;
            switch (statecode)
            {
                case (int)OperationState.Reverting:
                    errorcode = (int)ErrorCode.ReturningToDefault;
                    break;
                case (int)OperationState.ReciprocationFinished:
                    errorcode = (int)ErrorCode.RecoverySuccess;
                    break;
                case (int)OperationState.ReciprocationUnfinished:
                    errorcode = (int)ErrorCode.RecoveryUnfinishedAndInterrupted;
                    break;
                case (int)OperationState.Checking:
                    errorcode = (int)ErrorCode.Checking;
                    break;
                case (int)OperationState.ProcessFailed:
                    errorcode = (int)ErrorCode.PerformingOperationFailed;
                    break;
            }
            return errorcode;
        }
        #endregion

        /// <summary>
        /// Opens the system settings as a modal window.
        /// </summary>
        public override void SystemSettings()
        {
            SystemSettingWindow systemSetting = new SystemSettingWindow();
            systemSetting.ShowDialog();
        }

        /// <summary>
        /// 主界面隐藏之前做保存处理
        /// </summary>
        /// <param name="e"></param>
        public override void OnClosed(EventArgs e)
        {
            // Writes the slew rate captured at construction back to the controller before the base
            // close logic runs. This undoes any rate set by fine-tune steps.
            ControllerAPI.SetSlewRate((byte)(LastSlewRate.Enabled ? 1 : 0), LastSlewRate.SlewRatePerSeconds, LastSlewRate.UnitId, LastSlewRate.RateUnitId);
            base.OnClosed(e);
        }
        #endregion

        #region MyRegion


        /// <summary>
        /// True means the next loading-phase sample may open the module-changing dialog. It is set
        /// false while the dialog is up and reset once loading ends.
        /// </summary>
        private bool isModuleChangingProcess = true;
        /// <summary>
        /// Reset to zero whenever the live target value changes.
        /// </summary>
        private int ExpanderErrorCount = 0;

        /// <summary>
        /// NaN until the first valid target arrives, so that first target always counts as a
        /// change.
        /// </summary>
        private double LastTargetPV= double.NaN;
        #endregion

    }
}
