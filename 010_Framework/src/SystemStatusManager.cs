/*
 * Holds the status-bar state of the UI as change-notifying properties and opens and closes the
 * status pop-up windows, all fed from the NngClient API. Readings arrive in three ways: pushed
 * events (live data, Ethernet, Wi-Fi, USB disks, lock and home screen), self-rescheduling one-shot
 * timers (clock, alarm blink, Bluetooth), and a one-time read of the current value at start-up.
 * ReceiveLiveData drives the front-door, vent-countdown and warning windows, and keeps each open
 * window in a field so the next push updates it rather than opening a second one. Window work is
 * marshalled onto the UI thread with Dispatcher.Invoke, while the properties are set from whatever
 * thread raises the event or timer. The home-screen handler closes every window but the home one
 * and clears all the stored window fields, so later pushes start fresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using NngClient = IXVOTRA.NngClient;

namespace Framework
{
    /// <summary>
    /// Reached through the lazily created Instance. Every public property is an ObservableObject
    /// property set through SetProperty, so bindings are notified only when a value really changes
    /// and repeated identical pushes cost nothing.
    /// </summary>
    public class SystemStatusManager : ObservableObject
    {
        #region 输入法

        private bool _IsChineseInputMethod;
        /// <summary>
        /// A plain bindable flag: this class only stores it and never reads it itself.
        /// </summary>
        public bool IsChineseInputMethod
        {
            get => _IsChineseInputMethod; set => SetProperty(ref _IsChineseInputMethod, value);
        }

        #endregion

        #region 初始化

        /// <summary>
        /// Backing field for the singleton; it stays null until Instance is first read.
        /// </summary>
        private static SystemStatusManager _Instance;
        public static SystemStatusManager Instance
        {
            get
            {
                // The first read of Instance runs the constructor, which subscribes to the API
                // events and starts the timers, so merely touching Instance has those side
                // effects.
                _Instance ??= new SystemStatusManager();
                return _Instance;
            }
        }
        /// <summary>
        /// Stays null when the constructor skips start-up; the clock and alarm-blink callbacks
        /// reschedule themselves only while this exists and has not been cancelled.
        /// </summary>
        CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Declared but not created in this class; Ethernet and Wi-Fi updates come from events
        /// instead.
        /// </summary>
        private Timer _WIFIStatusTimer;
        private Timer _EthernetStatusTimer;
        private Timer _SystemTimeTimer;
        private Timer _DiagnosisAlarmTimer;
        private Timer _BluetoothTimer;

        /// <summary>
        /// Each field holds the single open instance of its window, or null. A non-null field makes
        /// ReceiveLiveData update the window instead of creating another, and setting it back to
        /// null after Close lets the next push reopen it.
        /// </summary>
        OpenFrontDoorDetectionWindow doorDetectionWindow;
        VentCountdownWindow ventCountdownWindow;
        FrontDoorDetectionLiquidWindow doorDetectionLiquidWindow;
        FrontDoorDetectionGasWindow doorDetectionGasWindow;
        SystemWarningDialog systemWarningDialog;
        SystemImportentWarningDialog systemImportentWarningDialog;
        LockScreenWindow lockScreenWindow;
        /// <summary>
        /// During an upgrade (SystemConfig.IsUpgrading) nothing is subscribed and no timer starts,
        /// so every property keeps its field default.
        /// </summary>
        public SystemStatusManager()
        {
            if (!Configuration.SystemConfig.Instance.IsUpgrading)
            {
                // Runs before StartListener, so the USB disk scan and the lock and home-screen
                // subscriptions exist before the live-data and network handlers are attached.
                InitStatusManger();
                StartListener();
            }
        }

        /// <summary>
        /// Each timer is created disarmed with infinite due time and period, then fired once
        /// immediately; its callback re-arms it with an infinite period, so a callback never
        /// overlaps itself and the next tick is counted from the end of the previous one.
        /// </summary>
        private void StartListener()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            // Field initializers run before the constructor body, so the interval fields declared
            // further down already hold their values when these timers start.
            _SystemTimeTimer = new Timer(RefreshTime, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            _SystemTimeTimer.Change(TimeSpan.Zero, System.Threading.Timeout.InfiniteTimeSpan);
            _DiagnosisAlarmTimer = new Timer(RefreshDiagnosisAlarm, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            _DiagnosisAlarmTimer.Change(TimeSpan.Zero, System.Threading.Timeout.InfiniteTimeSpan);
            _BluetoothTimer = new Timer(RefreshBluetoothData, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            _BluetoothTimer.Change(TimeSpan.Zero, System.Threading.Timeout.InfiniteTimeSpan);

            // ReceiveLiveData runs on the thread that raises this event, so every window step
            // inside it goes through the dispatcher.
            NngClient.API.ControllerAPI.LiveDataReceived += ReceiveLiveData;
            // The current Ethernet and Wi-Fi values are applied once by hand before subscribing,
            // so the status bar is correct before the first change event arrives.
            RefreshEthernetStatus(NngClient.API.CommunicationAPI.NngEthernets);
            NngClient.API.CommunicationAPI.NngEthernetsReceived += RefreshEthernetStatus;
            CommunicationAPI_WifiReceivedChanged(NngClient.API.CommunicationAPI.Wifi);
            NngClient.API.CommunicationAPI.WifiReceivedChanged += CommunicationAPI_WifiReceivedChanged;
        }

        /// <summary>
        /// Maps one live-data snapshot onto the status-bar properties and then onto the windows, in
        /// this order: external module and alarm flags, CPS icon, vacuum-pump icon, front-door
        /// windows, and last the two warning dialogs. An early return in the warning section skips
        /// whatever follows it.
        /// </summary>
        private void ReceiveLiveData(NngClient.Model.LiveData liveData)
        {
            // IsDiagnosisAlarm only records the alarm state; the blinking comes from the separate
            // IsShowDiagnosisAlarm timer.
            IsExternalModule = liveData.IsExternalModuleOnline;
            IsDiagnosisAlarm = liveData.LiveDiagnosisAlarm;
            // When the CPS output is not in vent mode, only the visibility flag drops;
            // CpsIconSource keeps its last key.
            IsShowCPS = liveData.ExtendInterfaceStatus.VentMode == IXVOTRA.Common.Enum.ExtendInterfaceOutputMode.VentMode;
            if (IsShowCPS)
            {
                // The icon key follows the live Vent output: the "Electrify" variant while it is
                // on, the plain one while it is off.
                if (liveData.ExtendInterfaceStatus.Vent)
                    CpsIconSource = "markCPS_Electrify_StaBar_DrawingImage";
                else
                    CpsIconSource = "markCPS_StaBar_DrawingImage";
            }
            // In liquid control only DRV1 counts: it shows the reciprocation-control icon when its
            // mode is LiquidReciprocationControl, and the energised variant while DRV1 is on.
            if (IXVOTRA.NngClient.API.ControllerAPI.IsLiquidControl)
            {
                if (liveData.ExtendInterfaceStatus.DRV1Mode == IXVOTRA.Common.Enum.ExtendInterfaceOutputMode.LiquidReciprocationControl)
                    IsShowVacuumPump = true;
                else IsShowVacuumPump = false;
                if (IsShowVacuumPump)
                {
                    if (!liveData.ExtendInterfaceStatus.DRV1)
                        VacuumPumpIconSource = "markReciprocationControl_StaBar_DrawingImage";
                    else
                        VacuumPumpIconSource = "markReciprocationControl_Electrify_StaBar_DrawingImage";
                }
            }
            else
            {
                // Otherwise the pump shows when either output is in vacuum-pump mode. If both are,
                // DRV1 is checked first and DRV2's state is ignored.
                if (liveData.ExtendInterfaceStatus.DRV1Mode == IXVOTRA.Common.Enum.ExtendInterfaceOutputMode.VacuumPumpMode || liveData.ExtendInterfaceStatus.DRV2Mode == IXVOTRA.Common.Enum.ExtendInterfaceOutputMode.VacuumPumpMode)
                    IsShowVacuumPump = true;
                else IsShowVacuumPump = false;
                if (IsShowVacuumPump)
                {
                    if (liveData.ExtendInterfaceStatus.DRV1Mode == IXVOTRA.Common.Enum.ExtendInterfaceOutputMode.VacuumPumpMode)
                    {
                        if (!liveData.ExtendInterfaceStatus.DRV1)
                        {
                            VacuumPumpIconSource = "markVacuumPump_StaBar_DrawingImage";
                        }
                        else
                        {
                            VacuumPumpIconSource = "markVacuumPump_Electrify_StaBar_DrawingImage";
                        }
                    }
                    else if (liveData.ExtendInterfaceStatus.DRV2Mode == IXVOTRA.Common.Enum.ExtendInterfaceOutputMode.VacuumPumpMode)
                    {
                        if (!liveData.ExtendInterfaceStatus.DRV2)
                        {
                            VacuumPumpIconSource = "markVacuumPump_StaBar_DrawingImage";
                        }
                        else
                        {
                            VacuumPumpIconSource = "markVacuumPump_Electrify_StaBar_DrawingImage";
                        }
                    }
                }
            }

            // Front-door handling runs only while the public field _IsShowFrontDoor is true;
            // clearing it freezes the front-door windows in whatever state they were in.
            if (_IsShowFrontDoor)
            {
                // Whether the door is open picks which switch runs. The stage value then picks the
                // window action, so the same stage can mean different things depending on the door
                // state.
                _IsFrontDoorOpened = liveData.FrontDoorIsOpened;
                if (_IsFrontDoorOpened)
                {
                    switch (liveData.FrontDoorExecuteStage)
                    {
                        case IXVOTRA.Common.Enum.FrontDoorExecuteStage.none:
                            break;
                        // The countdown window opens once and stays open across further
                        // due_Process pushes; the block below the switches closes it on any other
                        // stage.
                        case IXVOTRA.Common.Enum.FrontDoorExecuteStage.due_Process:
                            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                            {
                                if (ventCountdownWindow == null)
                                {
                                    ventCountdownWindow = new VentCountdownWindow();
                                    ventCountdownWindow.IsShow = true;
                                    ventCountdownWindow.Show();
                                }
                            }));

                            break;
                        // An open detection window gets a brand-new view model set to the new
                        // stage instead of a second window. A new window's own view model is cast
                        // to OpenFrontDoorDetectionViewModel before use, so the window is expected
                        // to create that type.
                        case IXVOTRA.Common.Enum.FrontDoorExecuteStage.gasDetecting:
                            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                            {
                                if (doorDetectionWindow != null)
                                {
                                    doorDetectionWindow._ViewModel = new OpenFrontDoorDetectionViewModel();
                                    (doorDetectionWindow._ViewModel as OpenFrontDoorDetectionViewModel).SetFrontDoorState(IXVOTRA.Common.Enum.FrontDoorExecuteStage.gasDetecting);
                                }
                                else
                                {
                                    // A newly created window receives its stage before Show, so it
                                    // first appears already in the gasDetecting state.
                                    doorDetectionWindow = new OpenFrontDoorDetectionWindow();
                                    (doorDetectionWindow._ViewModel as OpenFrontDoorDetectionViewModel).SetFrontDoorState(IXVOTRA.Common.Enum.FrontDoorExecuteStage.gasDetecting);
                                    doorDetectionWindow.IsShow = true;
                                    doorDetectionWindow.Show();
                                }
                            }));
                            break;
                        // Same pattern as gasDetecting, with the stage set to
                        // returningTemperature.
                        case IXVOTRA.Common.Enum.FrontDoorExecuteStage.returningTemperature:
                            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                            {
                                if (doorDetectionWindow != null)
                                {
                                    doorDetectionWindow._ViewModel = new OpenFrontDoorDetectionViewModel();
                                    (doorDetectionWindow._ViewModel as OpenFrontDoorDetectionViewModel).SetFrontDoorState(IXVOTRA.Common.Enum.FrontDoorExecuteStage.returningTemperature);
                                }
                                else
                                {
                                    doorDetectionWindow = new OpenFrontDoorDetectionWindow();
                                    (doorDetectionWindow._ViewModel as OpenFrontDoorDetectionViewModel).SetFrontDoorState(IXVOTRA.Common.Enum.FrontDoorExecuteStage.returningTemperature);
                                    doorDetectionWindow.IsShow = true;
                                    doorDetectionWindow.Show();
                                }
                            }));
                            break;
                        // Detection has ended: the detection window closes, its owner is
                        // activated, and a result window opens that matches the controller type.
                        case IXVOTRA.Common.Enum.FrontDoorExecuteStage.detectionEnded:
                            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                            {
                                if (doorDetectionWindow != null)
                                {
                                    doorDetectionWindow.Close();
                                    // The owner is read after Close so that focus can go back to
                                    // the window that owned the detection window.
                                    var parentWindow = System.Windows.Window.GetWindow(doorDetectionWindow).Owner;
                                    if (parentWindow != null)
                                    {
                                        parentWindow.Activate();
                                    }
                                    doorDetectionWindow = null;
                                }

                                // The result window is owned by whichever window is active at this
                                // moment, which may be none. The gas window falls back to
                                // MainWindow in that case; the liquid window keeps a null owner.
                                var owner = System.Windows.Application.Current.Windows.Cast<System.Windows.Window>().FirstOrDefault(w => w.IsActive);
                                // IsLiquidControl is read again here, at dispatch time, to choose
                                // between the liquid and gas result windows.
                                if (NngClient.API.ControllerAPI.IsLiquidControl)
                                {
                                    if (doorDetectionLiquidWindow == null)
                                    {
                                        doorDetectionLiquidWindow = new FrontDoorDetectionLiquidWindow();
                                        doorDetectionLiquidWindow.IsShow = true;
                                        doorDetectionLiquidWindow.Owner = owner;
                                        doorDetectionLiquidWindow.Show();
                                    }
                                }
                                else
                                {
                                    if (doorDetectionGasWindow == null)
                                    {
                                        doorDetectionGasWindow = new FrontDoorDetectionGasWindow();
                                        doorDetectionGasWindow.IsShow = true;
                                        doorDetectionGasWindow.Owner = owner ?? System.Windows.Application.Current.MainWindow;
                                        doorDetectionGasWindow.Show();
                                    }
                                }

                            }));
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // With the door closed only the off-gas stages act; every other stage falls
                    // through and relies on the clean-up blocks after the switches.
                    switch (liveData.FrontDoorExecuteStage)
                    {
                        // Reuses or creates the detection window exactly as the open-door stages
                        // do, with the stage set to offGasDetecting.
                        case IXVOTRA.Common.Enum.FrontDoorExecuteStage.offGasDetecting:
                            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                            {
                                if (doorDetectionWindow != null)
                                {
                                    doorDetectionWindow._ViewModel = new OpenFrontDoorDetectionViewModel();
                                    (doorDetectionWindow._ViewModel as OpenFrontDoorDetectionViewModel).SetFrontDoorState(IXVOTRA.Common.Enum.FrontDoorExecuteStage.offGasDetecting);
                                }
                                else
                                {
                                    doorDetectionWindow = new OpenFrontDoorDetectionWindow();
                                    (doorDetectionWindow._ViewModel as OpenFrontDoorDetectionViewModel).SetFrontDoorState(IXVOTRA.Common.Enum.FrontDoorExecuteStage.offGasDetecting);
                                    doorDetectionWindow.IsShow = true;
                                    doorDetectionWindow.Show();
                                }
                            }));
                            break;
                        // Completion closes the detection window and whichever result window
                        // matches the current controller type; a result window of the other type,
                        // if one is stored, is left alone.
                        case IXVOTRA.Common.Enum.FrontDoorExecuteStage.offGasDetectComplete:
                            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                            {

                                if (doorDetectionWindow != null)
                                {
                                    doorDetectionWindow.Close();
                                    var parentWindow = System.Windows.Window.GetWindow(doorDetectionWindow).Owner;
                                    if (parentWindow != null)
                                    {
                                        parentWindow.Activate();
                                    }
                                    doorDetectionWindow = null;
                                }
                                if (NngClient.API.ControllerAPI.IsLiquidControl)
                                {
                                    if (doorDetectionLiquidWindow != null)
                                    {
                                        doorDetectionLiquidWindow.Close();
                                        var parentWindow = System.Windows.Window.GetWindow(doorDetectionLiquidWindow).Owner;
                                        if (parentWindow != null)
                                        {
                                            parentWindow.Activate();
                                        }
                                        doorDetectionLiquidWindow = null;
                                    }
                                }
                                else
                                {
                                    if (doorDetectionGasWindow != null)
                                    {
                                        // This branch reads the owner before closing the window.
                                        var parentWindow = System.Windows.Window.GetWindow(doorDetectionGasWindow).Owner;
                                        doorDetectionGasWindow.Close();
                                        if (parentWindow != null)
                                        {
                                            parentWindow.Activate();
                                        }
                                        doorDetectionGasWindow = null;
                                    }
                                }

                            }));
                            break;
                        default:
                            break;
                    }
                }

                // Runs for both door states: any stage other than due_Process closes the vent
                // countdown window. Stage none therefore closes it too, together with the block
                // below.
                if (liveData.FrontDoorExecuteStage != IXVOTRA.Common.Enum.FrontDoorExecuteStage.due_Process)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        if (ventCountdownWindow != null)
                        {
                            ventCountdownWindow.Close();
                            var parentWindow = System.Windows.Window.GetWindow(ventCountdownWindow).Owner;
                            if (parentWindow != null)
                            {
                                parentWindow.Activate();
                            }
                            ventCountdownWindow = null;
                        }
                    }));
                }
                // Stage none resets the front-door flow: the detection window and the result
                // window for the current controller type are closed and their fields cleared.
                if (liveData.FrontDoorExecuteStage == IXVOTRA.Common.Enum.FrontDoorExecuteStage.none)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        if (doorDetectionWindow != null)
                        {
                            doorDetectionWindow.Close();
                            var parentWindow = System.Windows.Window.GetWindow(doorDetectionWindow).Owner;
                            if (parentWindow != null)
                            {
                                parentWindow.Activate();
                            }
                            doorDetectionWindow = null;
                        }
                        if (NngClient.API.ControllerAPI.IsLiquidControl)
                        {
                            if (doorDetectionLiquidWindow != null)
                            {
                                doorDetectionLiquidWindow.Close();
                                var parentWindow = System.Windows.Window.GetWindow(doorDetectionLiquidWindow).Owner;
                                if (parentWindow != null)
                                {
                                    parentWindow.Activate();
                                }
                                doorDetectionLiquidWindow = null;
                            }
                        }
                        else
                        {
                            if (doorDetectionGasWindow != null)
                            {
                                doorDetectionGasWindow.Close();
                                var parentWindow = System.Windows.Window.GetWindow(doorDetectionGasWindow).Owner;
                                if (parentWindow != null)
                                {
                                    parentWindow.Activate();
                                }
                                doorDetectionGasWindow = null;
                            }
                        }

                    }));
                }
            }

            // The important-user list takes priority. While it has entries, the common-user dialog
            // is neither created nor updated here; the only thing that can still act on it is the
            // final block, which closes it when the common list is empty.
            if (liveData.ImportanceUsersDiagnosis.DiagnosisList.Count > 0)
            {
                // This return leaves ReceiveLiveData itself, not just the lambda, so nothing after
                // it runs for this snapshot, including the final common-dialog close. An important
                // dialog that is already open stays as it is.
                if (liveData.ImportanceUsersDiagnosis.WarningWindowStrategy == IXVOTRA.Common.Enum.WarningWindowStrategy.never) return;
                // An open important dialog gets UpdateSystemWarningInfos; a new one gets
                // LoadSystemWarningInfos before Show. The true argument marks the important list
                // and is passed together with the strategy and delay seconds from the same
                // snapshot.
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    if (systemImportentWarningDialog != null)
                    {
                        (systemImportentWarningDialog._ViewModel as SystemImportentWarningDialogViewModel).UpdateSystemWarningInfos(liveData.ImportanceUsersDiagnosis.DiagnosisList, true, liveData.ImportanceUsersDiagnosis.WarningWindowStrategy, liveData.ImportanceUsersDiagnosis.DelayCloseWarningSecond);
                    }
                    else
                    {
                        systemImportentWarningDialog = new SystemImportentWarningDialog();
                        (systemImportentWarningDialog._ViewModel as SystemImportentWarningDialogViewModel).LoadSystemWarningInfos(liveData.ImportanceUsersDiagnosis.DiagnosisList, true, liveData.ImportanceUsersDiagnosis.WarningWindowStrategy, liveData.ImportanceUsersDiagnosis.DelayCloseWarningSecond);
                        systemImportentWarningDialog.IsShow = true;
                        systemImportentWarningDialog.Show();
                    }
                }));
            }
            else
            {
                // An empty important list closes the important dialog first, before the common
                // list is looked at.
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    if (systemImportentWarningDialog != null)
                    {
                        systemImportentWarningDialog.Close();
                        var parentWindow = System.Windows.Window.GetWindow(systemImportentWarningDialog).Owner;
                        if (parentWindow != null)
                        {
                            parentWindow.Activate();
                        }
                        systemImportentWarningDialog = null;
                    }
                }));
                // Example: important list empty, common list with 3 entries and a strategy other
                // than never, so the common dialog is updated or created with false as the second
                // argument.
                if (liveData.CommonUserDiagnosis.DiagnosisList.Count > 0)
                {
                    // As above, never returns out of the whole method and leaves any open common
                    // dialog untouched.
                    if (liveData.CommonUserDiagnosis.WarningWindowStrategy == IXVOTRA.Common.Enum.WarningWindowStrategy.never) return;
                    System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        if (systemWarningDialog != null)
                        {
                            (systemWarningDialog._ViewModel as SystemWarningDialogViewModel).UpdateSystemWarningInfos(liveData.CommonUserDiagnosis.DiagnosisList, false, liveData.CommonUserDiagnosis.WarningWindowStrategy, liveData.CommonUserDiagnosis.DelayCloseWarningSecond);
                        }
                        else
                        {
                            systemWarningDialog = new SystemWarningDialog();
                            (systemWarningDialog._ViewModel as SystemWarningDialogViewModel).LoadSystemWarningInfos(liveData.CommonUserDiagnosis.DiagnosisList, false, liveData.CommonUserDiagnosis.WarningWindowStrategy, liveData.CommonUserDiagnosis.DelayCloseWarningSecond);
                            systemWarningDialog.IsShow = true;
                            systemWarningDialog.Show();
                        }
                    }));
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        if (systemWarningDialog != null)
                        {
                            systemWarningDialog.Close();
                            var parentWindow = System.Windows.Window.GetWindow(systemWarningDialog).Owner;
                            if (parentWindow != null)
                            {
                                parentWindow.Activate();
                            }
                            systemWarningDialog = null;
                        }
                    }));
                }
            }
            // Covers the case where the important list had entries, since that branch never
            // touches the common dialog. Example: important 2 entries, common 0 shows the
            // important dialog and closes the common one. When both lists are empty, the else
            // branch has already cleared the field, so this does nothing.
            if (liveData.CommonUserDiagnosis.DiagnosisList.Count == 0)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    if (systemWarningDialog != null)
                    {
                        systemWarningDialog.Close();
                        var parentWindow = System.Windows.Window.GetWindow(systemWarningDialog).Owner;
                        if (parentWindow != null)
                        {
                            parentWindow.Activate();
                        }
                        systemWarningDialog = null;
                    }
                }));
            }
        }
        /// <summary>
        /// Called only from the constructor.
        /// </summary>
        private void InitStatusManger()
        {
            // UDiskInit is async void, so this call returns at its first await, which happens only
            // when disks are already present. The lock and home-screen handlers can therefore be
            // attached before the USB insert and remove handlers are.
            UDiskInit();
            NngClient.API.SystemAPI.LockScreenChangedHandle += SystemAPI_LockScreenChangedHandle;
            NngClient.API.SystemAPI.HomeScreenChangedHandle += SystemAPI_HomeScreenChangedHandle;
        }

        /// <summary>
        /// True opens a lock window unless one is already open, and false closes the one stored.
        /// </summary>
        private void SystemAPI_LockScreenChangedHandle(bool state)
        {
            if (state)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    if (lockScreenWindow == null)
                    {
                        lockScreenWindow = new LockScreenWindow();
                        lockScreenWindow.IsShow = true;
                        lockScreenWindow.Show();
                    }
                }));
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    if (lockScreenWindow != null)
                    {
                        lockScreenWindow.Close();
                        lockScreenWindow = null;
                    }
                }));
            }
        }
        /// <summary>
        /// The bool argument is ignored: every home-screen event stops a running auto step and
        /// returns the UI to the home window.
        /// </summary>
        private void SystemAPI_HomeScreenChangedHandle(bool state)
        {
            // A null snapshot or a missing AutoStepInfo skips the stop. Only states other than
            // stop and none call AutoStepStop.
            var live = NngClient.API.ControllerAPI.GetLiveData();
            if (live?.AutoStepInfo != null)
            {
                if (live.AutoStepInfo.RunningState != NngClient.Model.RunningState.stop && live.AutoStepInfo.RunningState != NngClient.Model.RunningState.none)
                {
                    NngClient.API.APPAPI.AutoStepStop();
                }
            }
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                {
                    // The window list is copied with ToList first, because closing a window
                    // removes it from Application.Windows while the loop is still walking it.
                    var windowsToClose = System.Windows.Application.Current.Windows.Cast<System.Windows.Window>().ToList();
                    foreach (var window in windowsToClose)
                    {
                        // Windows are matched by their Name property; any window without the exact
                        // name HomeWindow is closed, the lock screen included.
                        if (window.Name != "HomeWindow")
                        {
                            window.Close();
                        }
                    }
                    // Every stored window field is cleared, so later live-data, lock or warning
                    // pushes build new windows instead of touching closed ones.
                    doorDetectionWindow = null;
                    ventCountdownWindow = null;
                    doorDetectionLiquidWindow = null;
                    doorDetectionGasWindow = null;
                    systemWarningDialog = null;
                    systemImportentWarningDialog = null;
                    lockScreenWindow = null;
                }
            }));
        }

        /// <summary>
        /// Writes the controller's date and time formats into UserConfig and saves them. Not called
        /// elsewhere in this class.
        /// </summary>
        private void InitDateTime()
        {
            string defDateFormat = "yyyy/MM/dd";
            string defTimeFormat = "HH:mm:ss";
            string defSeparator = "/";
            var dataTime = NngClient.API.PersonalizationAPI.GetDateTimeFormat();
            // A non-null result replaces all three defaults at once, so any null field in it is
            // written as null, not as the default.
            if (dataTime != null)
            {
                defDateFormat = dataTime.DateFormat;
                defTimeFormat = dataTime.TimeFormat;
                defSeparator = dataTime.DateSeparator;
            }
            Configuration.UserConfig.Instance.DateFormat = defDateFormat;
            Configuration.UserConfig.Instance.TimeFormat = defTimeFormat;
            Configuration.UserConfig.Instance.DateSeparator = defSeparator;
            Configuration.UserConfig.Instance.Save();
        }

        #endregion

        #region 系统显示

        /// <summary>
        /// A public field, not a property, so changing it raises no notification; it only gates the
        /// front-door handling in ReceiveLiveData.
        /// </summary>
        public bool _IsShowFrontDoor = true;
        public string CurrentTime
        {
            get => _CurrentTime; set => SetProperty(ref _CurrentTime, value);
        }

        /// <summary>
        /// The setter is private and this class never assigns it, so it keeps its initial null
        /// unless set some other way.
        /// </summary>
        public string CurrentDate
        {
            get => _CurrentDate; private set => SetProperty(ref _CurrentDate, value);
        }

        /// <summary>
        /// Interval in milliseconds for the clock timer; the two- and three-second values are not
        /// used by this class.
        /// </summary>
        int _OneSecondInterval = 1000;
        int _TwoSecondInterval = 2000;
        int _ThreeSecondInterval = 3000;

        /// <summary>
        /// Copied from each live-data push while front-door handling is on, and read only to pick
        /// the open-door or closed-door switch.
        /// </summary>
        private bool _IsFrontDoorOpened = false;
        private bool _IsFrontDoorFirstOpened = true;

        private string _CurrentTime;
        private string _CurrentDate;
        private bool _UDiskIsOnline;
        private bool _UDiskIsNeedRepair;
        private string _UDiskDrive;
        /// <summary>
        /// Initial icon keys shown before the first reading; each handler overwrites its key when
        /// data arrives.
        /// </summary>
        private string _UDiskConnection = "usb_Open_DrawingImage";
        /// <summary>
        /// Tracks the drives this class knows about. Drives found at start-up carry only Drive,
        /// while inserted drives also carry Guid from PNPDeviceID, which decides how the removal
        /// handler matches them.
        /// </summary>
        private List<UDiskInfo> _uDiskInfos = new List<UDiskInfo>();
        private bool _IsShowEthernet = true;
        private bool _IsShowEthernet2 = true;
        private bool _EthernetIsOnline;
        private bool _Ethernet2IsOnline;
        private string _EthernetConnection = "internet1Disconnected_CC_DrawingImage";
        private string _Ethernet2Connection = "internet2Disconnected_CC_DrawingImage";
        private bool _WiFiIsShow;
        private bool _WiFiIsConnected;
        private string _WifiName;
        private string _WiFiSignalStrength = "wifi_Open_Strength4_DrawingImage";
        private bool _BatteryIsOnline;
        private bool _BatteryIsDefault;
        private bool _BatteryIsCharging;
        private bool _BatteryIsLowAllowance;
        private string _BatteryAllowance;
        private double _BatteryAllowanceLength;
        private bool _BluetoothIsOnline;
        private bool _BluetoothIsOpen;
        private bool _BluetoothIsConnected;
        private string _BluetoothConnection = "bluetooth_Close_DrawingImage";
        private bool _IsExternalModule;
        private bool _IsDiagnosisAlarm;
        private bool _IsShowDiagnosisAlarm;
        private bool _IsShowCPS;
        private string _CpsIconSource = "markCPS_StaBar_DrawingImage";
        private bool _IsShowVacuumPump;
        private string _VacuumPumpIconSource = "markVacuumPump_StaBar_DrawingImage";

        /// <summary>
        /// Clock tick: formats the controller's time without seconds and re-arms the timer one
        /// second after finishing.
        /// </summary>
        private void RefreshTime(object state)
        {
            try
            {
                // GetDateTime is called twice, once for the time and once for the format, so each
                // tick makes two API calls.
                var now = NngClient.API.SystemAPI.GetDateTime().DateTimeNow;
                // Removing ":ss" drops the seconds, and en-US culture keeps AM/PM designators in
                // English. Example: format "HH:mm:ss" at 14:05:33 becomes "HH:mm" and gives
                // "14:05"; "hh:mm:ss tt" becomes "hh:mm tt" and gives "02:05 PM".
                CurrentTime = now.ToString($"{NngClient.API.SystemAPI.GetDateTime().TimeFormat.Replace(":ss", "")}", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            }
            catch (System.Exception ex)
            {
                Obdalio.Log.LogHelper.Error(ex);
            }
            finally
            {
                // The finally block re-arms the timer even after an exception, so the clock keeps
                // ticking after a failed read. It stops only once the cancellation source is
                // cancelled.
                if (_cancellationTokenSource != null && !_cancellationTokenSource.Token.IsCancellationRequested)
                {
                    _SystemTimeTimer.Change(_OneSecondInterval, System.Threading.Timeout.Infinite);
                }
            }
        }

        public bool UDiskIsOnline
        {
            get => _UDiskIsOnline; set => SetProperty(ref _UDiskIsOnline, value);
        }

        public bool UDiskIsNeedRepair
        {
            get => _UDiskIsNeedRepair; set => SetProperty(ref _UDiskIsNeedRepair, value);
        }

        public string UDiskDrive
        {
            get => _UDiskDrive; set => SetProperty(ref _UDiskDrive, value);
        }

        public string UDiskConnection
        {
            get => _UDiskConnection; set => SetProperty(ref _UDiskConnection, value);
        }

        /// <summary>
        /// Both events pass the drive string. UDiskInsterted is also raised by the removal handler
        /// when another known drive becomes the displayed one.
        /// </summary>
        public event EventHandler<UDiskInstertedEventArgs> UDiskInsterted;
        public event EventHandler<UDiskRemovedEventArgs> UDiskRemoved;

        /// <summary>
        /// Start-up scan: records every drive the API reports, shows the first one and checks
        /// whether it is writable, and only then subscribes to insert and remove events.
        /// </summary>
        private async void UDiskInit()
        {
            List<string> uDisks = NngClient.API.SystemAPI.GetUDisks();

            for (int i = 0; i < uDisks.Count; i++)
            {
                _uDiskInfos.Add(new UDiskInfo() { Drive = uDisks[i] });
            }
            if (_uDiskInfos != null && _uDiskInfos.Count > 0)
            {
                UDiskIsOnline = true;
                UDiskConnection = "usb_Open_DrawingImage";
                // The displayed drive is the alphabetically first one. Example: drives "F:\" and
                // "E:\" give "E:\".
                UDiskDrive = _uDiskInfos.OrderBy(p => p.Drive).FirstOrDefault().Drive;
                // The writability probe is awaited here, so the insert and remove subscriptions
                // below happen only after it completes. With no disks there is no await and they
                // are attached at once.
                UDiskIsNeedRepair = await CheckUDiskIsNeedRepair(UDiskDrive);
                UDiskInsterted?.Invoke(this, new UDiskInstertedEventArgs(UDiskDrive));
            }
            else
            {
                UDiskIsOnline = false;
                UDiskConnection = "usb_Close_DrawingImage";
            }
            NngClient.API.SystemAPI.UDiskInserted += UsbStorageInsertedHandler;
            NngClient.API.SystemAPI.UDiskDeleted += UsbStorageRemovedHandler;
        }

        /// <summary>
        /// Handles a USB insert. The displayed drive changes only when no disk is online; otherwise
        /// the new drive is just added to the list, and it can become the displayed one later
        /// through the removal handler.
        /// </summary>
        private async void UsbStorageInsertedHandler(IXVOTRA.NngComm.BusinessModel.SysData.NngUDisksInserted e)
        {
            try
            {
                if (!UDiskIsOnline)
                {
                    // The async lambda is run as an Action, so Invoke returns once the lambda
                    // reaches its first await. The repair check and the event it raises then
                    // finish later on the UI thread.
                    System.Windows.Application.Current?.Dispatcher.Invoke(new System.Action(async () =>
                    {
                        UDiskIsOnline = true;
                        UDiskConnection = "usb_Open_DrawingImage";

                        // An insert that reports no root is shown as online but needing repair,
                        // with an empty drive and the repair icon, and no probe is run.
                        if (e.DiskRoot.Count == 0)
                        {
                            UDiskDrive = string.Empty;
                            UDiskIsNeedRepair = true;
                            UDiskConnection = "usb_Repair_DrawingImage";
                        }
                        else
                        {
                            // Only the first reported root is used for display and for the
                            // writability probe.
                            UDiskDrive = e.DiskRoot[0].ToString();
                            UDiskIsNeedRepair = await CheckUDiskIsNeedRepair(UDiskDrive);
                        }
                        UDiskInsterted?.Invoke(this, new UDiskInstertedEventArgs(UDiskDrive));
                        IXVOTRA.Platform.SoundManager.PlayDeviceOnline();
                    }));
                }
                // The list keeps one entry per drive string, so a repeated insert for a drive it
                // already knows adds nothing.
                if (e != null && e.DiskRoot != null && e.DiskRoot.Count > 0 && !_uDiskInfos.Any(p => p.Drive == e.DiskRoot[0].ToString()))
                {
                    _uDiskInfos.Add(new UDiskInfo()
                    {
                        Guid = e.PNPDeviceID,
                        Drive = e.DiskRoot[0].ToString()
                    });
                }
            }
            catch (Exception ex)
            {
                UDiskDrive = string.Empty;
                UDiskIsNeedRepair = false;
                UDiskConnection = "usb_Close_DrawingImage";
                Obdalio.Log.LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Removes the departed drive or drives from the list, then either promotes the
        /// alphabetically first remaining drive or marks the USB state offline.
        /// </summary>
        private void UsbStorageRemovedHandler(IXVOTRA.NngComm.BusinessModel.SysData.NngUDisksDelete e)
        {
            try
            {
                // Inserted drives are matched by PNP device id. Drives recorded at start-up have
                // no Guid, so they fall through to the re-query branch below.
                if (_uDiskInfos.Any(p => p.Guid == e.PNPDeviceID))
                {
                    var rmItem = _uDiskInfos.Where(p => p.Guid == e.PNPDeviceID).FirstOrDefault();
                    UDiskRemoved?.Invoke(this, new UDiskRemovedEventArgs(rmItem.Drive));
                    _uDiskInfos.Remove(rmItem);
                }
                else
                {
                    // Re-queries the drives still present and removes every known entry missing
                    // from that list, raising UDiskRemoved for each one.
                    List<string> uDisks = NngClient.API.SystemAPI.GetUDisks();
                    var checkList = _uDiskInfos.Where(p => !uDisks.ToList().Any(u => u == p.Drive)).ToList();
                    foreach (var item in checkList)
                    {
                        UDiskRemoved?.Invoke(this, new UDiskRemovedEventArgs(item.Drive));
                        _uDiskInfos.Remove(item);
                    }
                }
                // If any drive is left, the first by name is shown and announced as inserted, and
                // the device sound plays, even when the removed drive was not the displayed one.
                // UDiskIsNeedRepair is not rechecked for it.
                if (_uDiskInfos != null && _uDiskInfos.Count > 0)
                {
                    UDiskDrive = _uDiskInfos.OrderBy(p => p.Drive).FirstOrDefault().Drive;
                    UDiskInsterted?.Invoke(this, new UDiskInstertedEventArgs(UDiskDrive));
                    IXVOTRA.Platform.SoundManager.PlayDeviceOnline();
                }
                else
                {
                    // With no drives left the status goes offline, the icon closes and the drive
                    // is cleared.
                    UDiskIsOnline = false;
                    UDiskConnection = "usb_Close_DrawingImage";
                    UDiskDrive = string.Empty;
                }
            }
            catch (Exception ex)
            {
                UDiskDrive = string.Empty;
                UDiskIsNeedRepair = false;
                UDiskConnection = "usb_Close_DrawingImage";
                Obdalio.Log.LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Probes writability by creating and deleting an empty file at the drive root. It returns
        /// false when that works and true otherwise, and sets the repair icon on every true path
        /// before returning.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> CheckUDiskIsNeedRepair(string drive)
        {
            try
            {
                // Task.Run hands the probe to a pool thread, but that thread only waits on
                // Dispatcher.Invoke, so the file operations themselves run on the UI thread while
                // the caller awaits.
                bool needRepair = await System.Threading.Tasks.Task.Run(() =>
                {
                    return System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The name is a timestamp to the millisecond with a 12-hour hour field, so
                        // two probes within the same millisecond would use the same name.
                        string fileName = DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss-fff") + ".txt";
                        string path = System.IO.Path.Combine(drive, fileName);
                        try
                        {
                            // The empty using block creates the file and closes it at once, so the
                            // Delete below is not blocked by an open handle.
                            using (System.IO.FileStream fs = System.IO.File.Create(path))
                            {
                            }
                            // Creation alone does not settle the result: the file must exist
                            // afterwards for the drive to count as writable.
                            if (System.IO.File.Exists(path))
                            {
                                System.IO.File.Delete(path);
                                return false;
                            }
                            else
                            {
                                UDiskConnection = "usb_Repair_DrawingImage";
                                return true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Obdalio.Log.LogHelper.Error(ex);
                            UDiskConnection = "usb_Repair_DrawingImage";
                            return true;
                        }
                    });
                });
                // The outer method returns the inner lambda's result, and true when the Task.Run
                // call itself throws.
                return needRepair;
            }
            catch (Exception ex)
            {
                UDiskConnection = "usb_Repair_DrawingImage";
                Obdalio.Log.LogHelper.Error(ex);
                return true;
            }
        }

        /// <summary>
        /// Visibility flags for the two Ethernet icons; both start true, and RefreshEthernetStatus
        /// does not change them.
        /// </summary>
        public bool IsShowEthernet
        {
            get => _IsShowEthernet; set => SetProperty(ref _IsShowEthernet, value);
        }
        public bool IsShowEthernet2
        {
            get => _IsShowEthernet2; set => SetProperty(ref _IsShowEthernet2, value);
        }

        public bool EthernetIsOnline
        {
            get => _EthernetIsOnline; set => SetProperty(ref _EthernetIsOnline, value);
        }
        public bool Ethernet2IsOnline
        {
            get => _Ethernet2IsOnline; set => SetProperty(ref _Ethernet2IsOnline, value);
        }

        public string EthernetConnection
        {
            get => _EthernetConnection; set => SetProperty(ref _EthernetConnection, value);
        }
        public string Ethernet2Connection
        {
            get => _Ethernet2Connection; set => SetProperty(ref _Ethernet2Connection, value);
        }

        /// <summary>
        /// Only the first adapter in the list is read, and it sets the first Ethernet status alone.
        /// A null or empty list leaves the previous values, including the initial disconnected key.
        /// </summary>
        private void RefreshEthernetStatus(IXVOTRA.NngComm.BusinessModel.SysData.NngEthernets nngEthernets)
        {
            if (nngEthernets != null && nngEthernets.Enthernets.Count > 0)
            {
                EthernetIsOnline = nngEthernets.Enthernets[0].IPEnabled;
                // IPEnabled alone picks the online flag and the icon key; the second adapter
                // properties are not touched here.
                EthernetConnection = EthernetIsOnline == true ? "internet_CC_DrawingImage" : "internetDisconnected_CC_DrawingImage";
            }
        }

        public bool WiFiIsShow
        {
            get => _WiFiIsShow; set => SetProperty(ref _WiFiIsShow, value);
        }

        public bool WiFiIsConnected
        {
            get => _WiFiIsConnected; set => SetProperty(ref _WiFiIsConnected, value);
        }

        public string WifiName
        {
            get => _WifiName; set => SetProperty(ref _WifiName, value);
        }

        public string WiFiSignalStrength
        {
            get => _WiFiSignalStrength; set => SetProperty(ref _WiFiSignalStrength, value);
        }

        /// <summary>
        /// Called once at start-up with the current value and then on each Wi-Fi change. An empty
        /// WlanInterfaceGuid means no adapter is reported, so the icon is hidden.
        /// </summary>
        private void CommunicationAPI_WifiReceivedChanged(IXVOTRA.NngComm.BusinessModel.SysData.NngWifi wifi)
        {
            if (!string.IsNullOrEmpty(wifi.WlanInterfaceGuid))
            {
                WiFiIsShow = true;
                // Connected requires the radio to be on and a link to exist. Radio on without a
                // link shows the strength-0 icon, and radio off shows the closed icon; both reset
                // the name to "WLAN".
                if (wifi.WlanIsTurnOn && wifi.IsConnected)
                {
                    WiFiIsConnected = true;
                    WifiName = wifi.ConnectedSsid;
                    // Values 0 to 3 map to their own icon keys, and anything larger uses the
                    // strength-4 key. Example: 7 shows Strength4.
                    uint signalStrength = wifi.SignalStrength;
                    if (signalStrength == 0)
                        WiFiSignalStrength = "wifi_Open_Strength0_DrawingImage";
                    else if (signalStrength == 1)
                        WiFiSignalStrength = "wifi_Open_Strength1_DrawingImage";
                    else if (signalStrength == 2)
                        WiFiSignalStrength = "wifi_Open_Strength2_DrawingImage";
                    else if (signalStrength == 3)
                        WiFiSignalStrength = "wifi_Open_Strength3_DrawingImage";
                    else
                        WiFiSignalStrength = "wifi_Open_Strength4_DrawingImage";
                }
                else if (wifi.WlanIsTurnOn && !wifi.IsConnected)
                {
                    WiFiIsConnected = false;
                    WifiName = "WLAN";
                    WiFiSignalStrength = "wifi_Open_Strength0_DrawingImage";
                }
                else
                {
                    WiFiIsConnected = false;
                    WifiName = "WLAN";
                    WiFiSignalStrength = "wifi_Close_DrawingImage";
                }
            }
            else
            {
                WiFiIsShow = false;
                WiFiIsConnected = false;
                WifiName = "WLAN";
                WiFiSignalStrength = "wifi_Close_DrawingImage";
            }
        }

        /// <summary>
        /// Battery state for the status bar; this class declares it but does not assign it.
        /// </summary>
        public bool BatteryIsOnline
        {
            get => _BatteryIsOnline; set => SetProperty(ref _BatteryIsOnline, value);
        }

        public bool BatteryIsDefault
        {
            get => _BatteryIsDefault; set => SetProperty(ref _BatteryIsDefault, value);
        }
        public bool BatteryIsCharging
        {
            get => _BatteryIsCharging; set => SetProperty(ref _BatteryIsCharging, value);
        }
        public bool BatteryIsLowAllowance
        {
            get => _BatteryIsLowAllowance; set => SetProperty(ref _BatteryIsLowAllowance, value);
        }

        public string BatteryAllowance
        {
            get => _BatteryAllowance; set => SetProperty(ref _BatteryAllowance, value);
        }
        public double BatteryAllowanceLength
        {
            get => _BatteryAllowanceLength; set => SetProperty(ref _BatteryAllowanceLength, value);
        }

        public bool BluetoothIsOnline
        {
            get => _BluetoothIsOnline; set => SetProperty(ref _BluetoothIsOnline, value);
        }
        public bool BluetoothIsOpen
        {
            get => _BluetoothIsOpen; set => SetProperty(ref _BluetoothIsOpen, value);
        }
        public bool BluetoothIsConnected
        {
            get => _BluetoothIsConnected; set => SetProperty(ref _BluetoothIsConnected, value);
        }
        public string BluetoothConnection
        {
            get => _BluetoothConnection; set => SetProperty(ref _BluetoothConnection, value);
        }
        /// <summary>
        /// Bluetooth tick: copies the current API snapshot and picks an icon, then re-arms the
        /// timer 500 ms later on every run.
        /// </summary>
        private void RefreshBluetoothData(object state)
        {
            var bluetooth = NngClient.API.CommunicationAPI.NngBluetooth;
            BluetoothIsOnline = bluetooth.IsOnline;
            BluetoothIsOpen = bluetooth.IsTurnON;
            BluetoothIsConnected = bluetooth.IsConnected;
            // While the adapter is offline the icon key is not changed and keeps its last value.
            // Online, connected wins over open: connected and on gives the connected key, not the
            // open one.
            if(BluetoothIsOnline)
            {
                if (BluetoothIsConnected)
                {
                    BluetoothConnection = "bluetooth_Connected_DrawingImage";
                }
                else
                {
                    if (BluetoothIsOpen)
                    {
                        BluetoothConnection = "bluetooth_Open_DrawingImage";
                    }
                    else
                    {
                        BluetoothConnection = "bluetooth_Close_DrawingImage";
                    }
                }
            }
            // This re-arm does not consult the cancellation source.
            _BluetoothTimer.Change(_BluetoothInterval, System.Threading.Timeout.Infinite);
        }

        public bool IsExternalModule
        {
            get => _IsExternalModule; set => SetProperty(ref _IsExternalModule, value);
        }


        public bool IsDiagnosisAlarm
        {
            get => _IsDiagnosisAlarm; set => SetProperty(ref _IsDiagnosisAlarm, value);
        }
        public bool IsShowDiagnosisAlarm
        {
            get => _IsShowDiagnosisAlarm; set => SetProperty(ref _IsShowDiagnosisAlarm, value);
        }

        public bool IsShowCPS
        {
            get => _IsShowCPS; set => SetProperty(ref _IsShowCPS, value);
        }
        public string CpsIconSource
        {
            get => _CpsIconSource; set => SetProperty(ref _CpsIconSource, value);
        }
        public bool IsShowVacuumPump
        {
            get => _IsShowVacuumPump; set => SetProperty(ref _IsShowVacuumPump, value);
        }
        public string VacuumPumpIconSource
        {
            get => _VacuumPumpIconSource; set => SetProperty(ref _VacuumPumpIconSource, value);
        }

        /// <summary>
        /// Blink tick: flips IsShowDiagnosisAlarm every 500 ms whatever the alarm state, giving a
        /// full on-off cycle of one second.
        /// </summary>
        private void RefreshDiagnosisAlarm(object state)
        {
            IsShowDiagnosisAlarm = !IsShowDiagnosisAlarm;
            // Re-arms only while the cancellation source exists and is not cancelled, the same
            // condition the clock uses.
            if (_cancellationTokenSource != null && !_cancellationTokenSource.Token.IsCancellationRequested)
            {
                _DiagnosisAlarmTimer.Change(_DiagnosisAlarmInterval, System.Threading.Timeout.Infinite);
            }
        }

        /// <summary>
        /// Both timers use 500 ms. These initializers have already run when the constructor starts
        /// the timers, even though they are declared last.
        /// </summary>
        int _DiagnosisAlarmInterval = 500;
        int _BluetoothInterval = 500;
        #endregion
    }
}
