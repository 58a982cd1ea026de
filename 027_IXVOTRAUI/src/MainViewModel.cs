/*
 * Drives the instrument's main screen. It mirrors each live-data frame from the controller into
 * bindable properties, icon keys and colours, and opens or closes dialogs whenever the controller
 * reports module switching, a load-volume expander trigger or fault, a remote calibration process,
 * a diagnostic test or a cloud-service check. User commands and arrow or Enter keys call the
 * controller API and show a localized dialog when a call fails. Several flags and dialog
 * references remember what is already on screen, so repeated frames or events do not open
 * duplicate windows. A self-rescheduling timer runs alongside to blink the supply alarm in the
 * extended info list.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using ICSharpCode.SharpZipLib.Zip;
using MaterialDesignThemesBase;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.UI.Views;
using IXVOTRA.UI.Views.Diglog;
using IXVOTRA.UI.MasterStyle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obdalio.Core;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.UI.ViewModels.Dialog;
using Framework;

namespace IXVOTRA.UI
{
    /// <summary>
    /// View model bound to the main window; it takes all the toolbar, keyboard and controller-event
    /// traffic of that window.
    /// </summary>
    class MainViewModel : WindowViewModelBase
    {
        /// <summary>
        /// One-shot timer that re-arms itself in RefreshSupplyAlarm, so it never stacks overlapping
        /// callbacks.
        /// </summary>
        System.Threading.Timer _SupplyAlarmTimer;

        #region Data
        /// <summary>
        /// Cleared while the system settings dialog is modal, so the forced switch to the external
        /// module's range in ReceiveLiveData is skipped during that time.
        /// </summary>
        private bool _IsMainViewActived = true;
        /// <summary>
        /// Starts at -1 so the first frame's executed count always differs and gets stored.
        /// </summary>
        private int _AutoZeroExecutedCount = -1;
        private LiveData _LiveData = new LiveData();
        public LiveData LiveData
        {
            get => _LiveData;
            set => SetProperty(ref _LiveData, value);
        }
        /// <summary>
        /// Filled and updated in place by NngClientHelper.GetExtendInfoList on each live-data
        /// frame; RefreshSupplyAlarm searches it for the fluid circuit entry.
        /// </summary>
        private ObservableCollection<ExtendInfo> _ExtendInfoList = new ObservableCollection<ExtendInfo>();
        public ObservableCollection<ExtendInfo> ExtendInfoList
        {
            get => _ExtendInfoList;
            set => SetProperty(ref _ExtendInfoList, value);
        }
        /// <summary>
        /// False only when the last frame reported exactly 7 digits; any other digit count sets it
        /// true.
        /// </summary>
        private bool _IsZoomValue = true;
        public bool IsZoomValue
        {
            get => _IsZoomValue;
            set => SetProperty(ref _IsZoomValue, value);
        }
        /// <summary>
        /// True when the frame's manual step mode is Custom; SetStepValue branches on it.
        /// </summary>
        private bool _IsStepMode = true;
        public bool IsStepMode
        {
            get => _IsStepMode;
            set => SetProperty(ref _IsStepMode, value);
        }
        private ManualCustomStep _ManualCustomStep = new ManualCustomStep();
        public ManualCustomStep ManualCustomStep
        {
            get => _ManualCustomStep;
            set => SetProperty(ref _ManualCustomStep, value);
        }
        private ObservableCollection<string> _MeteorologyTypeList;
        public ObservableCollection<string> MeteorologyTypeList
        {
            get => _MeteorologyTypeList;
            set => SetProperty(ref _MeteorologyTypeList, value);
        }
        private string _CurrentMeteorologyType;
        public string CurrentMeteorologyType
        {
            get => _CurrentMeteorologyType;
            set
            {
                // A null, unchanged or unknown value is ignored; the controller is told the new
                // mode before the field changes, so the UI only shows modes that were sent to the
                // controller.
                if (value != null && CurrentMeteorologyType != value)
                {
                    var index = MeteorologyTypeList.IndexOf(value);
                    if (index != -1)
                    {
                        // The list position decides the mode: index 0 is direct connection and
                        // every other index is the verification box, e.g. picking the second entry
                        // sends MeteorologyMode.Verification.
                        MeteorologyMode mode = index == 0 ? MeteorologyMode.DirectConnect : MeteorologyMode.Verification;
                        ControllerAPI.SetControllerMeteorologyMode(mode);
                        SetProperty(ref _CurrentMeteorologyType, value);
                    }
                }
            }
        }
        private bool _IsMeteorologyVersion = false;
        public bool IsMeteorologyVersion
        {
            get => _IsMeteorologyVersion;
            set => SetProperty(ref _IsMeteorologyVersion, value);
        }
        /// <summary>
        /// Non-null only while a reciprocation dialog is open; ReceiveLiveData checks it so each
        /// trigger stage opens one dialog and so it can close that dialog and act on the user's
        /// choice.
        /// </summary>
        private ReciprocationDialog _ReciprocationDialog { get; set; } = null;
        private ErrorInfoDialog _ReciprocationErrorDialog { get; set; } = null;
        public ICommand EditSetPointCommand { get; set; }
        public ICommand SelectUnitCommand { get; set; }
        public ICommand EditValueCommand { get; set; }
        public ICommand VentCommand { get; set; }
        public ICommand MeasureCommand { get; set; }
        public ICommand ControlCommand { get; set; }
        public ICommand ZeroCommand { get; set; }
        public ICommand EditExtendInfoCommand { get; set; }
        public ICommand ControlSettingCommand { get; set; }
        public ICommand MeasureSettingCommand { get; set; }
        public ICommand SetMoveToThePreviousCommand { get; set; }
        public ICommand SetMoveToTheNextCommand { get; set; }
        public ICommand SetStepValueCommand { get; set; }
        private ControllerRunningStatus LoadVolumeExpanderErrorControlStatus = ControllerRunningStatus.Unknown;
        /// <summary>
        /// The Opened/FirstOpened pairs act as a latch: the start event opens a window only when
        /// FirstOpened is true, and the stop event re-arms it, so repeated start events before a
        /// stop show one window.
        /// </summary>
        private bool _IsPressureReliefOpened = false;
        private bool _IsPressureReliefFirstOpened = true;
        /// <summary>
        /// Same latch as the pressure relief pair, used for the diagnostic start window.
        /// </summary>
        private bool _IsProcessDiagnosticOpened = false;
        private bool _IsProcessDiagnosticFirstOpened = true;
        private MaintenancePressureReliefRemoteWindow maintenancePressureReliefRemoteWindow;
        private DiagnoseStartWindow diagnoseStartWindow;
        private ModuleChangingDialog moduleChangingDialog;
        private LoadVolumeExpanderResetingDialog loadVolumeExpanderResetingDialog;
        /// <summary>
        /// True means the module-changing dialog may be opened; it is cleared on opening and set
        /// again on every frame that is not in the changing state.
        /// </summary>
        private bool isModuleChangingProcess = true;
        private MainWindow mainWindow;
        private CloudServiceVerifyWindow CloudServiceVirifyWindow;
        /// <summary>
        /// Counts automatic expander resets for the current setpoint; after three, ReceiveLiveData
        /// switches to measure mode and shows an error dialog instead of another reset.
        /// </summary>
        private int ExpanderErrorCount = 0;
        /// <summary>
        /// Last non-NaN setpoint seen; NaN until the first one arrives, so the first real setpoint
        /// also resets the expander error count.
        /// </summary>
        private double LastTargetPV = double.NaN;

        #endregion



        /// <summary>
        /// Wires commands and controller events, then starts the alarm timer and loads the
        /// meteorology mode, so live data and alarms begin flowing as soon as the view model
        /// exists.
        /// </summary>
        public MainViewModel(MainWindow window)
        {
            mainWindow = window;

            #region 本地命令
            EditSetPointCommand = new RelayCommand(EditSetPoint);
            SelectUnitCommand = new RelayCommand(SelectUnit);
            EditValueCommand = new RelayCommand(EditValue);
            VentCommand = new RelayCommand(Vent);
            MeasureCommand = new RelayCommand(Measure);
            ControlCommand = new RelayCommand(Control);
            ZeroCommand = new RelayCommand(Zero);
            EditExtendInfoCommand = new RelayCommand(EditExtendInfo);
            ControlSettingCommand = new RelayCommand(ControlSetting);
            MeasureSettingCommand = new RelayCommand(MeasureSetting);
            SetMoveToThePreviousCommand = new RelayCommand(SetMoveToThePrevious);
            SetMoveToTheNextCommand = new RelayCommand(SetMoveToTheNext);
            SetStepValueCommand = new RelayCommand(SetStepValue);
            #endregion

            #region 系统事件
            // The handlers below may be raised off the UI thread, which is why each one marshals
            // window work through Application.Current.Dispatcher.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
            SystemAPI.ProcessDiagnosticUIOpenEvent += SystemAPI_ProcessDiagnosticUIOpenEvent;
            SystemAPI.ProcessDiagnosticUICloseEvent += SystemAPI_ProcessDiagnosticUICloseEvent;
            SystemAPI.SCPIProcessUIStartEvent += SystemAPI_SCPIProcessUIStartEvent;
            SystemAPI.SCPIProcessUIStopEvent += SystemAPI_SCPIProcessUIStopEvent;
            SystemAPI.OpenCloudServiceVirifyWindowEvent += OpenCloudServiceVirify;
            SystemAPI.CloseCloudServiceVirifyWindowEvent += CloseCloudServiceVirify;
            #endregion

            // Created disabled (due time and period -1) so the callback cannot run before the
            // field is assigned; the next line starts it.
            _SupplyAlarmTimer = new System.Threading.Timer(new System.Threading.TimerCallback(RefreshSupplyAlarm), null, -1, -1);
            // Fires once immediately with no period; RefreshSupplyAlarm then schedules each
            // following tick itself.
            _SupplyAlarmTimer.Change(TimeSpan.Zero, System.Threading.Timeout.InfiniteTimeSpan);

            // Routes key presses from the base window view model to the Enter and arrow key
            // shortcuts below.
            KeyDownAction = KeyDown;

            // Runs last, since setting CurrentMeteorologyType through its setter already sends the
            // mode to the controller.
            InitMeteorologyMode();
        }

        #region 本地方法

        /// <summary>
        /// Reads the meteorology info from the controller; if it is null, or the unit is not a
        /// meteorology version, the list stays as it was and no mode is selected.
        /// </summary>
        private void InitMeteorologyMode()
        {
            NngMeteorologyInfo info = ControllerAPI.GetControllerMeteorologyMode();
            if (info != null)
            {
                IsMeteorologyVersion = info.IsMeteorologyVersion;
                if (IsMeteorologyVersion)
                {
                    var resource = LanguageHelper.LanguageResource;
                    // The list order matters: index 0 must be direct connection and index 1 the
                    // verification box, as the CurrentMeteorologyType setter and the command
                    // guards compare against these positions.
                    MeteorologyTypeList = new ObservableCollection<string>() { resource["LAN_DirectConnect"], resource["LAN_VerificationBox"] };
                    // Assigned through the property, so the setter pushes the mode back to the
                    // controller whenever it differs from the previous selection.
                    CurrentMeteorologyType = info.Mode == MeteorologyMode.DirectConnect ? MeteorologyTypeList[0] : MeteorologyTypeList[1];
                }
            }
        }

        private void CloseCloudServiceVirify()
        {
            // Closing runs on the UI thread, and the reference is cleared so a later open event
            // creates a fresh window.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (CloudServiceVirifyWindow != null)
                {
                    CloudServiceVirifyWindow.Close();
                    CloudServiceVirifyWindow = null;
                }
            });
        }

        private void OpenCloudServiceVirify(string info)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The event text is comma separated: the first field is passed to the window as
                // shown, and an optional second field is a number of seconds, e.g. "X,30" gives 30
                // while "X" or "X,abc" keeps the 60 default.
                var args = info.Split(',');
                if (args.Length != 0)
                {
                    int time = 60;
                    var mac = args[0];
                    if (args.Length > 1 && int.TryParse(args[1], out var temp))
                        time = temp;
                    var resource = LanguageHelper.LanguageResource;
                    CloudServiceVirifyWindow = new CloudServiceVerifyWindow(resource["LAN_CloudService"], mac, time);
                    CloudServiceVirifyWindow.IsShow = true;
                    CloudServiceVirifyWindow.Show();
                }
            });
        }

        /// <summary>
        /// The window is built inside Task.Run plus Dispatcher.Invoke, so the event's raiser does
        /// not wait for the window to be created.
        /// </summary>
        private void SystemAPI_SCPIProcessUIStartEvent(ProcessItem arg1, NngCalibrationRole arg2)
        {
            // Only the first start event after a stop opens a window; further start events are
            // ignored until the stop handler re-arms the latch.
            if (_IsPressureReliefFirstOpened)
            {
                _IsPressureReliefOpened = true;
                _IsPressureReliefFirstOpened = false;
                Task.Run(() =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var resource = LanguageHelper.LanguageResource;
                        maintenancePressureReliefRemoteWindow = new MaintenancePressureReliefRemoteWindow(arg1, arg2);
                        var result = string.Empty;
                        // Only three process items get a localized title; any other item leaves
                        // the title as an empty string.
                        switch (arg1)
                        {
                            case ProcessItem.ValvesSelfCalibration:
                                result = resource["LAN_ValvesSelfCalibration"];
                                break;
                            case ProcessItem.LiquidSourceModuleCalibration:
                                result = resource["LAN_LiquidSourceModuleCalibration"];
                                break;
                            case ProcessItem.SystemPressureRelief:
                                result = resource["LAN_SystemPressureRelief"];
                                break;
                        }
                        (maintenancePressureReliefRemoteWindow._ViewModel as MaintenancePressureReliefRemoteViewModel).Title = result;
                        maintenancePressureReliefRemoteWindow.IsShow = true;
                        maintenancePressureReliefRemoteWindow.Show();
                    });
                });
            }
        }

        /// <summary>
        /// Closes the remote process window, if one was created, and re-arms the latch so the next
        /// start event can open a new one.
        /// </summary>
        private void SystemAPI_SCPIProcessUIStopEvent(ProcessItem arg1, NngCalibrationRole arg2)
        {
            if (_IsPressureReliefOpened)
            {
                if (maintenancePressureReliefRemoteWindow != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        maintenancePressureReliefRemoteWindow.Close();
                    });
                }
                _IsPressureReliefOpened = false;
                _IsPressureReliefFirstOpened = true;
            }
        }

        /// <summary>
        /// The event's byte is cast straight to ControllerProcessTestType and turned into the name
        /// string that DiagnoseStartWindow receives.
        /// </summary>
        private void SystemAPI_ProcessDiagnosticUIOpenEvent(byte obj)
        {
            if (_IsProcessDiagnosticFirstOpened)
            {
                _IsProcessDiagnosticOpened = true;
                _IsProcessDiagnosticFirstOpened = false;
                // Manual pressure control, capacitance initial value, valve and pneumatic valve
                // calibration, the lifting test and unknown values fall through with an empty
                // string.
                var type = (ControllerProcessTestType)obj;
                var strDiagnoseType = string.Empty;
                switch (type)
                {
                    //手动压力控制
                    case ControllerProcessTestType.ManualPressureControl:
                        break;
                    //低压模块压力泄漏/排放试验
                    case ControllerProcessTestType.LowPressureModulePressureLeakAndDrainTest:
                        strDiagnoseType = "LowPressureModulePressureLeakAndDrainTest";
                        break;
                    //高压模块压力泄漏/排放试验
                    case ControllerProcessTestType.HighPressureModulePressureLeakAndDrainTest:
                        strDiagnoseType = "HighPressureModulePressureLeakAndDrainTest";
                        break;
                    //液压泵效率试验
                    case ControllerProcessTestType.LiquidPumpEfficiencyTest:
                        strDiagnoseType = "LiquidPumpEfficiencyTest";
                        break;
                    //液压泵电机转速调节试验
                    case ControllerProcessTestType.SpeedRegulationTestOfLiquidPumpMotor:
                        strDiagnoseType = "SpeedRegulationTestOfLiquidPumpMotor";
                        break;
                    //蓄能器充压试验
                    case ControllerProcessTestType.AccumulatorChargingPressureTest:
                        strDiagnoseType = "AccumulatorChargingPressureTest";
                        break;
                    //电容删尺检测
                    case ControllerProcessTestType.CapacitanceDeletionRulerMeasurement:
                        strDiagnoseType = "CapacitanceDeletionRulerMeasurement";
                        break;
                    //标定电容初始值
                    case ControllerProcessTestType.CalibratedCapacitanceInitialValue:
                        break;
                    //阀门校准
                    case ControllerProcessTestType.ValveCalibration:
                        break;
                    //气动阀校准
                    case ControllerProcessTestType.PneumaticValveCalibration:
                        break;
                    //增压缸活塞跑合
                    case ControllerProcessTestType.RunningInOfBoosterCylinderPiston:
                        strDiagnoseType = "RunningInOfBoosterCylinderPiston";
                        break;
                    //增压缸电机转速检测
                    case ControllerProcessTestType.BoosterCylinderMotorSpeedTest:
                        strDiagnoseType = "BoosterCylinderMotorSpeedTest";
                        break;
                    //压力控制
                    case ControllerProcessTestType.PressureControl:
                        strDiagnoseType = "PressureControl";
                        break;

                    //传感器零点检测
                    case ControllerProcessTestType.SensorZeroDetection:
                        strDiagnoseType = "SensorZeroDetection";
                        break;

                    //部件初检
                    case ControllerProcessTestType.InitialInspectionOfComponents:
                        strDiagnoseType = "InitialInspectionOfComponents";
                        break;
                    //液压板自诊断
                    case ControllerProcessTestType.HydraulicPlateSelfDiagnosis:
                        strDiagnoseType = "HydraulicPlateSelfDiagnosis";
                        break;
                    //低压泵试验
                    case ControllerProcessTestType.PumpTest:
                        strDiagnoseType = "PumpTest";
                        break;
                    //升降象试验
                    case ControllerProcessTestType.HighAndLoweringTest:
                        break;
                    default:
                        break;
                }
                // The window is still opened for every test type, even when the name string stayed
                // empty.
                Task.Run(() =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        diagnoseStartWindow = new DiagnoseStartWindow(strDiagnoseType);
                        diagnoseStartWindow.IsShow = true;
                        diagnoseStartWindow.Show();
                    });
                });
            }
        }

        /// <summary>
        /// Closes the diagnostic window only when the open handler actually latched one open.
        /// </summary>
        private void SystemAPI_ProcessDiagnosticUICloseEvent()
        {
            if (_IsProcessDiagnosticOpened)
            {
                if (diagnoseStartWindow != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The window's view model is unsubscribed from the start/stop event before
                        // closing, so a closed window no longer receives diagnostic updates.
                        if (diagnoseStartWindow._ViewModel != null)
                            SystemAPI.ProcessDiagnosticUIStartOrStopEvent -= (diagnoseStartWindow._ViewModel as DiagnoseStartViewModel).SystemAPI_ProcessDiagnosticUIStartOrStopEvent;
                        diagnoseStartWindow.Close();
                    });
                }
                // Re-arms the latch so the next open event shows a new diagnostic window.
                _IsProcessDiagnosticOpened = false;
                _IsProcessDiagnosticFirstOpened = true;
            }
        }

        /// <summary>
        /// 接收实时数据
        /// </summary>
        /// <param name="liveData"></param>
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            // Display text, colours and setpoint bookkeeping are updated on the UI thread; the
            // mode, icon and dialog handling further down runs on the calling thread and marshals
            // only the window work.
            Application.Current.Dispatcher.Invoke(() =>
            {
                LiveData.IsLiquid = liveData.BoardType == ControllerBoardType.LiquidSource;

                // 显示实时数据
                LiveData.RangeText = liveData.RangeText;

                LiveData.SetPoint = liveData.TargetValue;

                // A new non-NaN setpoint resets the reset counter, e.g. target 10 after three
                // failed resets, then target 20, gives three fresh automatic attempts; repeated
                // frames with target 10 keep the count.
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
                // Derived from the value just copied, so it follows the controller's manual step
                // mode on every frame.
                IsStepMode = LiveData.ManualStepMode == IXVOTRA.Common.Enum.StepMode.Custom;
                ManualCustomStep.NextPointText = liveData.ManualStepInfo.CustomStep.NextPointText;
                ManualCustomStep.PreviousPointText = liveData.ManualStepInfo.CustomStep.PreviousPointText;
                // An index of zero or below shows "---", as does a count of exactly zero; e.g.
                // index 3 of count 8 shows "3" and "8".
                ManualCustomStep.IndexText = liveData.ManualStepInfo.CustomStep.Index <= 0 ? "---" : liveData.ManualStepInfo.CustomStep.Index.ToString();
                ManualCustomStep.CountText = liveData.ManualStepInfo.CustomStep.Count == 0 ? "---" : liveData.ManualStepInfo.CustomStep.Count.ToString();
                LiveData.InnerPVText = liveData.InnerPVText;
                LiveData.OuterPVText = liveData.OuterPVText;
                LiveData.NormalDisplay = liveData.NormalDisplay;
                // Exactly 7 digits turns zooming off; any other digit count turns it back on.
                if (liveData.Digits == 7)
                {
                    IsZoomValue = false;
                }
                else
                {
                    IsZoomValue = true;
                }

                // Over range takes priority over stability: an over-range value is red even if it
                // is also stable, and only an in-range stable value is green.
                if (liveData.IsOverRange)
                {
                    LiveData.ValueTextColor = "#FF0000";
                }
                else
                {
                    if (liveData.IsStabled)
                    {
                        LiveData.ValueTextColor = "#02803C";
                    }
                    else
                    {
                        // Neutral colours depend on the theme: a light grey on the dark theme and
                        // near-black otherwise.
                        LiveData.ValueTextColor = Configuration.UserConfig.Instance.Theme == ThemeType.Dark ? "#CCCCCC" : "#111111";
                    }
                }

                if (liveData.IsCustomUnit)
                {
                    LiveData.UnitTextColor = "#02803C";
                }
                else
                {
                    LiveData.UnitTextColor = Configuration.UserConfig.Instance.Theme == ThemeType.Dark ? "#BBBBBB" : "#333333";
                }

                // Only keeps the latest auto-zero count from the controller.
                if (_AutoZeroExecutedCount != liveData.AutoZeroExecutedCount)
                {
                    _AutoZeroExecutedCount = liveData.AutoZeroExecutedCount;
                }

                // Updates ExtendInfoList in place from the frame's statistics and real-time info.
                NngClientHelper.GetExtendInfoList(liveData,ExtendInfoList, liveData.StatisticsInfo, liveData.RealTimeInfo);
            });

            // The rest of the mirroring is done on the caller's thread; unknown control modes keep
            // the previous icon key.
            LiveData.ControllerMode = liveData.ControllerMode;
            switch (LiveData.ControllerMode)
            {
                case ControlWorkingPattern.HighSpeedControlMode:
                    LiveData.ControlModeIconSource = "highSpeedControlMode_ControlSetting_DrawingImage";
                    break;
                case ControlWorkingPattern.StandardControlMode:
                    LiveData.ControlModeIconSource = "standardControlMode_ControlSetting_DrawingImage";
                    break;
                case ControlWorkingPattern.CustomControlMode:
                    LiveData.ControlModeIconSource = "customControlMode_ControlSetting_DrawingImage";
                    break;
                default:
                    break;
            }
            if (liveData.MuteControlEnable)
            {
                LiveData.MuteControlconSource = "passive_Control_DrawingImage";
            }
            else
            {
                LiveData.MuteControlconSource = "active_Control_DrawingImage";
            }

            LiveData.VolumeTypeIsFixed = liveData.VolumeTypeIsFixed;
            LiveData.ShowVolumeTypeIsFixed = liveData.VolumeTypeIsFixed;//如果未固化后固化，关闭窗口后重新进入，该值未变化

            LiveData.SetPointLimitsEnable = liveData.SetPointLimitsEnable;
            LiveData.AutoZeroEnable = liveData.AutoZeroEnable;

            LiveData.ZeroEnable = liveData.ZeroEnable;
            LiveData.HeightCorrectionEnable = liveData.HeightCorrectionEnable;
            LiveData.TareEnable = liveData.TareEnable;
            LiveData.FilterEnable = liveData.FilterEnable;
            LiveData.ControlPressureRateEnable = liveData.SlewRateLimitEnable;
            LiveData.VentRateEnable = liveData.VentSlewRateLimitEnable;
            // Range modes other than manual and auto leave the previous icon key unchanged.
            if (liveData.RangeSelectionMode == RangeSelectionMode.ManualRange)
            {
                LiveData.RangeModeIconSource = "manualRange_AutoStep_DrawingImage";
            }
            else if (liveData.RangeSelectionMode == RangeSelectionMode.AutoRange)
            {
                LiveData.RangeModeIconSource = "autoRange_AutoStep_DrawingImage";
            }

            #region MyRegion

            // The board's PM type picks the module icon, in a black or white variant by theme; a
            // PMH board on a liquid source uses the internal module icon, and other board types
            // under PMH keep the old key.
            switch ((int)liveData.ControllerPMType)
            {
                case (int)BoardPMType.Unknown:
                case (int)BoardPMType.Controlling:
                    LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme != ThemeType.Dark ?
                         "intModule_Black_Range_DrawingImage"
                      : "intModule_White_Range_DrawingImage";
                    break;
                case (int)BoardPMType.PMH:
                    if (liveData.BoardType == ControllerBoardType.GasSource)
                    {
                        LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme != ThemeType.Dark ?
                             "pmhModule_Black_Range_DrawingImage"
                          : "pmhModule_White_Range_DrawingImage";
                    }
                    else if (liveData.BoardType == ControllerBoardType.LiquidSource)
                        LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme != ThemeType.Dark ?
                           "intModule_Black_Range_DrawingImage"
                        : "intModule_White_Range_DrawingImage";
                    break;
                case (int)BoardPMType.PML:
                    LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme != ThemeType.Dark ?
                         "pmlModule_Black_Range_DrawingImage"
                      : "pmlModule_White_Range_DrawingImage";
                    break;
                case (int)BoardPMType.ExtA:
                case (int)BoardPMType.ExtB:
                    LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme != ThemeType.Dark ?
                          "extModule_Black_Range_DrawingImage"
                       : "extModule_White_Range_DrawingImage";
                    break;
                case (int)BoardPMType.ATM:
                case (int)BoardPMType.BPM:
                    LiveData.RangeSelectIconSource = Configuration.UserConfig.Instance.Theme != ThemeType.Dark ?
                            "atmModule_Black_Range_DrawingImage"
                        : "atmModule_White_Range_DrawingImage";
                    break;
                default:
                    break;
            }

            #endregion

            // 处理切换阀事件（需要显示模块切换对话框）
            if (liveData.ControlStatus == ControllerRunningStatus.Newly && liveData.ControlExecutinngProgress < 100)
            {
                // The module-changing dialog opens once per switching phase: with progress 40 then
                // 80 it opens on the 40 frame only, because the flag stays false until a
                // non-switching frame arrives.
                if (isModuleChangingProcess)
                {
                    isModuleChangingProcess = false;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        moduleChangingDialog = new ModuleChangingDialog();
                        moduleChangingDialog.IsShow = true;
                        moduleChangingDialog.Show();
                    });
                }
            }
            else
            {
                // Any frame outside the switching phase closes the dialog, e.g. the frame where
                // progress reaches 100.
                if (moduleChangingDialog != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        moduleChangingDialog.Close();
                        //打开对话框后，关闭系统Toast层级变化导致丢失窗体激活状态，手动激活到最顶层
                        Window top = Window.GetWindow(moduleChangingDialog).Owner;
                        // The owner of the closed dialog is activated again so the main window
                        // gets its active state back after the dialog and system toast change the
                        // window order.
                        if (top != null)
                        {
                            top.Activate();
                        }
                        moduleChangingDialog = null;
                    });
                }
                // A Newly status with progress at 100 or above means the switch finished, and the
                // controller is put into measure through this call.
                if (liveData.ControlStatus == ControllerRunningStatus.Newly)
                {
                    ControllerAPI.SetMeasure(false, true);
                }

                // Re-arming here means the next switching frame opens a new dialog.
                isModuleChangingProcess = true;
            }
            //MARK 风琴抽按钮
            if (liveData.LoadVolumeExpanderInfo != null)
            {
                // The trigger stage with no expander error opens the reciprocation dialog; every
                // other stage or error code is handled in the else branch.
                if (liveData.LoadVolumeExpanderInfo.ExecuteStage == ReciprocationExecuteStage.PleaseExecuteTrigger && liveData.LoadVolumeExpanderInfo.ExpanderErrorCode == 0)
                {
                    if (_ReciprocationDialog == null)
                    {
                        // The status is passed as a dispatcher argument, so the dialog gets this
                        // frame's status even though the lambda runs later on the UI thread.
                        Application.Current.Dispatcher.Invoke((Action<ControllerRunningStatus>)((controlStatus) =>
                        {
                            // No dialog is opened while a window of type FluidCircuitInfoWindow is
                            // open, and the null check is repeated on the UI thread because
                            // another frame may have opened one meanwhile.
                            System.Windows.Window window = Application.Current.Windows.Cast<System.Windows.Window>().FirstOrDefault(o => o.GetType().Name == "FluidCircuitInfoWindow");
                            if (window == null && _ReciprocationDialog == null)
                            {
                                if (_ReciprocationDialog == null)
                                {
                                    _ReciprocationDialog = new ReciprocationDialog(controlStatus);
                                    _ReciprocationDialog.IsShow = true;
                                    _ReciprocationDialog.Show();
                                }
                            }
                        }), new object[] { liveData.ControlStatus });
                    }
                }
                else if (liveData.LoadVolumeExpanderInfo != null)
                {
                    // Leaving the trigger stage closes the open dialog and carries out what the
                    // user chose in it.
                    if (_ReciprocationDialog != null)
                    {
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            if (_ReciprocationDialog != null)
                            {
                                // Exist(true) is called on the view model held in _ViewModel,
                                // while the chosen action is read from DataContext.
                                var viewModel = _ReciprocationDialog?._ViewModel as ReciprocationDialogViewModel;
                                viewModel?.Exist(true);
                                var viewModel1 = _ReciprocationDialog?.DataContext as ReciprocationDialogViewModel;
                                // A reset request queues the reset dialog with BeginInvoke, so
                                // this Invoke returns before the modal reset dialog blocks.
                                if (viewModel1?.ExecuteResetLoad ?? false)
                                {
                                    if (loadVolumeExpanderResetingDialog == null)
                                    {
                                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                if (loadVolumeExpanderResetingDialog == null)
                                                {
                                                    // The controller is told a reset is starting before
                                                    // the modal dialog and is told it ended after it,
                                                    // with the second flag set to true on this path.
                                                    SystemAPI.SetExpanderRestIsStart(true, false);
                                                    loadVolumeExpanderResetingDialog = new LoadVolumeExpanderResetingDialog();
                                                    var success = loadVolumeExpanderResetingDialog.ShowDialog();
                                                    loadVolumeExpanderResetingDialog = null;
                                                    // A result that is not true, meaning false or null,
                                                    // counts as a failed reset and shows the localized
                                                    // failure message.
                                                    if (success != true)
                                                    {
                                                        var resource = Configuration.LanguageHelper.LanguageResource;
                                                        var dialog = new Framework.InformationDialog(resource["LAN_ReciprocatingPressureControl"], $"{resource["LAN_LoadVolumeExpanderResetFail"]}", false);
                                                        dialog.ShowDialog();
                                                    }
                                                    SystemAPI.SetExpanderRestIsStart(false, true);
                                                    //解除气体源校准中风琴抽（50Mpa消耗稳压完应该从电器开始）
                                                    ControllerAPI.SetMeasure(false, true);
                                                }
                                            }));
                                    }
                                }
                                else if (viewModel1?.ExecuteVent ?? false)
                                {
                                    ControllerAPI.SetVent();
                                }
                                // Cleared after handling, so the next trigger stage opens a new
                                // reciprocation dialog.
                                _ReciprocationDialog = null;

                            }
                        }));
                    }

                    // Expander fault handling: the first three faults per setpoint each run a
                    // reset dialog, and the fourth switches to measure and reports the error.
                    if (liveData.LoadVolumeExpanderInfo?.ExpanderErrorCode > 0)
                    {
                        // The reset dialog reference doubles as a guard, so only one reset dialog
                        // is queued or shown at a time.
                        if (ExpanderErrorCount < 3)
                        {
                            if (loadVolumeExpanderResetingDialog == null)
                            {
                                // The reset-end call here passes false as its second flag, unlike
                                // the user-requested reset above, and no failure message is shown.
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (loadVolumeExpanderResetingDialog == null)
                                    {
                                        SystemAPI.SetExpanderRestIsStart(true, false);
                                        loadVolumeExpanderResetingDialog = new LoadVolumeExpanderResetingDialog();
                                        var success = loadVolumeExpanderResetingDialog.ShowDialog();
                                        SystemAPI.SetExpanderRestIsStart(false, false);
                                        loadVolumeExpanderResetingDialog = null;
                                        // Incremented only after the modal reset dialog closes,
                                        // e.g. three closed reset dialogs move the count from 0 to
                                        // 3 and select the error branch below.
                                        ExpanderErrorCount++;
                                    }
                                }));
                            }
                        }
                        else if (ExpanderErrorCount == 3)
                        {
                            // Runs on every fault frame while the count stays at 3, until a new
                            // setpoint resets the count.
                            ControllerAPI.SetMeasure(true, true);

                            if (_ReciprocationErrorDialog == null)
                            {
                                // The raw expander error code is passed to the dialog, which
                                // converts it to an API code for the message and shows the raw
                                // number in front of the text.
                                Application.Current.Dispatcher.BeginInvoke((Action<int>)(statecod =>
                                    {
                                        // For example, raw code 4 maps to
                                        // LoadVolumeExpander_TurnOnFail and the dialog shows "4"
                                        // followed by that code's system message.
                                        string tip = NngMutualInfoHelper.GetSystemErrorMessage(ConvertReciprocationErrorCode(statecod),null);
                                        if (_ReciprocationErrorDialog == null)
                                        {
                                            var resource = Configuration.LanguageHelper.LanguageResource;
                                            _ReciprocationErrorDialog = new ErrorInfoDialog(resource["ErrorMessage_1001"], $"{statecod}  {tip}");
                                            var result = _ReciprocationErrorDialog.ShowDialog();
                                            _ReciprocationErrorDialog = null;
                                        }
                                    }
                                ), liveData.LoadVolumeExpanderInfo?.ExpanderErrorCode);
                            }
                        }
                    }
                }
            }

            // In meteorology versions an online external module takes over control, except while
            // the settings dialog is open.
            if (liveData.IsExternalModuleOnline && IsMeteorologyVersion && _IsMainViewActived)
            {
                // If the active board is not the ExtA module, the first range of the ExtA module
                // is selected and manual range mode is forced; once ExtA is active, later frames
                // skip this.
                if (liveData.ControllerPMType != BoardPMType.ExtA)
                {
                    //强制设置互为模式切换到最大量程
                    var ranges = ControllerAPI.GetRangeInfo();
                    // When no ExtA module is listed, index stays null and nothing is changed.
                    var pm = ranges.Modules.FirstOrDefault(o => o.BoardPMType == BoardPMType.ExtA);
                    int? index = pm?.Ranges.First()?.ControlRangeIndex;
                    if (index != null)
                    {
                        ControllerAPI.SetRangeSelectedIndex(index.Value);
                        ControllerAPI.SetRangeSelectionMode(RangeSelectionMode.ManualRange);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the supply alarm flag of the fluid circuit entry on each tick, so the alarm
        /// blinks with a 500 ms half period.
        /// </summary>
        private void RefreshSupplyAlarm(object state)
        {
            ExtendInfo info = new ExtendInfo() ;
            // The list is read on the UI thread because the live-data handler changes it there; if
            // no fluid circuit entry exists, info becomes null and nothing is toggled.
            Application.Current.Dispatcher.Invoke(() =>
            {
                info = ExtendInfoList.FirstOrDefault(o => o.Type == ExtendInfoType.FluidCircuitState);

            });
            if (info != null)
            {
                info.IsShowSupplyAlarm = !info.IsShowSupplyAlarm;
            }
            // Re-arms a single 500 ms shot rather than using a period, so the next tick is counted
            // from the end of this one.
            _SupplyAlarmTimer.Change(500, -1);
        }

        public override void SystemSettings()
        {
            // The flag is cleared for the whole modal settings session and set again after the
            // meteorology info is re-read.
            _IsMainViewActived = false;
            SystemSettingWindow window = new SystemSettingWindow();
            window.ShowDialog();
            // Re-reads the meteorology info so changes made in settings show up in the list and
            // selection.
            InitMeteorologyMode();
            _IsMainViewActived = true;
        }

        public override void ControlCenter()
        {
            // The key tone plays only when button tones are enabled in the user config.
            if (Configuration.UserConfig.Instance.IsEnableButtonTone)
                SoundHelper.PlayKeyTone();
            ControlCenterWindow window = new ControlCenterWindow();
            window.ShowDialog();
        }

        public override void AppSettings()
        {
            // Debounced with 100 as the interval so repeated taps open one application window; the
            // window is created through the dispatcher on the UI thread.
            DebouncerHelper.Debounce(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ApplicationWindow window = new ApplicationWindow();

                    window.ShowDialog();
                });
            }, 100);
        }

        /// <summary>
        /// Reads target info and the latest live data from the controller; missing target info
        /// aborts silently.
        /// </summary>
        private void EditSetPoint()
        {
            Configuration.LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
            var tgtInfo = ControllerAPI.GetTargetInfo();
            if (tgtInfo == null)
                return;
            var liveData = ControllerAPI.GetLiveData();
            // In meteorology versions with the verification box selected, setpoints are refused
            // while no external module is online; when the version flag is false, the list index
            // is never evaluated.
            if (IsMeteorologyVersion && CurrentMeteorologyType == MeteorologyTypeList[1] && !liveData.IsExternalModuleOnline)
            {
                ErrorInfoDialog dlg = new ErrorInfoDialog(resource["LAN_SetPoint"], resource["LAN_VerificationBoxControlLimit"]);
                dlg.ShowDialog();
            }
            else
            {
                var unit = " " + tgtInfo.UnitText;
                // Passes 0 as an extra allowed value when input of zero is enabled, otherwise NaN,
                // along with the Lrv to Urv range and the unit text with a leading space.
                var zero = tgtInfo.InputZeroEnable ? 0 : double.NaN;
                SetpointKeyboard dialog = new SetpointKeyboard(resource["LAN_SetPoint"], new ValueRangeType(tgtInfo.Lrv, tgtInfo.Urv, unit, true, true, zero), tgtInfo.TargetValueText);
                var result = dialog.ShowDialog();
                // On confirmation the keyboard's text is parsed as a double and sent with the
                // current unit and pressure type; a failed result shows the message for its code.
                if (result.Value)
                {
                    var resultModel = ControllerAPI.SetTarget(double.Parse(dialog.ReturnValue), tgtInfo.UnitId,tgtInfo.PType);
                    if (!resultModel.IsSuccess)
                    {
                        ErrorInfoDialog err = new ErrorInfoDialog(resource["LAN_SetPoint"], NngMutualInfoHelper.GetSystemErrorMessage(resultModel.Code,null));
                        err.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Shows the unit selection dialog and applies the chosen unit id to the current range; a
        /// false return shows the combined "Setting" and "Failed" text.
        /// </summary>
        private void SelectUnit()
        {
            //显示选择单位对话框
            SelectUnitWindow unit = new SelectUnitWindow("", int.MinValue, true, true);
            if (unit.ShowDialog().Value)
            {
                var viewModel = unit.DataContext as SelectUnitViewModel;
                bool flag = ModuleAPI.SetCurrentRangeUnit(viewModel.SelectUnitID);
                if (!flag)
                {
                    Configuration.LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
                    InformationDialog infol = new InformationDialog(resource["LAN_Setting"], CombineMultiLanguage(new List<string>() { resource["LAN_Setting"], resource["LAN_Failed"] }), false);
                    infol.ShowDialog();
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
        /// Also bound to the Enter key; only a false result from the controller shows a message.
        /// </summary>
        private void Vent()
        {
            var success = ControllerAPI.SetVent();
            if (!success)
            {
                Configuration.LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
                InformationDialog information = new InformationDialog(resource["LAN_Evacuate"],
                                        CombineMultiLanguage(new List<string>() { resource["LAN_Evacuate"], resource["LAN_Failed"] }), false);
                information.ShowDialog();
            }
        }

        /// <summary>
        /// Switches the controller to measure, with both flags true as in the expander error path
        /// above; a false result shows a message.
        /// </summary>
        private void Measure()
        {
            var success = ControllerAPI.SetMeasure(true, true);
            if (!success)
            {
                Configuration.LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
                InformationDialog informatio = new InformationDialog(resource["LAN_Measure"],
                                       CombineMultiLanguage(new List<string>() { resource["LAN_Measure"], resource["LAN_Failed"] }), false);
                informatio.ShowDialog();
            }
        }

        /// <summary>
        /// Applies the same verification box guard as EditSetPoint before starting control, and
        /// shows the system message for a failed result code.
        /// </summary>
        private void Control()
        {
            Configuration.LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
            NngTargetInfo tgtInfo = ControllerAPI.GetTargetInfo();
            if (tgtInfo == null)
                return;
            var liveData = ControllerAPI.GetLiveData();

            if (IsMeteorologyVersion && CurrentMeteorologyType == MeteorologyTypeList[1] && !liveData.IsExternalModuleOnline)
            {
                ErrorInfoDialog dialog = new ErrorInfoDialog(resource["LAN_SetPoint"], resource["LAN_VerificationBoxControlLimit"]);
                dialog.ShowDialog();
            }
            else
            {
                var resultModel = IXVOTRA.NngClient.API.ControllerAPI.SetControl();
                if (!resultModel.IsSuccess)
                {
                    ErrorInfoDialog dialog = new ErrorInfoDialog(resource["LAN_Control"], NngMutualInfoHelper.GetSystemErrorMessage(resultModel.Code,null));
                    dialog.ShowDialog();
                }
            }
        }

        private void Zero()
        {
            // Does nothing when the last live-data frame reported zeroing as disabled.
            if (!LiveData.ZeroEnable)
                return;
            // 投运气体压力检查
            string value = string.Empty;
            string unit = string.Empty;
            // A true result means pressure is still present, and value and unit are filled in for
            // the tip instead of opening the zero dialog.
            bool isRunning = IXVOTRA.NngClient.API.ControllerAPI.GetVentBeforeZero(out value, out unit);
            if (isRunning)
            {
                var resource = Configuration.LanguageHelper.LanguageResource;

                // The reading is wrapped in brackets, e.g. value "1.5" and unit "MPa" become "(1.5
                // MPa)" in the tip text.
                var errMsg = string.Format(resource["LAN_ZeroHighPressureTip"], string.Concat("(" + value, " " + unit + ")"));
                InformationDialog informationDialog = new InformationDialog(resource["LAN_Tip"], errMsg, false);
                informationDialog.ShowDialog();
            }
            else
            {
                ZeroDialog dialog = new ZeroDialog();
                bool? result = dialog.ShowDialog();
                // Any result other than true, including closing the dialog with no result, shows
                // the zero-failure message.
                if (result != true)
                {
                    Configuration.LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
                    InformationDialog informationDialog = new InformationDialog(resource["LAN_ZeroClearing"], CombineMultiLanguage(new List<string>() { resource["LAN_ZeroClearing"], resource["LAN_Failed"] }), false);
                    informationDialog.ShowDialog();
                }
            }
        }

        private void EditExtendInfo()
        {
            SelectExtendInfoWindow window = new SelectExtendInfoWindow();
            window.ShowDialog();
        }

        private void ControlSetting()
        {
            ParamsPreviewWindow wind = new ParamsPreviewWindow();
            wind.ShowDialog();
        }

        private void MeasureSetting()
        {
            MeasureSettingWindow wind = new MeasureSettingWindow("");
            wind.ShowDialog();
        }

        /// <summary>
        /// Moves the controller to the previous point with the same verification box guard, also
        /// reached through the Left and Up keys.
        /// </summary>
        private void SetMoveToThePrevious()
        {
            Configuration.LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
            var liveData = ControllerAPI.GetLiveData();
            if (IsMeteorologyVersion && CurrentMeteorologyType == MeteorologyTypeList[1] && !liveData.IsExternalModuleOnline)
            {
                ErrorInfoDialog dialog = new ErrorInfoDialog(resource["LAN_SetPoint"], resource["LAN_VerificationBoxControlLimit"]);
                dialog.ShowDialog();
            }
            else
            {
                var result = ControllerAPI.SetMoveToThePrevious();
                if (!result.IsSuccess)
                {
                    // An over-range result joins its parameters with commas into the tip, e.g.
                    // parameters 0 and 100 give "0, 100"; other codes show their system message.
                    if (result.Code == (int)APIResultCode.SetPoint_OverRange)
                    {
                        var para = string.Join(", ", result.Parameters); ;

                        var str = string.Format(resource["LAN_SetPointOverRangeTip"], para);
                        SetPointOverRangeTipWindow infoDialog = new SetPointOverRangeTipWindow();
                        infoDialog.SetPointOverRangeTip = str;
                        infoDialog.ShowDialog();
                    }
                    else
                    {
                        var str = NngMutualInfoHelper.GetSystemErrorMessage(result.Code,null);
                        ErrorInfoDialog errorDlg = new ErrorInfoDialog(resource["LAN_Tip"], str);
                        errorDlg.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of SetMoveToThePrevious for the next point, bound also to the Right and Down
        /// keys.
        /// </summary>
        private void SetMoveToTheNext()
        {
            Configuration.LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
            var liveData = ControllerAPI.GetLiveData();
            if (IsMeteorologyVersion && CurrentMeteorologyType == MeteorologyTypeList[1] && !liveData.IsExternalModuleOnline)
            {
                ErrorInfoDialog dialog = new ErrorInfoDialog(resource["LAN_SetPoint"], resource["LAN_VerificationBoxControlLimit"]);
                dialog.ShowDialog();
            }
            else
            {
                var result = ControllerAPI.SetMoveToTheNext();
                if (!result.IsSuccess)
                {
                    if (result.Code == (int)APIResultCode.SetPoint_OverRange)
                    {
                        var para = string.Join(", ", result.Parameters);
                        var str = string.Format(resource["LAN_SetPointOverRangeTip"], para);
                        SetPointOverRangeTipWindow infoDialog = new SetPointOverRangeTipWindow();
                        infoDialog.SetPointOverRangeTip = str;
                        infoDialog.ShowDialog();
                    }
                    else
                    {
                        var str = NngMutualInfoHelper.GetSystemErrorMessage(result.Code,null);
                        ErrorInfoDialog errorDlg = new ErrorInfoDialog(resource["LAN_Tip"], str);
                        errorDlg.ShowDialog();
                    }
                }
            }
        }

        private void SetStepValue()
        {
            // With IsStepMode set, one step value is edited within the controller's step range;
            // otherwise the whole list of custom points is edited.
            if (IsStepMode)
            {
                Configuration.LanguageResource resource = Configuration.LanguageHelper.LanguageResource;
                var range = ControllerAPI.GetValueStepModeRange();
                DigitalKeyboard dlg = new DigitalKeyboard(resource["LAN_StepValue"], new ValueRangeType(range.LRV, range.URV, string.Empty, true, true), LiveData.ManualStepValueText);
                if (dlg.ShowDialog().Value)
                {
                    // The keyboard text is parsed as a double and sent in the unit of the latest
                    // live data.
                    var success = ControllerAPI.SetValueStepModeStep(double.Parse(dlg.ReturnValue), LiveData.UnitID);
                    if (!success)
                    {
                        InformationDialog infol = new InformationDialog(resource["LAN_Tip"],
                                        CombineMultiLanguage(new List<string>() { resource["LAN_Setting"], resource["LAN_Failed"] }), false);
                        infol.ShowDialog();
                    }
                }
            }
            else
            {
                // Unit id and pressure type are taken from this read and sent back unchanged with
                // the edited points.
                var info = ControllerAPI.GetCustomStepPointsSetting();
                List<string> listdata = new List<string>() { };
                int unitId = info.UnitId;
                PressureType ptype = info.PType;
                for (int i = 0; i < info.Points.Count; i++)
                {
                    // Points go to the editor as text and are parsed back with double.Parse after
                    // confirmation, so the editor must return numeric strings.
                    listdata.Add(info.Points[i].PointValue.ToString());
                }
                SetPointsWindow wind = new SetPointsWindow(listdata, info.LRV, info.URV, info.UnitText);
                var result = wind.ShowDialog();
                if (result.Value)
                {
                    // The edited list is read from the window's view model only when the dialog
                    // returned true; the result of SetCustomStepPoints is not checked.
                    var data = (wind.DataContext as SetPointsViewModel)._DataInfos;
                    NngCustomStepPoints points = new NngCustomStepPoints();
                    points.UnitId = unitId;
                    points.PType = ptype;
                    foreach (var item in data)
                    {
                        points.Points.Add(double.Parse(item));
                    }
                    ControllerAPI.SetCustomStepPoints(points);
                }
            }
        }

        /// <summary>
        /// Maps a raw expander state code to an API result code so the system error text can be
        /// looked up.
        /// </summary>
        private int ConvertReciprocationErrorCode(int statecode)
        {
            // Codes 1 to 5 get specific results; any other code, e.g. 7 or 0, falls back to the
            // generic expander error.
            int errorCode = (int)APIResultCode.LoadVolumeExpander_Error;
            switch (statecode)
            {
                case 1:
                    errorCode = (int)APIResultCode.LoadVolumeExpander_ModifyXS;
                    break;
                case 2:
                    errorCode = (int)APIResultCode.LoadVolumeExpander_ModifyXF;
                    break;
                case 3:
                    errorCode = (int)APIResultCode.LoadVolumeExpander_TurnOffFail;
                    break;
                case 4:
                    errorCode = (int)APIResultCode.LoadVolumeExpander_TurnOnFail;
                    break;
                case 5:
                    errorCode = (int)APIResultCode.PositionSensor_OffLine;
                    break;
                default:
                    break;
            }
            return errorCode;
        }

        #endregion


        /// <summary>
        /// Enter vents, Left or Up moves to the previous point, Right or Down to the next; every
        /// other key is ignored.
        /// </summary>
        private void KeyDown(Key key)
        {
            switch (key)
            {
                case Key.Enter:
                    Vent();
                    break;
                case Key.Left:
                case Key.Up:
                    SetMoveToThePrevious();
                    break;
                case Key.Right:
                case Key.Down:
                    SetMoveToTheNext();
                    break;
                default:
                    break;
            }
        }
    }
}
