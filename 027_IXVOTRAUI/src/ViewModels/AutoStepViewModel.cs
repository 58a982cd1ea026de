/*
 * Drives the automatic stepping screen. It pulls the stored step settings from the controller,
 * turns them into a one-line summary, and sends start, continue, pause, stop, skip, vent, zero and
 * unit requests through the NngClient APIs. The constructor enters auto-step mode, subscribes to
 * pushed live data and loads the settings. Each push then updates the readings, icons, run-state
 * flags and extension info list. IsInStop, IsInPause and IsFinishedStateSet are set only by those
 * pushes and read by the commands and navigation overrides, which exit auto-step mode and
 * unsubscribe before leaving. After any dialog that can change settings or units, GetAutoStepInfo
 * runs before RefreshAutoStep, because the summary is built from the model that GetAutoStepInfo
 * fills.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    public class AutoStepViewModel : WindowViewModelBase
    {
        private Timer _SupplyAlarmTimer = null;   // 氧传感器提示警报的定时器。0.5秒1次刷新

        #region 属性

        /// <summary>
        /// Holds the readings shown on screen; ReceiveLiveData writes into its properties in place
        /// rather than assigning a new object.
        /// </summary>
        private LiveData _LiveData = new LiveData();
        public LiveData LiveData
        {
            get { return _LiveData; }
            set 
            {
                this.SetProperty(ref _LiveData, value);
            }
        }

        /// <summary>
        /// Filled by GetAutoStepInfo from the controller's stored settings; RefreshAutoStep only
        /// formats what is already here, so it must be loaded first.
        /// </summary>
        private AutoStepModel _AutoStep = new AutoStepModel();
        public AutoStepModel AutoStep
        {
            get { return _AutoStep; }
            set
            {
                this.SetProperty(ref _AutoStep, value);
            }
        }

        /// <summary>
        /// Set true by a pushed Pause state and cleared by Stop or InProgress; Start reads it to
        /// choose between continuing a paused run and starting a new one.
        /// </summary>
        private bool _IsInPause = false;
        public bool IsInPause
        {
            get { return _IsInPause; }
            set 
            {
                this.SetProperty(ref _IsInPause, value);
            }
        }

        /// <summary>
        /// Starts true, so before the first push arrives units can be chosen and navigating away
        /// asks no question; a pushed InProgress clears it and a pushed Stop sets it again.
        /// </summary>
        private bool _IsInStop = true;
        public bool IsInStop
        {
            get { return _IsInStop; }
            set
            {
                this.SetProperty(ref _IsInStop, value);
            }
        }

        /// <summary>
        /// Guard for SetFinishedState. It starts true, so a Stop seen before any InProgress sends
        /// no finishing command; InProgress clears it, and the first Stop after that sets it back.
        /// </summary>
        private bool _IsFinishedStateSet = true;
        public bool IsFinishedStateSet
        {
            get { return _IsFinishedStateSet; }
            set
            {
                this.SetProperty(ref _IsFinishedStateSet, value);
            }
        }

        /// <summary>
        /// 当前轮次
        /// </summary>
        private int _CurrentCycleNum = 1;
        public int CurrentCycleNum
        {
            get { return _CurrentCycleNum; }
            set
            {
                this.SetProperty(ref _CurrentCycleNum, value);
            }
        }

        /// <summary>
        /// 当前点
        /// </summary>
        private int _CurrentPointNum = 1;
        public int CurrentPointNum
        {
            get { return _CurrentPointNum; }
            set
            {
                this.SetProperty(ref _CurrentPointNum, value);
            }
        }

        /// <summary>
        /// CycleCount and CycleCountText are overwritten from every push that carries auto-step
        /// info; a count of 0 is shown as "+∞".
        /// </summary>
        private int _CycleCount = 1;
        public int CycleCount
        {
            get { return _CycleCount; }
            set
            {
                this.SetProperty(ref _CycleCount, value);
            }
        }

        private string _CycleCountText = "1";
        public string CycleCountText
        {
            get { return _CycleCountText; }
            set
            {
                this.SetProperty(ref _CycleCountText, value);
            }
        }

        /// <summary>
        /// Taken from the pushed payload, not from the settings loaded by GetAutoStepInfo, so it
        /// reflects what the controller is actually running.
        /// </summary>
        private int _PointCount = 1;
        public int PointCount
        {
            get { return _PointCount; }
            set
            {
                this.SetProperty(ref _PointCount, value);
            }
        }



        /// <summary>
        /// Set to the inverse of the pushed IsUpProcess flag, and also cleared when a Stop state
        /// arrives.
        /// </summary>
        private bool _IsShowDownArrow = false;
        /// <summary>
        /// 是否显示下箭头
        /// </summary>
        public bool IsShowDownArrow
        {
            get { return _IsShowDownArrow; }
            set
            {
                this.SetProperty(ref _IsShowDownArrow, value);
            }
        }

        /// <summary>
        /// Rebuilt by RefreshAutoStep, which clears it first and then assigns the joined summary.
        /// </summary>
        private string _AutoStepSettingText = string.Empty;
        /// <summary>
        /// 自动步骤设置内容
        /// </summary>
        public string AutoStepSettingText
        {
            get { return _AutoStepSettingText; }
            set
            {
                this.SetProperty(ref _AutoStepSettingText, value);
            }
        }

       
        /// <summary>
        /// PreviousPointText and NextPointText are copied unchanged from each pushed auto-step
        /// payload.
        /// </summary>
        private string _PreviousPointText = string.Empty;
        /// <summary>
        /// 上一点文本
        /// </summary>
        public string PreviousPointText
        {
            get { return _PreviousPointText; }
            set
            {
                this.SetProperty(ref _PreviousPointText, value);
            }
        }

        private string _NextPointText = string.Empty;
        /// <summary>
        /// 下一点文本
        /// </summary>
        public string NextPointText
        {
            get { return _NextPointText; }
            set
            {
                this.SetProperty(ref _NextPointText, value);
            }
        }

        /// <summary>
        /// Changed in place by NngClientHelper.GetExtendInfoList on the dispatcher, and read there
        /// by the blink timer as well, so both accesses share one thread.
        /// </summary>
        private ObservableCollection<ExtendInfo> _ExtendInfoList = new ObservableCollection<ExtendInfo>();
        /// <summary>
        /// 拓展信息列表
        /// </summary>
        public ObservableCollection<ExtendInfo> ExtendInfoList
        {
            get { return _ExtendInfoList; }
            set
            {
                this.SetProperty(ref _ExtendInfoList, value);
            }
        }

        #endregion

        #region 命令

        /// <summary>
        /// Bound from the view; the constructor wires each one to a single private handler below.
        /// </summary>
        public System.Windows.Input.ICommand SettingCommand { get; set; }
        public System.Windows.Input.ICommand VentCommand { get; set; }
        public System.Windows.Input.ICommand ZeroCommand { get; set; }
        public System.Windows.Input.ICommand StartCommand { get; set; }
        public System.Windows.Input.ICommand PauseCommand { get; set; }
        public System.Windows.Input.ICommand StopCommand { get; set; }

        public System.Windows.Input.ICommand PreviousPointCommand { get; set; }
        public System.Windows.Input.ICommand NextPointCommand { get; set; }
        public System.Windows.Input.ICommand EditExtendInfoCommand { get; set; }
        public System.Windows.Input.ICommand SelectUnitCommand { get; set; }


        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        public AutoStepViewModel()
        {
            // SettingCommand carries a string parameter that Setting compares with "False" to
            // decide whether the settings dialog may edit.
            this.SettingCommand = new RelayCommand<string>(Setting);
            this.VentCommand = new RelayCommand(Vent);
            this.ZeroCommand = new RelayCommand(Zero);
            this.StartCommand = new RelayCommand(Start);
            this.PauseCommand = new RelayCommand(Pause);
            this.StopCommand = new RelayCommand(Stop);
            this.PreviousPointCommand = new RelayCommand(PreviousPoint);
            this.NextPointCommand = new RelayCommand(NextPoint);
            this.EditExtendInfoCommand = new RelayCommand(EditExtendInfo);
            this.SelectUnitCommand = new RelayCommand(SelectUnit);

            //通知夹具进入自动步骤
            IXVOTRA.NngClient.API.APPAPI.EnterAutoStep();

            // 接收NNG推送的实时数据
            IXVOTRA.NngClient.API.ControllerAPI.LiveDataReceived += ReceiveLiveData;

            // Must come before RefreshAutoStep, which only formats the values this call places in
            // AutoStep.
            GetAutoStepInfo();

            RefreshAutoStep();

            // 启动氧传感器提示警报的定时器
            _SupplyAlarmTimer = new Timer(RefreshSupplyAlarm, null, Timeout.Infinite, Timeout.Infinite);
            // Fires the callback once, straight away. The callback then re-arms itself with a 500
            // ms delay, so the alarm entry toggles every half second and completes one blink per
            // second.
            _SupplyAlarmTimer.Change(TimeSpan.Zero, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// 刷新氧传感器提示警报的定时器
        /// </summary>
        /// <param name="state"></param>
        private void RefreshSupplyAlarm(object state)
        {
            // The timer callback runs on a thread-pool thread, so ExtendInfoList is read on the
            // dispatcher, where the list is also changed.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Only the first entry of type SensorSupplyAlarm is toggled; if the list has none,
                // the tick does nothing except re-arm.
                ExtendInfo supplyAlarm = ExtendInfoList.FirstOrDefault(o => o.Type == Common.Enum.ExtendInfoType.SensorSupplyAlarm);
                if (supplyAlarm != null)
                {
                    // 实现闪烁
                    supplyAlarm.IsShowSupplyAlarm = !supplyAlarm.IsShowSupplyAlarm;
                }
            });
            // The timer is one-shot and is re-armed only after the work is done, so ticks never
            // overlap; it is disposed when the window closes.
            try
            {
                // If OnClosed disposed the timer between the tick and this call, Change throws
                // ObjectDisposedException, which is swallowed so the callback simply ends without
                // re-arming.
                _SupplyAlarmTimer.Change(500, Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public override void OnClosed(EventArgs e)
        {
            // Stops further ticks; a callback that is already running ends through the
            // ObjectDisposedException catch in RefreshSupplyAlarm.
            _SupplyAlarmTimer.Dispose();
            base.OnClosed(e);
        }



        /// <summary>
        /// 获取自动步骤信息
        /// </summary>
        private void GetAutoStepInfo()
        {
            // Fetches the settings and the point table in one request; the rest of the method
            // copies them into AutoStep together with their display texts.
            IXVOTRA.NngComm.BusinessModel.APP.NngAutoStepSettting option = IXVOTRA.NngClient.API.APPAPI.GetAutoStepOption();
            IXVOTRA.NngComm.BusinessModel.APP.NngAutoStepOption autoStepInfo = option.AutoStepOption;
            IXVOTRA.NngComm.BusinessModel.APP.NngAutoStepPointCollections points = option.AutoStepPoints;

            //步骤模式
            switch (autoStepInfo.StepMode)
            {
                // Maps the received step mode onto the view's StepMode values; a value outside
                // these four cases leaves the previously held mode in place.
                case IXVOTRA.Common.Enum.StepMode.StepPoint:
                    AutoStep.StepModeInfo.StepMode = StepMode.StepPoint;
                    break;
                case IXVOTRA.Common.Enum.StepMode.Percentage:
                    AutoStep.StepModeInfo.StepMode = StepMode.Percentage;
                    break;
                case IXVOTRA.Common.Enum.StepMode.EngineeringUnit:
                    AutoStep.StepModeInfo.StepMode = StepMode.EngineeringUnit;
                    break;
                case IXVOTRA.Common.Enum.StepMode.Custom:
                    AutoStep.StepModeInfo.StepMode = StepMode.Custom;
                    break;
            }

            //行程模式
            switch (autoStepInfo.TravelMode)
            {
                // A travel mode other than these two leaves CurrentTripMode unchanged, and
                // RefreshAutoStep then uses whatever value it already held.
                case TravelMode.RoundTrip:
                    AutoStep.CurrentTripMode = StepTripMode.Round;
                    break;
                case TravelMode.OneWay:
                    AutoStep.CurrentTripMode = StepTripMode.Single;
                    break;
            }

            // Any finishing status other than Measure, Control or Vent becomes Control.
            AutoStep.CurrentFinishRunningStatus = ConvertRunningStatus(autoStepInfo.RunningStatusWhenFinished);

            AutoStep.CycleCount = autoStepInfo.Cycles;
            // Zero cycles is shown as "+∞"; for example, 0 gives "+∞" and 5 gives "5".
            AutoStep.CycleCountText = autoStepInfo.Cycles == 0 ? "+∞" : autoStepInfo.Cycles.ToString();

            AutoStep.CycleInterval = autoStepInfo.CyclesIntervalTimeSeconds;
            AutoStep.CycleIntervalText = autoStepInfo.CyclesIntervalTimeSeconds.ToString() + " s";

            AutoStep.DwellTime = autoStepInfo.DwellTimeSeconds;
            AutoStep.DwellTimeText = autoStepInfo.DwellTimeSeconds.ToString() + " s";

            AutoStep.PointCount = autoStepInfo.PointCount;

            AutoStep.PercentageValue = autoStepInfo.PercentValue;
            AutoStep.PercentageValueText = autoStepInfo.PercentValue.ToString() + " %";

            AutoStep.StepValue = autoStepInfo.StepValue;
            // The unit name is appended with no space, so a step value of 5 with unit name kPa
            // reads "5kPa".
            AutoStep.StepValueText = autoStepInfo.StepValue.ToString() + autoStepInfo.PUnitName;

            AutoStep.Range.Lower = autoStepInfo.RangeLower;
            AutoStep.Range.Upper = autoStepInfo.RangeUpper;
            // Range.Symbol and StepValueText both carry the current unit name, which is why
            // SelectUnit reloads through this method after a unit change.
            AutoStep.Range.Symbol = autoStepInfo.PUnitName;
            // Called only after Lower, Upper and Symbol have all been assigned.
            AutoStep.Range.RefreshDesc();

            // A new collection is assigned on every load instead of clearing the old one, so a
            // reload fully replaces the previous point list.
            AutoStep.PointList = new ObservableCollection<StepPointInformation>();
            List<string> pointList = new List<string>();

            for (int i = 0; i < points.Points.Count; i++)
            {                
                // Disabled points are skipped, but PointIndex keeps each point's 1-based position
                // in the full table. With points 1 and 3 enabled and point 2 disabled, the list
                // holds indices "1" and "3".
                if (!points.Points[i].IsEnable)
                {
                    continue;
                }
                else
                {
                    AutoStep.PointList.Add(new StepPointInformation()
                    {
                        PointIndex = (i + 1).ToString(),
                        PointValue = points.Points[i].PointValue.ToString()
                    });
                    pointList.Add(points.Points[i].PointValue.ToString());
                }
            }

            // Enabled point values are joined with "; ", giving for example "10; 20; 30"; the text
            // is empty when no point is enabled.
            AutoStep.PointListText = string.Join("; ", pointList.ToArray());
        }


        /// <summary>
        /// Translates the controller's finishing status into the view's enum, starting from Control
        /// and falling back to it for any unlisted value.
        /// </summary>
        private AutoStepRunningStatus ConvertRunningStatus(Common.Enum.ControllerRunningStatus status)
        {
            AutoStepRunningStatus stepRunningStatus = AutoStepRunningStatus.Control;

            switch (status)
            {
                case Common.Enum.ControllerRunningStatus.Measure:
                    stepRunningStatus = AutoStepRunningStatus.Measure;
                    break;
                case Common.Enum.ControllerRunningStatus.Control:
                    stepRunningStatus = AutoStepRunningStatus.Control;
                    break;
                case Common.Enum.ControllerRunningStatus.Vent:
                    stepRunningStatus = AutoStepRunningStatus.Vent;
                    break;
                default:
                    stepRunningStatus = AutoStepRunningStatus.Control;
                    break;
            }

            return stepRunningStatus;
        }

        /// <summary>
        /// Builds the one-line summary from the trip mode label, the step mode label, cycle count,
        /// interval, dwell time, one mode-specific value and the range description. The
        /// mode-specific value is the configured point count for StepPoint, the percentage for
        /// Percentage, the step value for EngineeringUnit and the number of enabled points for
        /// Custom.
        /// </summary>
        private void RefreshAutoStep()
        {
            AutoStepSettingText = string.Empty;
            List<string> tempList = new List<string>();
            LanguageResource resource = LanguageHelper.LanguageResource;

            if (AutoStep.CurrentTripMode == StepTripMode.Round)
            {
                tempList.Add(resource["LAN_RoundTrip"]);
            }
            else if (AutoStep.CurrentTripMode == StepTripMode.Single)
            {
                tempList.Add(resource["LAN_OneWay"]);
            }

            // If the mode matches none of the cases, only the trip label is collected, and the
            // text still ends with the point list.
            switch(AutoStep.StepModeInfo.StepMode.Id)
            {
                case StepMode.STEPPOINT: //step point
                    tempList.Add(resource["LAN_StepPoint"]);
                    tempList.Add(AutoStep.CycleCountText);
                    tempList.Add(AutoStep.CycleIntervalText);
                    tempList.Add(AutoStep.DwellTimeText);
                    tempList.Add(AutoStep.PointCount.ToString());
                    tempList.Add(AutoStep.Range.UnitRangDesc);
                    break;
                case StepMode.PERCENTAGE://Percentage
                    tempList.Add(resource["LAN_Percentage"]);
                    tempList.Add(AutoStep.CycleCountText);
                    tempList.Add(AutoStep.CycleIntervalText);
                    tempList.Add(AutoStep.DwellTimeText);
                    tempList.Add(AutoStep.PercentageValueText);
                    tempList.Add(AutoStep.Range.UnitRangDesc);
                    break;
                case StepMode.ENGINEERINGUNIT://engineering unit
                    tempList.Add(resource["LAN_EngineeringUnit"]);
                    tempList.Add(AutoStep.CycleCountText);
                    tempList.Add(AutoStep.CycleIntervalText);
                    tempList.Add(AutoStep.DwellTimeText);
                    tempList.Add(AutoStep.StepValueText);
                    tempList.Add(AutoStep.Range.UnitRangDesc);
                    break;
                case StepMode.CUSTOM://Custom
                    tempList.Add(resource["LAN_Custom"]);
                    tempList.Add(AutoStep.CycleCountText);
                    tempList.Add(AutoStep.CycleIntervalText);
                    tempList.Add(AutoStep.DwellTimeText);
                    tempList.Add(AutoStep.PointList.Count.ToString());
                    tempList.Add(AutoStep.Range.UnitRangDesc);
                    break;
            }

            // The point list is appended in every mode after one more full-width separator, so
            // with no enabled points the text ends in "， ". Example: round trip, percentage mode,
            // 3 cycles, 5 s interval, 2 s dwell, 10 % and points 10 and 20 yield the trip label,
            // the mode label, "3， 5 s， 2 s， 10 %", the range text and "10; 20".
            AutoStepSettingText = string.Join("， ", tempList.ToArray()) + "， " + AutoStep.PointListText;
        }

        /// <summary>
        /// Opens the settings dialog and reloads afterwards regardless of the dialog result, so
        /// anything saved there appears in the summary.
        /// </summary>
        private void Setting(string strIsInProgress)
        {
            // Only the exact string "False" means not in progress; null or any other value counts
            // as in progress and makes the dialog disallow setting.
            bool isInProgress = string.Equals(strIsInProgress, "False") ? false : true;

            AutoStepSettingWindow window = new AutoStepSettingWindow();
            (window._ViewModel as AutoStepSettingViewModel).IsCanSetting = !isInProgress;
            window.ShowDialog();

            GetAutoStepInfo();

            RefreshAutoStep();
        }

        /// <summary>
        /// 接收实时数据
        /// </summary>
        /// <param name="liveData"></param>
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            #region 实时数据

            // Every field is copied on each push. These assignments and the state and icon updates
            // below run on whichever thread raises LiveDataReceived; only the extension info
            // update is marshalled to the dispatcher.
            this.LiveData.RangeText = liveData.RangeText;
            this.LiveData.SetPoint = liveData.TargetValue;
            this.LiveData.SetPointText = liveData.TargetValueText;
            this.LiveData.UnitID = liveData.UnitID;
            this.LiveData.UnitText = liveData.UnitText;
            this.LiveData.ValueText = liveData.ValueText;
            this.LiveData.ControlStatus = liveData.ControlStatus;
            this.LiveData.IsStabled = liveData.IsStabled;

            this.LiveData.ZeroEnable = liveData.ZeroEnable;

            //上下限图标
            if (liveData.RangeSelectionMode == Common.Enum.RangeSelectionMode.Manual)
            {
                // A range selection mode other than Manual or Auto keeps the previous icon.
                this.LiveData.RangeModeIconSource = "manualRange_AutoStep_DrawingImage";
            }
            else if (liveData.RangeSelectionMode == Common.Enum.RangeSelectionMode.Auto)
            {
                this.LiveData.RangeModeIconSource = "autoRange_AutoStep_DrawingImage";
            }

            //自动归零图标
            this.LiveData.AutoZeroEnable = liveData.AutoZeroEnable;

            //模块图标显示
            switch (liveData.ControllerPMType)
            {
                // The module icon depends on both controller type and theme: the Flat theme takes
                // the white image and any other theme the black one. UnKnow is drawn the same way
                // as IntPM.
                case ControllerPMType.UnKnow:
                case ControllerPMType.IntPM:
                    this.LiveData.RangeSelectIconSource = UserConfig.Instance.Theme == Common.Enum.ThemeType.Flat
                        ? "intModule_White_Range_DrawingImage"
                        : "intModule_Black_Range_DrawingImage";
                    break;
                case ControllerPMType.HybridPM:
                    // For a hybrid module the board type decides: the integrated board shows the
                    // pmh image, the extended board shows the int image, and any other board keeps
                    // the previous icon.
                    if (liveData.BoardType == ControllerBoardType.Intg)
                    {
                        this.LiveData.RangeSelectIconSource = UserConfig.Instance.Theme == Common.Enum.ThemeType.Flat
                            ? "pmhModule_White_Range_DrawingImage"
                            : "pmhModule_Black_Range_DrawingImage";
                    }
                    else if (liveData.BoardType == ControllerBoardType.Extd)
                    {
                        this.LiveData.RangeSelectIconSource = UserConfig.Instance.Theme == Common.Enum.ThemeType.Flat
                            ? "intModule_White_Range_DrawingImage"
                            : "intModule_Black_Range_DrawingImage";
                    }
                    break;
                case ControllerPMType.LitePM:
                    this.LiveData.RangeSelectIconSource = UserConfig.Instance.Theme == Common.Enum.ThemeType.Flat
                        ? "pmlModule_White_Range_DrawingImage"
                        : "pmlModule_Black_Range_DrawingImage";
                    break;
                case ControllerPMType.Sensor:
                case ControllerPMType.PoisonAssay:
                    this.LiveData.RangeSelectIconSource = UserConfig.Instance.Theme == Common.Enum.ThemeType.Flat
                        ? "extModule_White_Range_DrawingImage"
                        : "extModule_Black_Range_DrawingImage";
                    break;
                case ControllerPMType.AtmPM:
                case ControllerPMType.ExtAtmPM:
                    this.LiveData.RangeSelectIconSource = UserConfig.Instance.Theme == Common.Enum.ThemeType.Flat
                        ? "atmModule_White_Range_DrawingImage"
                        : "atmModule_Black_Range_DrawingImage";
                    break;
                // Unlisted module types leave RangeSelectIconSource unchanged.
                default:
                    break;
            }

            // Over-range takes priority over stability, so an over-range value is red even when
            // stable. Otherwise stable readings are green and unstable ones use the theme's plain
            // text color.
            if (liveData.IsOverRange)
            {
                this.LiveData.ValueTextColor = "#FF0000";
            }
            else
            {
                if (liveData.IsStabled)
                {
                    this.LiveData.ValueTextColor = UserConfig.Instance.Theme == Common.Enum.ThemeType.Flat
                    ? "#009143"
                    : "#02803C";
                }
                else
                {
                    this.LiveData.ValueTextColor = UserConfig.Instance.Theme == Common.Enum.ThemeType.Flat
                    ? "#FFFFFF"
                    : "#111111";
                }
            }

            #endregion

            #region 自动步骤数据

            // Run state, indices and point texts change only when the push carries auto-step info;
            // otherwise they keep their last values.
            if (liveData.AutoStepInfo != null)
            {
                //running state
                switch (liveData.AutoStepInfo.RunningState)
                {
                    // NotInformation changes no flag, but the indices and texts after the switch
                    // are still copied.
                    case IXVOTRA.Common.Enum.AutoStepRunningState.NotInformation:
                        break;
                    case IXVOTRA.Common.Enum.AutoStepRunningState.Stop:
                        IsInPause = false;
                        IsInStop = true;
                        IsShowDownArrow = false;
                        CurrentCycleNum = 1;
                        CurrentPointNum = 1;
                        // Sends the configured finishing command once per run. IsFinishedStateSet
                        // is false only after an InProgress push, and SetFinishedState sets it
                        // back to true, so repeated Stop pushes send nothing more.
                        SetFinishedState();
                        break;
                    case IXVOTRA.Common.Enum.AutoStepRunningState.InProgress:
                        IsInStop = false;
                        IsInPause = false;
                        // Re-arms SetFinishedState so that the next Stop push sends the finishing
                        // command.
                        IsFinishedStateSet = false;
                        break;
                    case IXVOTRA.Common.Enum.AutoStepRunningState.Pause:
                        // Pause sets only IsInPause; IsInStop keeps the value left by the last
                        // Stop or InProgress.
                        IsInPause = true;
                        break;
                }

                // These assignments run for every state, including Stop, so the shown indices
                // always end up as the pushed ones and replace the values set in the switch.
                CurrentPointNum = liveData.AutoStepInfo.PointIndex;
                CurrentCycleNum = liveData.AutoStepInfo.CyclesIndex;
                PointCount = liveData.AutoStepInfo.PointCount;
                CycleCount = liveData.AutoStepInfo.CyclesCount;
                CycleCountText = CycleCount == 0 ? "+∞" : CycleCount.ToString();
                // The down arrow shows whenever the sequence is not on its upward leg.
                IsShowDownArrow = !liveData.AutoStepInfo.IsUpProcess;

                PreviousPointText = liveData.AutoStepInfo.PreviousPoint;
                NextPointText = liveData.AutoStepInfo.NextPoint;
            }
            #endregion

            #region 拓展信息数据
            this.LiveData.InnerPVText = liveData.InnerPVText;
            this.LiveData.OuterPVText = liveData.OuterPVText;
            this.LiveData.NormalDisplay = liveData.NormalDisplay;


            // Invoke blocks this handler until the dispatcher has rebuilt the list, so the blink
            // timer never sees it half-updated.
            Application.Current.Dispatcher.Invoke(() =>
            {
                NngClientHelper.GetExtendInfoList(liveData, ExtendInfoList, liveData.StatisticsInfo, liveData.RealTimeInfo);
            });

            #endregion
        }

        /// <summary>
        /// 输出值为Vent/Control/Measure
        /// </summary>
        private void SetFinishedState()
        {
            // Acts once per run, because the flag stops both repeated Stop pushes and the
            // navigation overrides from sending the finishing command again. The command sent
            // follows the finishing status loaded by GetAutoStepInfo.
            if (!IsFinishedStateSet)
            {
                IsFinishedStateSet = true;
                if (AutoStep.CurrentFinishRunningStatus == AutoStepRunningStatus.Control)
                    IXVOTRA.NngClient.API.ControllerAPI.SetControl();
                else if (AutoStep.CurrentFinishRunningStatus == AutoStepRunningStatus.Vent)
                    IXVOTRA.NngClient.API.ControllerAPI.SetVent();
                else if (AutoStep.CurrentFinishRunningStatus == AutoStepRunningStatus.Measure)
                    IXVOTRA.NngClient.API.ControllerAPI.SetMeasure(false,true);
            }
        }

        #region 封装的命令

        private void Vent()
        {
            // Only failure is reported; a successful vent shows nothing.
            bool result = IXVOTRA.NngClient.API.ControllerAPI.SetVent();
            if (!result)
            {
                LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
                InformationDialog dialog = new InformationDialog(resource["LAN_Evacuate"], this.CombineMultiLanguage(new List<string>() { resource["LAN_Evacuate"], resource["LAN_Failed"] }), false);
                dialog.ShowDialog();
            }
        }
        private void Zero()
        {
            LanguageResource resource = Configuration.LanguageHelper.LanguageResource;

            // Unlike Vent, zeroing reports both outcomes; the third dialog argument is false on
            // failure and true on success.
            bool result = IXVOTRA.NngClient.API.ControllerAPI.SetZero();
            if (!result)
            {

                InformationDialog infoDialog = new InformationDialog(resource["LAN_ZeroClearing"], this.CombineMultiLanguage(new List<string>() { resource["LAN_ZeroClearing"], resource["LAN_Failed"] }), false);
                infoDialog.ShowDialog();
            }
            else
            {
                InformationDialog infoDialog = new InformationDialog(resource["LAN_ZeroClearing"], this.CombineMultiLanguage(new List<string>() { resource["LAN_ZeroClearing"], resource["LAN_Successful"] }), true);
                infoDialog.ShowDialog();
            }
        }

        private void Start()
        {
            IXVOTRA.NngComm.BusinessModel.NngResultModel ret = null;
            // IsInPause, set only from pushed live data, decides whether this resumes a paused run
            // or starts a new one.
            if (IsInPause)
            {
                ret = IXVOTRA.NngClient.API.APPAPI.AutoStepContinue();
            }
            else
            {
                ret = IXVOTRA.NngClient.API.APPAPI.AutoStepStart();
            }

            // A null result takes this branch too and shows a generic failure message.
            if (ret == null || !ret.IsSuccess)
            {
                // When a result exists, its Code is turned into a message by NngMutualInfoHelper;
                // without one, the message is composed from the execute and failed texts.
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                ErrorInfoDialog err = new ErrorInfoDialog(languageResource["LAN_AutoStep"], ret != null
                    ? NngMutualInfoHelper.GetSystemErrorMessage(ret.Code)
                    : this.CombineMultiLanguage(new List<string>() { languageResource["LAN_Execute"], languageResource["LAN_Failed"] }));
                err.ShowDialog();
            }
        }

        private void Pause()
        {
            bool ret = false;
            // Failure is reported under the pause title; on success, IsInPause changes only when
            // the next live data push reports the Pause state.
            ret = IXVOTRA.NngClient.API.APPAPI.AutoStepPause();
                        
            if (!ret)
            {
                LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
                InformationDialog dialog = new InformationDialog(resource["LAN_Pause"], this.CombineMultiLanguage(new List<string>() { resource["LAN_Execute"], resource["LAN_Failed"] }), false);
                dialog.ShowDialog();
            }
        }

        private void Stop()
        {
            LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
            QuestionDialog question = new QuestionDialog(resource["LAN_Tip"], resource["LAN_StopOrNot"]);
            // Only a confirmed answer sends the stop request; IsInStop changes later, when a
            // pushed Stop state arrives.
            if (question.ShowDialog().Value)
            {
                bool ret = false;
                ret = IXVOTRA.NngClient.API.APPAPI.AutoStepStop();

                if (!ret)
                {
                    InformationDialog dialog = new InformationDialog(resource["LAN_Stop"], this.CombineMultiLanguage(new List<string>() { resource["LAN_Execute"], resource["LAN_Failed"] }), false);
                    dialog.ShowDialog();
                }
            }
        }

        private void PreviousPoint()
        {
            bool ret = false;
            // CurrentPointNum and the point texts do not change here; they follow the next push
            // that reports the new point.
            ret = IXVOTRA.NngClient.API.APPAPI.AutoStepPrevious();

            if (!ret)
            {
                LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
                InformationDialog dialog = new InformationDialog(resource["LAN_Tip"], this.CombineMultiLanguage(new List<string>() { resource["LAN_Execute"], resource["LAN_Failed"] }), false);
                dialog.ShowDialog();
            }
        }
        private void NextPoint()
        {
            bool ret = false;
            // As with PreviousPoint, success is visible only through the next live data push.
            ret = IXVOTRA.NngClient.API.APPAPI.AutoStepNext();

            if (!ret)
            {
                LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
                InformationDialog dialog = new InformationDialog(resource["LAN_Tip"], this.CombineMultiLanguage(new List<string>() { resource["LAN_Execute"], resource["LAN_Failed"] }), false);
                dialog.ShowDialog();
            }
        }

        private void EditExtendInfo()
        {
            // The dialog result is not read here; within this view model, ExtendInfoList is
            // rebuilt only by ReceiveLiveData.
            SelectExtendInfoWindow window = new SelectExtendInfoWindow();
            window.ShowDialog();
        }



        /// <summary>
        /// 选择单位
        /// </summary>
        private void SelectUnit()
        {
            // Unit changes are allowed only while no sequence is running, that is while IsInStop
            // holds, which is also its initial value.
            if (!IsInStop) return;

            SelectUnitWindow window = new SelectUnitWindow();

            if (window.ShowDialog().Value)
            {
                // The chosen unit is read from the dialog's view model, and only after a confirmed
                // close.
                bool ret = IXVOTRA.NngClient.API.Module.ModuleAPI.SetCurrentRangeUnit((window.DataContext as SelectUnitViewModel).SelectUnitID);
                if (!ret)
                {
                    LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
                    InformationDialog dialog = new InformationDialog(resource["LAN_Setting"], this.CombineMultiLanguage(new List<string>() { resource["LAN_Setting"], resource["LAN_Failed"] }), false);
                    dialog.ShowDialog();
                }
                else
                {
                    //通知夹具进入自动步骤
                    IXVOTRA.NngClient.API.APPAPI.EnterAutoStep();
                                                                
                    // The settings are reloaded because the unit name feeds StepValueText and the
                    // range symbol in the summary.
                    GetAutoStepInfo();
                    RefreshAutoStep();
                }
            }            
        }

        #endregion

        #region 重写的方法

        /// <summary>
        /// While a run is active the user must confirm, and declining keeps the page open with the
        /// run untouched. Either way out exits auto-step mode and removes the live data handler
        /// before navigating, so pushes no longer reach this view model.
        /// </summary>
        public override void GoBack()
        {
            if (!IsInStop)
            {
                LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
                QuestionDialog question = new QuestionDialog(resource["LAN_Tip"], resource["LAN_StopOrNot"]);
                if (question.ShowDialog().Value)
                {
                    IXVOTRA.NngClient.API.APPAPI.AutoStepStop();
                    // Runs the finishing step immediately, since after the handler is removed no
                    // Stop push would reach this view model; the flag keeps the command from being
                    // sent twice.
                    SetFinishedState();
                    IXVOTRA.NngClient.API.APPAPI.ExitAutoStep();//退出自动步骤模式
                    IXVOTRA.NngClient.API.ControllerAPI.LiveDataReceived -= this.ReceiveLiveData;
                    base.GoBack();
                }
                else
                {
                    return;
                }
            }
            else
            {
                IXVOTRA.NngClient.API.APPAPI.ExitAutoStep();//退出自动步骤模式
                IXVOTRA.NngClient.API.ControllerAPI.LiveDataReceived -= this.ReceiveLiveData;
                base.GoBack();
            }
        }                

        /// <summary>
        /// Follows the same sequence as GoBack, ending with navigation to the home page instead.
        /// </summary>
        public override void GoHomepage()
        {
            if (!IsInStop)
            {
                LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
                QuestionDialog question = new QuestionDialog(resource["LAN_Tip"],Configuration.LanguageHelper.LanguageResource["LAN_StopOrNot"]);
                if (question.ShowDialog().Value)
                {
                    IXVOTRA.NngClient.API.APPAPI.AutoStepStop();
                    SetFinishedState();
                    IXVOTRA.NngClient.API.APPAPI.ExitAutoStep();//退出自动步骤模式
                    IXVOTRA.NngClient.API.ControllerAPI.LiveDataReceived -= this.ReceiveLiveData;
                    base.GoHomepage();
                }
                else
                {
                    return;
                }
            }
            else
            {
                IXVOTRA.NngClient.API.APPAPI.ExitAutoStep();//退出自动步骤模式
                IXVOTRA.NngClient.API.ControllerAPI.LiveDataReceived -= this.ReceiveLiveData;
                base.GoHomepage();
            }
        }

        /// <summary>
        /// Reloads the settings and rebuilds the summary after the system settings dialog closes,
        /// whatever its result.
        /// </summary>
        public override void SystemSettings()
        {
            SystemSettingWindow window = new SystemSettingWindow();
            window.ShowDialog();
            GetAutoStepInfo();
            RefreshAutoStep();
        }

        #endregion
    }
}
