/*
 * Drives a multi-stage piston maintenance run on the controller. Start checks that IPML and IPMH
 * are online, derives a limit pressure, enters maintenance mode, subscribes ReceiveLiveData to
 * ControllerAPI.LiveDataReceived and begins the Vent stage. Each live data sample is handled by
 * the branch for the current _TestState. That branch either times out (StopTest plus an error
 * dialog), advances through BoosterReturn, ForwardPush, ReversePush and SetVent via the matching
 * *Process method, or updates the progress value. A self-rescheduling timer resends the current
 * stage's commands every three seconds, sharing _TestState with the live data callback. StopTest
 * ends a run from any path.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Obdalio.Core;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// Overrides GoBack and GoHomepage from WindowViewModelBase so that a running test cannot be
    /// left without confirmation.
    /// </summary>
    public class PistonMaintenanceViewModel : WindowViewModelBase
    {
        /// <summary>
        /// 复位超时时间
        /// </summary>
        const double VentTime = 50;

        /// <summary>
        /// 增压缸回位超时时间
        /// </summary>
        const double BoosterReturnTime = 80;

        /// <summary>
        /// 增压缸正向推进超时时间
        /// </summary>
        const double ForwardPushTime = 240;

        /// <summary>
        /// 增压缸反向推进超时时间
        /// </summary>
        const double ReversePushTime = 240;

        /// <summary>
        /// 设置完成复位超时时间
        /// </summary>
        const double SetVentTime = 40;

        /// <summary>
        /// Set by each *Process method when a stage begins; every stage's timeout and progress are
        /// measured from it.
        /// </summary>
        private DateTime _StartTime;

        /// <summary>
        /// Refreshed to the current time on each live data sample; only its difference from
        /// _StartTime is used.
        /// </summary>
        private DateTime _EndTime;

        /// <summary>
        /// Set in Start to 80% of IPML_MaxAbsValue_KPa, e.g. 10000 kPa gives 8000. BoosterReturn
        /// and ReversePush compare pin against it, and ForwardPush compares pctl. Stays 0 until
        /// Start runs.
        /// </summary>
        private double _LimitPressure = 0;

        /// <summary>
        /// One-shot timer that SystemMonitor re-arms itself, so ticks never overlap; StopTest does
        /// not stop it, it just finds the None state afterwards.
        /// </summary>
        private Timer _SystemTimer;

        /// <summary>
        /// Current stage; in None, neither ReceiveLiveData nor SystemMonitor acts.
        /// </summary>
        private PistonMaintenanceTestState _TestState = PistonMaintenanceTestState.None;

        /// <summary>
        /// Assigned in Start from the unit of the live data's UnitID; the as cast leaves null if
        /// that unit is not a PressureUnit.
        /// </summary>
        private PressureUnit _PressureUnit = PressureUnit.kPa;

        /// <summary>
        /// Counts consecutive samples above the limit in ForwardPush and ReversePush; reset to 0
        /// when those stages start and whenever a sample falls to or below the limit.
        /// </summary>
        private int _PushCount = 0;

        public ICommand StartCommand { get; private set; }

        public ICommand StopCommand { get; private set; }

        public ICommand RemindSettingCommand { get; private set; }

        private string _TipText = string.Empty;

        /// <summary>
        /// Instruction text for the current stage; set by each *Process method and cleared by
        /// StopTest.
        /// </summary>
        public string TipText
        {
            get => _TipText;
            set => SetProperty(ref _TipText, value);
        }

        private bool _IsInProgress;

        /// <summary>
        /// True from Start until StopTest; while set, GoBack and GoHomepage ask for confirmation.
        /// </summary>
        public bool IsInProgress
        {
            get { return _IsInProgress; }
            set { SetProperty(ref _IsInProgress, value); }
        }

        private LiveData _LiveData = new LiveData();

        /// <summary>
        /// Its ControlExecutinngProgress is written as a percentage of the stage timeout. In Start
        /// only UnitID is copied in from controller data; incoming samples do not replace this
        /// instance.
        /// </summary>
        public LiveData LiveData
        {
            get { return _LiveData; }
            set { SetProperty(ref _LiveData, value); }
        }

        public PistonMaintenanceViewModel()
        {
            StartCommand = new RelayCommand(Start);
            StopCommand = new RelayCommand(Stop);
            RemindSettingCommand = new RelayCommand(RemindSetting);

            // Created disarmed, then armed with zero due time and no period, so SystemMonitor runs
            // once immediately and afterwards only when it re-arms itself.
            _SystemTimer = new System.Threading.Timer(SystemMonitor, null, Timeout.Infinite, Timeout.Infinite);
            _SystemTimer.Change(TimeSpan.Zero, System.Threading.Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// 设置复位
        /// </summary>
        void SetVent()
        {
            // Every controller command wrapper locks this instance, so commands sent from the
            // timer callback and from ReceiveLiveData do not run at the same time.
            Monitor.Enter(this);
            ControllerAPI.SetVent();
            Monitor.Exit(this);
        }

        /// <summary>
        /// 设置增压缸回位
        /// </summary>
        void SetBoosterReturn()
        {
            Monitor.Enter(this);
            ControllerAPI.SetBoosterReturn();
            Monitor.Exit(this);
        }

        /// <summary>
        /// 设置增压缸正向推进
        /// </summary>
        void SetForwardStart()
        {
            Monitor.Enter(this);
            ControllerAPI.SetForwardStart();
            Monitor.Exit(this);
        }

        /// <summary>
        /// 设置增压缸正向推进停止
        /// </summary>
        void SetForwardStop()
        {
            Monitor.Enter(this);
            ControllerAPI.SetForwardStop();
            Monitor.Exit(this);
        }

        /// <summary>
        /// 设置增压缸正向推进
        /// </summary>
        void SetForwardPush()
        {
            Monitor.Enter(this);
            ControllerAPI.SetForwardPush();
            Monitor.Exit(this);
        }

        /// <summary>
        /// 设置增压缸反向推进
        /// </summary>
        void SetReversePush()
        {
            Monitor.Enter(this);
            ControllerAPI.SetReversePush();
            Monitor.Exit(this);
        }

        /// <summary>
        /// 系统监控
        /// </summary>
        void SystemMonitor(object state)
        {
            // BoosterReturn repeats the return plus forward start, ForwardPush repeats the forward
            // push, and ReversePush repeats the reverse push plus forward start. None, Vent and
            // SetVent send nothing.
            if (this._TestState == PistonMaintenanceTestState.BoosterReturn)
            {
                SetBoosterReturn();
                SetForwardStart();
            }
            else if (this._TestState == PistonMaintenanceTestState.ForwardPush)
            {
                SetForwardPush();
            }
            else if (this._TestState == PistonMaintenanceTestState.ReversePush)
            {
                SetReversePush();
                SetForwardStart();
            }
            // Re-arms for a single call 3000 ms later with no period, so the next tick is
            // scheduled only after this one has finished.
            _SystemTimer.Change(3000, -1);
        }

        /// <summary>
        /// Runs once per controller sample while subscribed. Every stage has the same shape: past
        /// its timeout it stops and reports on the UI thread, on its success condition it moves to
        /// the next stage, and otherwise it updates progress.
        /// </summary>
        private void ReceiveLiveData(LiveData liveData)
        {
            double pmh = 0;
            bool viso = false;

            double pin = 0;
            double pctl = 0;
            double pos = 0;

            double pml = 0;

            // Without LiquidCircuitInfo every reading stays 0 and viso stays false, so the stage
            // checks below run on those defaults; Vent, for one, cannot pass without viso.
            if (liveData.LiquidCircuitInfo != null)
            {
                viso = liveData.LiquidCircuitInfo.Viso;

                pin = liveData.LiquidCircuitInfo.Pin_KPa;
                pctl = liveData.LiquidCircuitInfo.Pctl_KPa;
                // PistonPosText is parsed with the current culture's number format; double.Parse
                // throws on text it cannot read.
                pos = double.Parse(liveData.LiquidCircuitInfo.PistonPosText);

                pml = liveData.LiquidCircuitInfo.PML_KPa;
                pmh = liveData.LiquidCircuitInfo.PMH_KPa;
            }

            switch (_TestState)
            {
                case PistonMaintenanceTestState.None:
                    break;
                case PistonMaintenanceTestState.Vent:
                    {
                        _EndTime = DateTime.Now;
                        var timeSpan = _EndTime - _StartTime;

                        // Timeouts are held in seconds and compared in milliseconds, e.g. Vent
                        // gives up once more than 50000 ms have passed.
                        if (timeSpan.TotalMilliseconds > VentTime * 1000)
                        {
                            // Dispatcher.Invoke runs the stop and the dialog on the UI thread and
                            // blocks this callback until the modal dialog closes. StopTest runs
                            // first, so the state is already None and the handler unsubscribed
                            // when the dialog appears.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                LanguageResource languageResource = LanguageHelper.LanguageResource;
                                string title = languageResource["LAN_PistonMaintenance"];
                                // A pin above 30 at timeout selects the isolation valve message;
                                // otherwise the generic vent timeout message is shown.
                                string msg = pin > 30 ? languageResource["LAN_IsolationValveClosedStateError"] : languageResource["LAN_VentTimeoutBeforeTest"];
                                bool isOk = false;

                                StopTest();
                                InformationDialog a = new InformationDialog(title, msg, isOk);
                                a.ShowDialog();
                            }));

                        }
                        else
                        {
                            // With a Sealing pressure type, pmh is lowered by 100 before the
                            // check, e.g. 120 becomes 20 and passes the below-30 test.
                            if (liveData.PType == PressureType.Sealing)
                            {
                                pmh = pmh - 100;
                            }

                            // Vent ends only when both conditions hold in the same sample.
                            if (pmh < 30 && viso)
                            {
                                // The state drops to None before the next stage is set up, so a
                                // sample or timer tick arriving meanwhile falls into the None case
                                // instead of reusing this stage's start time.
                                _TestState = PistonMaintenanceTestState.None;
                                BoosterReturnProcess();
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    // Percent of the timeout used so far, e.g. 25 s of 50 s gives
                                    // 50; Convert.ToInt32 rounds to the nearest integer.
                                    LiveData.ControlExecutinngProgress = Convert.ToInt32(timeSpan.TotalMilliseconds / (VentTime * 1000) * 100);
                                }));
                            }
                        }
                    }
                    break;
                case PistonMaintenanceTestState.BoosterReturn:
                    {
                        _EndTime = DateTime.Now;
                        var timeSpan = _EndTime - _StartTime;

                        if (timeSpan.TotalMilliseconds > BoosterReturnTime * 1000)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                LanguageResource languageResource = LanguageHelper.LanguageResource;
                                string title = languageResource["LAN_PistonMaintenance"];
                                string msg = languageResource["LAN_ThePumpCannotReach7MPa"];
                                bool isOk = false;

                                StopTest();
                                InformationDialog a = new InformationDialog(title, msg, isOk);
                                a.ShowDialog();
                            }));
                        }
                        else
                        {
                            // BoosterReturn succeeds on the first sample with pin above the limit;
                            // unlike the push stages, no repeated readings are needed.
                            if (pin > this._LimitPressure)
                            {
                                _TestState = PistonMaintenanceTestState.None;
                                ForwardPushProcess();
                            }
                            else
                            {
                                // While pos is above 10, forward motion is switched within a band:
                                // stop above 4000, restart below 2000, and between the two the
                                // last command stands. At pos 10 or below, forward start is sent
                                // on every sample.
                                if (pos > 10)
                                {
                                    if (pin > 4000)
                                    {
                                        SetForwardStop();
                                    }
                                    else if (pin < 2000)
                                    {
                                        SetForwardStart();
                                    }
                                }
                                else
                                {
                                    SetForwardStart();
                                }

                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    LiveData.ControlExecutinngProgress = Convert.ToInt32(timeSpan.TotalMilliseconds / (BoosterReturnTime * 1000) * 100);
                                }));
                            }
                        }
                    }
                    break;
                case PistonMaintenanceTestState.ForwardPush:
                    {
                        _EndTime = DateTime.Now;
                        var timeSpan = _EndTime - _StartTime;

                        if (timeSpan.TotalMilliseconds > ForwardPushTime * 1000)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                LanguageResource languageResource = LanguageHelper.LanguageResource;
                                string title = languageResource["LAN_PistonMaintenance"];
                                string msg = languageResource["LAN_BoosterCylinderForwardPropulsionTimeout"];
                                bool isOk = false;

                                StopTest();
                                InformationDialog a = new InformationDialog(title, msg, isOk);
                                a.ShowDialog();
                            }));
                        }
                        else
                        {
                            // Needs pctl above the limit on four samples in a row. _PushCount goes
                            // to 1, 2 and 3 on the first three, and the fourth advances to
                            // ReversePush; any sample at or below the limit resets the count.
                            if (pctl > this._LimitPressure)
                            {
                                if (_PushCount >= 3)
                                {
                                    _TestState = PistonMaintenanceTestState.None;
                                    ReversePushProcess();
                                }
                                else
                                {
                                    _PushCount++;
                                }
                            }
                            else
                            {
                                // Progress is refreshed only while below the limit, so it holds
                                // still during the counting samples.
                                _PushCount = 0;

                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    LiveData.ControlExecutinngProgress = Convert.ToInt32(timeSpan.TotalMilliseconds / (ForwardPushTime * 1000) * 100);
                                }));
                            }
                        }
                    }
                    break;
                case PistonMaintenanceTestState.ReversePush:
                    {
                        _EndTime = DateTime.Now;
                        var timeSpan = _EndTime - _StartTime;

                        if (timeSpan.TotalMilliseconds > ReversePushTime * 1000)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                LanguageResource languageResource = LanguageHelper.LanguageResource;
                                string title = languageResource["LAN_PistonMaintenance"];
                                string msg = languageResource["LAN_BoosterCylinderReversePropulsionTimeout"];
                                bool isOk = false;

                                StopTest();
                                InformationDialog a = new InformationDialog(title, msg, isOk);
                                a.ShowDialog();
                            }));
                        }
                        else
                        {
                            // Same four-sample rule as ForwardPush, applied to pin instead, and
                            // leading to SetVentProcess.
                            if (pin > this._LimitPressure)
                            {
                                if (_PushCount >= 3)
                                {
                                    _TestState = PistonMaintenanceTestState.None;
                                    SetVentProcess();
                                }
                                else
                                {
                                    _PushCount++;
                                }
                            }
                            else
                            {
                                _PushCount = 0;
                                // Same pos/pin band control as BoosterReturn, so forward start and
                                // stop keep following pin during the reverse push.
                                if (pos > 10)
                                {
                                    if (pin > 4000)
                                    {
                                        SetForwardStop();
                                    }
                                    else if (pin < 2000)
                                    {
                                        SetForwardStart();
                                    }
                                }
                                else
                                {
                                    SetForwardStart();
                                }

                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    LiveData.ControlExecutinngProgress = Convert.ToInt32(timeSpan.TotalMilliseconds / (ForwardPushTime * 1000) * 100);
                                }));
                            }
                        }
                    }
                    break;
                case PistonMaintenanceTestState.SetVent:
                    {
                        _EndTime = DateTime.Now;
                        var timeSpan = _EndTime - _StartTime;

                        if (timeSpan.TotalMilliseconds > SetVentTime * 1000)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                LanguageResource languageResource = LanguageHelper.LanguageResource;
                                string title = languageResource["LAN_PistonMaintenance"];
                                string msg = languageResource["LAN_VentTimeoutAfterTest"];
                                bool isOk = false;

                                StopTest();
                                InformationDialog a = new InformationDialog(title, msg, isOk);
                                a.ShowDialog();
                            }));
                        }
                        else
                        {
                            // The run completes when pml drops below 30. StopTest then exits
                            // maintenance mode and a dialog with isOk true is shown, unlike the
                            // error dialogs.
                            if (pml < 30)
                            {
                                _TestState = PistonMaintenanceTestState.None;

                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    LanguageResource languageResource = LanguageHelper.LanguageResource;
                                    string title = languageResource["LAN_PistonMaintenance"];
                                    string msg = languageResource["LAN_PistonMaintenanceCompleted"];
                                    bool isOk = true;

                                    StopTest();
                                    InformationDialog a = new InformationDialog(title, msg, isOk);
                                    a.ShowDialog();
                                }));

                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    LiveData.ControlExecutinngProgress = Convert.ToInt32(timeSpan.TotalMilliseconds / (SetVentTime * 1000) * 100);
                                }));
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The tip dialog is shown before any check. If IPML or IPMH is offline, Start then returns
        /// with no message and nothing started.
        /// </summary>
        private void Start()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            var a = new WarningInfoDialog(languageResource["LAN_PistonMaintenance"], languageResource["LAN_SelfCalibrationStartTip"], true);
            a.ShowDialog();

            var ipml = ControllerAPI.GetNngIPMLIPMH();
            if (!ipml.IPML_IsOnline || !ipml.IPMH_IsOnline) return;

            var liveData = ControllerAPI.GetLiveData();
            this.LiveData.UnitID = liveData.UnitID;

            var objUnit = Units.GetUnitById(this.LiveData.UnitID);
            this._PressureUnit = objUnit as PressureUnit;
            this._LimitPressure = ipml.IPML_MaxAbsValue_KPa * 0.8;

            ControllerAPI.EntryPistonMaintenance();

            // IsInProgress and the subscription come before VentProcess; samples arriving before
            // VentProcess sets the Vent state fall into the None case.
            IsInProgress = true;

            ControllerAPI.LiveDataReceived += ReceiveLiveData;

            VentProcess();
        }

        /// <summary>
        /// Each *Process method sends its stage command, resets timing and progress, and sets
        /// _TestState last, so ReceiveLiveData sees the new stage only once its start time is in
        /// place.
        /// </summary>
        void VentProcess()
        {
            SetVent();

            TipText = LanguageHelper.LanguageResource["LAN_VentBeforeTest"];
            _StartTime = DateTime.Now;
            _EndTime = DateTime.Now;
            LiveData.ControlExecutinngProgress = 0;
            _TestState = PistonMaintenanceTestState.Vent;
        }

        void BoosterReturnProcess()
        {
            SetBoosterReturn();

            TipText = LanguageHelper.LanguageResource["LAN_BoosterCylinderReset"];
            _StartTime = DateTime.Now;
            _EndTime = DateTime.Now;
            LiveData.ControlExecutinngProgress = 0;
            _TestState = PistonMaintenanceTestState.BoosterReturn;
        }

        void ForwardPushProcess()
        {
            SetForwardPush();

            TipText = LanguageHelper.LanguageResource["LAN_BoosterCylinderIsPushingForward"];
            _StartTime = DateTime.Now;
            _EndTime = DateTime.Now;
            LiveData.ControlExecutinngProgress = 0;
            // Without this reset, ReversePush would inherit the count left by ForwardPush.
            _PushCount = 0;
            _TestState = PistonMaintenanceTestState.ForwardPush;
        }

        void ReversePushProcess()
        {
            SetReversePush();

            TipText = LanguageHelper.LanguageResource["LAN_BoosterCylinderIsPushingReverse"];
            _StartTime = DateTime.Now;
            _EndTime = DateTime.Now;
            LiveData.ControlExecutinngProgress = 0;
            _PushCount = 0;
            _TestState = PistonMaintenanceTestState.ReversePush;
        }

        /// <summary>
        /// Sends the same vent command as VentProcess but enters SetVent, which checks pml against
        /// a 40 s timeout.
        /// </summary>
        void SetVentProcess()
        {
            SetVent();

            TipText = LanguageHelper.LanguageResource["LAN_VentAfterTest"];
            _StartTime = DateTime.Now;
            _EndTime = DateTime.Now;
            LiveData.ControlExecutinngProgress = 0;
            _TestState = PistonMaintenanceTestState.SetVent;
        }

        private void Stop()
        {
            StopTest();
        }

        /// <summary>
        /// Shared end of a run for the Stop command, timeouts, completion and navigation. Setting
        /// None first keeps later samples and timer ticks from acting on a stage; then the handler
        /// is removed, the UI reset, maintenance mode exited and SetMeasure(false, true) sent.
        /// </summary>
        private void StopTest()
        {
            _TestState = PistonMaintenanceTestState.None;

            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            LiveData.ControlExecutinngProgress = 0;
            IsInProgress = false;
            TipText = string.Empty;

            ControllerAPI.ExitPistonMaintenance();
            ControllerAPI.SetMeasure(false, true);
        }

        /// <summary>
        /// Opens the remind settings window modally; the test state is not touched.
        /// </summary>
        private void RemindSetting()
        {
            PistonMaintenanceRemindWindow pistonMaintenanceRemindWindow = new Views.PistonMaintenanceRemindWindow();
            pistonMaintenanceRemindWindow.ShowDialog();
        }

        public override void GoBack()
        {
            // During a run the user must confirm; on confirm the run is stopped before navigating,
            // otherwise the page stays open.
            if (IsInProgress)
            {
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                string title = languageResource["LAN_PistonMaintenance"];
                string msg = languageResource["LAN_PistonMaintenanceReturnTip"];
                string yestip = "";
                string notip = "";

                QuestionDialog a = new QuestionDialog(title, msg, yestip, notip);
                if ((bool)a.ShowDialog())
                {
                    StopTest();

                    base.GoBack();
                }
                else
                {
                    return;
                }
            }
            else
            {
                base.GoBack();
            }
        }

        public override void GoHomepage()
        {
            // Same confirmation flow as GoBack, ending in the homepage instead.
            if (IsInProgress)
            {
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                string title = languageResource["LAN_PistonMaintenance"];
                string msg = languageResource["LAN_PistonMaintenanceReturnTip"];
                string yestip = "";
                string notip = "";

                QuestionDialog a = new QuestionDialog(title, msg, yestip, notip);
                if ((bool)a.ShowDialog())
                {
                    StopTest();

                    base.GoHomepage();
                }
                else
                {
                    return;
                }
            }
            else
            {
                base.GoHomepage();
            }
        }
    }
}
