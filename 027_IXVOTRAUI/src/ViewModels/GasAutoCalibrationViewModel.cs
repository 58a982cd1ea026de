/*
 * Drives a screen that runs the automatic self-calibration (auto-tune) for one calibration role
 * and reports its result. The constructor loads the last calibration date, pump and board details
 * and the range tips. It then enters self-calibration on the controller and subscribes
 * ReceiveLiveData to the live-data event. Start begins a run and arms the one-shot isFirstFinish
 * flag. Each live-data frame is copied into bound objects and checked for completion, which stops
 * the run, refreshes the date and shows a result dialog. Leaving through GoBack or GoHomepage
 * exits self-calibration and unsubscribes, after asking to stop if a run is active.
 */
using IXVOTRA.Common.Enum;
using Configuration;
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Framework;

namespace IXVOTRA.UI.ViewModels
{
    public class GasAutoCalibrationViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// The role is passed to every ServiceAPI auto-tune call, so the date shown and the run
        /// started both belong to it. Subscribing comes last, after EntrySelfCalibration, so no
        /// frame is handled before the fields are filled.
        /// </summary>
        public GasAutoCalibrationViewModel(NngCalibrationRole role)
        {
            StartCommand = new RelayCommand(Start);
            StopCommand = new RelayCommand(Stop);
            RestoreFactoryCommand = new RelayCommand(RestoreFatory);

            _Role = role;
            IsUserRole = (role == NngCalibrationRole.User);

            var res = LanguageHelper.LanguageResource;
            DateTipText = CombineMultiLanguage(new List<string> { res["LAN_LastSelfCalibrationDate"], res["LAN_Colon"] });
            // A null time means no calibration is recorded for this role, and the placeholder is
            // shown instead; the same check is repeated wherever the date is re-read.
            var time = ServiceAPI.GetAutoTuningTime(_Role);
            if (time == null)
                DateText = "----/--/--";
            else
                DateText = time.Value.ToString("yyyy/MM/dd");

            var liveData = ControllerAPI.GetLiveData();
            IsPumpAssemblySupport = liveData.IsPumpAssemblySupport;
            ControlBoardCategory = liveData.ControlBoardCategory;

            // A null or empty range hides the air-supply tip. The vacuum tip below has no such
            // check and is always formatted.
            string tip = ServiceAPI.GetAutoTuneSupplyRange();
            if (!string.IsNullOrEmpty(tip))
            {
                AirSupplyTipText = string.Format(res["LAN_AutoCalibrationAirSupplyTip"], tip);
                IsShowAirSupplyTip = true;
            }
            else
            {
                IsShowAirSupplyTip = false;
            }
            string vacuum = ServiceAPI.GetAutoTuneVaccumRange();
            VacuumTipText = string.Format(res["LAN_AutoCalibrationVacuumTip"], vacuum);


            ControllerAPI.EntrySelfCalibration();
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }
        /// <summary>
        /// Copies each frame into the bound LiveData instance field by field rather than replacing
        /// it, then decides whether a run has ended. A completion frame opens the result dialog,
        /// while an opened front door during a run stops it silently. Gas circuit readings are
        /// forwarded on every frame, whatever the run state.
        /// </summary>
        private void ReceiveLiveData(LiveData liveData)
        {
            LiveData.ValueText = liveData.ValueText;
            LiveData.UnitID = liveData.UnitID;
            LiveData.UnitText = liveData.UnitText;
            LiveData.ControlStatus = liveData.ControlStatus;
            LiveData.ControlExecutinngProgress = liveData.ControlExecutinngProgress;

            // Completion is a frame in Exhaust_Gas status with progress of at least 100, accepted
            // once per run. For example, progress 100 is a success, while 120 reports error code
            // 120 followed by the LAN_AutoTuneError120 text.
            if (isFirstFinish && LiveData.ControlStatus == ControllerRunningStatus.Exhaust_Gas
                && LiveData.ControlExecutinngProgress >= 100)
            {
                // Dispatcher.Invoke runs this work on the UI thread and blocks the calling thread
                // until it finishes, including the modal dialog.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var res = LanguageHelper.LanguageResource;
                    var title = res["LAN_ValvesSelfCalibration"];
                    string content = string.Empty;
                    bool issuccess = true;
                    if (LiveData.ControlExecutinngProgress == 100)
                    {
                        content = res["LAN_SelfCalibrationEnd"];
                        issuccess = true;
                        // Only a success stamps the current time, so the date re-read below
                        // changes only on success.
                        ServiceAPI.SetAutoTuningTime(_Role, DateTime.Now);
                    }
                    else if (LiveData.ControlExecutinngProgress > 100)
                    {
                        content = $"{res["LAN_ErrorCode"]} {LiveData.ControlExecutinngProgress} {GetAutoTuneErrorText(LiveData.ControlExecutinngProgress)}";
                        // Valve flags come from the incoming frame, not the copied LiveData, and
                        // each adds its own line.
                        if (liveData.V6Error)
                        {
                            content += $"\r\n{string.Format(res["LAN_ValveFailureTip"], "V6")}";
                        }
                        if (liveData.V2Error)
                        {
                            content += $"\r\n{string.Format(res["LAN_ValveFailureTip"], "V2")}";
                        }
                        issuccess = false;
                    }
                    StopCalibration();

                    var time = ServiceAPI.GetAutoTuningTime(_Role);
                    if (time == null)
                        DateText = "----/--/--";
                    else
                        DateText = time.Value.ToString("yyyy/MM/dd");

                    var win = new Framework.InformationDialog(title, content, issuccess);
                    // Cleared before ShowDialog so that a frame handled while the modal dialog is
                    // open cannot pass the gate and open a second dialog.
                    isFirstFinish = false;
                    win.ShowDialog();
                });
            }
            else if (IsInProgress && isFirstFinish && liveData.FrontDoorIsOpened)
            {
                // Reached only during an active run: it stops the auto-tune and disarms the gate
                // without showing any dialog.
                StopCalibration();
                isFirstFinish = false;
            }
            if (liveData.GasControlInfo != null)
            {
                ReceiveGasCircuitInfo(liveData.GasControlInfo);
            }
        }
        /// <summary>
        /// Called only when a frame carries GasControlInfo, so otherwise the last readings stay on
        /// screen.
        /// </summary>
        private void ReceiveGasCircuitInfo(GasControlInfo info)
        {
            GasCircuitInfo.S1Text = info.S1Text;
            GasCircuitInfo.S2Text = info.S2Text;
            GasCircuitInfo.VInText = info.VInText;
            GasCircuitInfo.VOutText = info.VOutText;
        }
        /// <summary>
        /// Turns a progress value above 100 into translated error text. Codes 110, 111, 120, 131,
        /// 132 and 133 have their own keys; any other code, such as 150, gets the generic
        /// self-calibration error text.
        /// </summary>
        private string GetAutoTuneErrorText(int errorCode)
        {
            string result = string.Empty;
            var res = LanguageHelper.LanguageResource;
            switch (errorCode)
            {
                case 110:
                    result = res["LAN_AutoTuneError110"];
                    break;
                case 111:
                    result = res["LAN_AutoTuneError111"];
                    break;
                case 120:
                    result = res["LAN_AutoTuneError120"];
                    break;
                case 131:
                    result = res["LAN_AutoTuneError131"];
                    break;
                case 132:
                    result = res["LAN_AutoTuneError132"];
                    break;
                case 133:
                    result = res["LAN_AutoTuneError133"];
                    break;
                default:
                    result = res["LAN_SelfCalibrationError"];
                    break;
            }
            return result;
        }

        public ICommand StartCommand { get; private set; }
        /// <summary>
        /// Without pump assembly support, the user must first confirm a warning, and declining
        /// changes nothing. Both branches set IsInProgress and isFirstFinish before StartAutoTune
        /// so that the first completion frame is caught.
        /// </summary>
        private void Start()
        {
            var res = LanguageHelper.LanguageResource;
            if (!IsPumpAssemblySupport)
            {

                var title = res["LAN_ValvesSelfCalibration"];
                var win = new WarningInfoDialog(title, res["LAN_SelfCalibrationStartTip_Gas"], true);
                if (win.ShowDialog() == true)
                {
                    IsInProgress = true;
                    isFirstFinish = true;
                    ServiceAPI.StartAutoTune(_Role);
                }
            }
            else
            {
                IsInProgress = true;
                isFirstFinish = true;
                ServiceAPI.StartAutoTune(_Role);
            }
        }

        public ICommand StopCommand { get; private set; }
        private void Stop()
        {
            StopCalibration();
        }
        /// <summary>
        /// Shared by the Stop command and the completion, door-open and navigation paths. The date
        /// is stamped only when isSetDate is true, which none of those calls pass.
        /// </summary>
        private void StopCalibration(bool isSetDate = false)
        {
            IsInProgress = false;
            ServiceAPI.StopAutoTune(_Role);
            if (isSetDate) ServiceAPI.SetAutoTuningTime(_Role, DateTime.Now);
            ControllerAPI.SetMeasure(false, true);
        }

        /// <summary>
        /// During a run the user is asked whether to stop, and No keeps both the screen and the
        /// run. Otherwise, or after Yes, the controller leaves self-calibration and the handler is
        /// detached before navigating, so frames stop reaching this view model.
        /// </summary>
        public override void GoBack()
        {
            if (IsInProgress)
            {
                var res = LanguageHelper.LanguageResource;
                var win = new Framework.QuestionDialog(res["LAN_Tip"], res["LAN_StopOrNot"], res["LAN_Yes"], res["LAN_No"]);
                if (win.ShowDialog() == true)
                {
                    StopCalibration();
                    ControllerAPI.ExitSelfCalibration();
                    ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                    base.GoBack();
                }
            }
            else
            {
                ControllerAPI.ExitSelfCalibration();
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                base.GoBack();
            }
        }

        /// <summary>
        /// Uses the same confirm, stop, exit and unsubscribe sequence as GoBack.
        /// </summary>
        public override void GoHomepage()
        {
            if (IsInProgress)
            {
                var res = LanguageHelper.LanguageResource;
                var win = new Framework.QuestionDialog(res["LAN_Tip"], res["LAN_StopOrNot"], res["LAN_Yes"], res["LAN_No"]);
                if (win.ShowDialog() == true)
                {
                    StopCalibration();
                    ControllerAPI.ExitSelfCalibration();
                    ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                    base.GoHomepage();
                }
            }
            else
            {
                ControllerAPI.ExitSelfCalibration();
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                base.GoHomepage();
            }
        }

        public ICommand RestoreFactoryCommand { get; private set; }
        /// <summary>
        /// A failed restore leaves the date untouched. On success, the date is re-read after the
        /// confirmation closes and falls back to the placeholder if no time remains.
        /// </summary>
        private void RestoreFatory()
        {
            //清空自校准信息
            var res = LanguageHelper.LanguageResource;
            var isSuccess = ServiceAPI.RestoreAutoTune();
            if (!isSuccess)
            {
                var win1 = new Framework.ErrorInfoDialog(res["LAN_RestoreFactory"], res["LAN_AutoTuneRestoreFailed"]);
                win1.ShowDialog();
            }
            else
            {
                var win1 = new Framework.InformationDialog(res["LAN_RestoreFactory"], res["LAN_RestoreIsDone"], true);
                win1.ShowDialog();


                var time = ServiceAPI.GetAutoTuningTime(_Role);
                if (time == null)
                    DateText = "----/--/--";
                else
                    DateText = time.Value.ToString("yyyy/MM/dd");
            }



        }


        private string _DateTipText;
        public string DateTipText
        {
            get { return _DateTipText; } set { SetProperty(ref _DateTipText, value); }
        }

        private string _DateText = "2022/11/05";
        public string DateText
        {
            get { return _DateText; }
            set { SetProperty(ref _DateText, value); }
        }

        private bool _IsInProgress;
        public bool IsInProgress
        {
            get { return _IsInProgress; }
            set { SetProperty(ref _IsInProgress, value); }
        }

        /// <summary>
        /// Created once and updated in place by ReceiveLiveData; no handler assigns a new instance.
        /// </summary>
        private LiveData _LiveData = new LiveData();
        public LiveData LiveData
        {
            get { return _LiveData; }
            set { SetProperty(ref _LiveData, value); }
        }

        /// <summary>
        /// Like LiveData, filled in place by ReceiveGasCircuitInfo.
        /// </summary>
        private GasCircuitInfo _GasCircuitInfo = new GasCircuitInfo();
        public GasCircuitInfo GasCircuitInfo
        {
            get { return _GasCircuitInfo; }
            set
            {
                SetProperty(ref _GasCircuitInfo, value);
            }
        }

        private bool _IsPumpAssemblySupport;
        public bool IsPumpAssemblySupport
        {
            get { return _IsPumpAssemblySupport; }
            set { SetProperty(ref _IsPumpAssemblySupport, value); }
        }

        private bool _IsShowAirSupplyTip;
        public bool IsShowAirSupplyTip
        {
            get { return _IsShowAirSupplyTip; }
            set { SetProperty(ref _IsShowAirSupplyTip, value); }
        }

        private string _AirSupplyTipText = string.Empty;
        public string AirSupplyTipText
        {
            get { return _AirSupplyTipText; }
            set
            {
                SetProperty(ref _AirSupplyTipText, value);
            }
        }

        private string _VacuumTipText = string.Empty;
        public string VacuumTipText
        {
            get { return _VacuumTipText; }
            set { SetProperty(ref _VacuumTipText, value); }
        }

        private NngCalibrationRole _Role;

        /// <summary>
        /// One-shot gate: Start sets it, and the first completion or door-open stop clears it, so
        /// later frames of that run are ignored.
        /// </summary>
        bool isFirstFinish = true;

        private ControlBoardCategory _ControlBoardCategory = ControlBoardCategory.None;

        public ControlBoardCategory ControlBoardCategory
        {
            get { return _ControlBoardCategory; }
            set { SetProperty(ref _ControlBoardCategory, value); }
        }


        private bool _IsUserRole;
        public bool IsUserRole
        {
            get { return _IsUserRole; }
            set { SetProperty(ref _IsUserRole, value); }
        }

    }
}
