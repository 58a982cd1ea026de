/*
 * Backs the reciprocation dialog, which mirrors live load volume expander data and sends pause,
 * vent and cancel requests to the controller. The constructor wires three commands, subscribes to
 * live data and shows the vent button unless the passed status is Idle. Live frames update the
 * display only while the expander stage is Increasing, including the pause or continue caption
 * chosen from the board's stop flag. Within this class only Exist detaches the handler and raises
 * the close request. A holder of the view model can read ExecuteVent and ExecuteResetLoad to learn
 * which action the user took.
 */
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.ViewModels.Dialog
{
    class ReciprocationDialogViewModel : WindowViewModelMainBase
    {
        private string _ExternalPV = string.Empty;

        public string ExternalPV
        {
            get { return _ExternalPV; }
            set { this.SetProperty(ref _ExternalPV, value); }
        }

        private string _InternalPV = string.Empty;

        public string InternalPV
        {
            get { return _InternalPV; }
            set { this.SetProperty(ref _InternalPV, value); }
        }

        private string _PistonPosition = string.Empty;

        public string PistonPosition
        {
            get { return _PistonPosition; }
            set { this.SetProperty(ref _PistonPosition, value); }
        }

        private int _ControlExecutinngProgress = 0;

        public int ControlExecutinngProgress
        {
            get { return _ControlExecutinngProgress; }
            set { this.SetProperty(ref _ControlExecutinngProgress, value); }
        }

        private int _ExpanderStep = 0;

        public int ExpanderStep
        {
            get { return _ExpanderStep; }
            set { this.SetProperty(ref _ExpanderStep, value); }
        }

        private string _ContextPauseOrContinue;

        public string ContextPauseOrContinue
        {
            get { return _ContextPauseOrContinue; }
            set { this.SetProperty(ref _ContextPauseOrContinue, value); }
        }

        private string _ContextVent;

        public string ContextVent
        {
            get { return _ContextVent; }
            set { this.SetProperty(ref _ContextVent, value); }
        }

        private bool _VisibleBtnVent = false;

        public bool VisibleBtnVent
        {
            get { return _VisibleBtnVent; }
            set { this.SetProperty(ref _VisibleBtnVent, value); }
        }

        public ICommand CancelCommand { get; private set; }
        public ICommand PauseOrContinueCommand { get; private set; }
        public ICommand VentCommand { get; private set; }

        public int StateCode = 0;
        bool IsPause = false;
        /// <summary>
        /// Public flags set by Vent and by a confirmed Cancel; nothing in this class clears them.
        /// </summary>
        public bool ExecuteVent = false;
        public bool ExecuteResetLoad = false;
        bool IsBoardStopOutput = false; // 板子默认暂停, 软件显示为继续
        Configuration.LanguageResource rd = Configuration.LanguageHelper.LanguageResource;
        /// <summary>
        /// Used only in the constructor to decide whether the vent button is shown.
        /// </summary>
        ControllerRunningStatus _ControlStatus;
        /// <summary>
        /// Guards Cancel so the stop, reset and measure requests are sent at most once per
        /// instance.
        /// </summary>
        bool isCancel = false;

        public ReciprocationDialogViewModel(ControllerRunningStatus controlStatus)
        {
            // Delays construction by 300 ms on the calling thread before anything is wired.
            Thread.Sleep(300);
            CancelCommand = new RelayCommand(Cancel);
            PauseOrContinueCommand = new RelayCommand((Action)PauseOrContinue);
            VentCommand = new RelayCommand((Action)Vent);
            // Removing before adding keeps a single copy of this instance's handler on the event.
            ControllerAPI.LiveDataReceived -= ControllerAPI_LiveDataReceived;
            ControllerAPI.LiveDataReceived += ControllerAPI_LiveDataReceived;
            ContextPauseOrContinue = rd["LAN_Pause"]; // 界面需要显示暂停, 所以这里默认不显示继续
            ContextVent = rd["LAN_Evacuate"];
            _ControlStatus = controlStatus;
            if (_ControlStatus == ControllerRunningStatus.Idle)
            {
                VisibleBtnVent = false;
            }
            else
            {
                VisibleBtnVent = true;
            }
        }

        private void ControllerAPI_LiveDataReceived(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            // Frames in any other stage, or with no expander info, leave every displayed value as
            // it was.
            if (liveData?.LoadVolumeExpanderInfo?.ExecuteStage == ReciprocationExecuteStage.Increasing)
            {
                // Appending "" turns a null text into an empty string.
                this.ExternalPV = liveData.LoadVolumeExpanderInfo.ExternalPVText + "";
                this.InternalPV = liveData.LoadVolumeExpanderInfo.InternalPVText + "";
                // When no PistonCurPos entry exists, FirstOrDefault yields null and the text
                // becomes just " %".
                this.PistonPosition = liveData.RealTimeInfo.FirstOrDefault(o => o.Type == ExtendInfoType.PistonCurPos)?.ValueText + " %";
                this.ControlExecutinngProgress = liveData.ControlExecutinngProgress;
                this.ExpanderStep = liveData.LoadVolumeExpanderInfo.ExpanderStep;

                // This cached flag is only set here and is what PauseOrContinue sends, so the
                // command follows the latest Increasing frame.
                this.IsBoardStopOutput = liveData.LoadVolumeExpanderInfo.IsBoardStopOutput;
                if (this.IsBoardStopOutput) this.ContextPauseOrContinue = rd["LAN_Continue"];
                else this.ContextPauseOrContinue = rd["LAN_Pause"];
            }           
        }

        /// <summary>
        /// 取消，停止电机运行并复位
        /// </summary>
        private void Cancel()
        {
            var localizationResource = Configuration.LanguageHelper.LanguageResource;
            QuestionDialog questionDialog = new Framework.QuestionDialog(localizationResource["LAN_Tip"], localizationResource["LAN_DoYouWantToExit"], "");
            if (questionDialog.ShowDialog().GetValueOrDefault())
            {
                // After the first confirmed cancel, answering yes again does nothing.
                if (!this.isCancel)
                {
                    ControllerAPI.SetLoadExpanderProcessStartOrStop(true);
                    // The 500 ms pause separates the stop request from the measure request that
                    // follows.
                    System.Threading.Thread.Sleep(500);
                    ExecuteResetLoad = true;
                    ControllerAPI.SetMeasure(true, true);
                    this.isCancel = true;
                }
            }
        }

        /// <summary>
        /// Detaching before raising the close request means later frames no longer reach this
        /// instance.
        /// </summary>
        public void Exist(bool result)
        {
            ControllerAPI.LiveDataReceived -= ControllerAPI_LiveDataReceived;
            this.RaiseCloseRequest(result);
        }

        /// <summary>
        /// 暂停或继续
        /// </summary>
        private void PauseOrContinue()
        {          
            // The argument is the board stop flag from the last Increasing frame, and it stays
            // false until such a frame arrives.
            ControllerAPI.SetLoadExpanderProcessStartOrStop(IsBoardStopOutput);
        }

        /// <summary>
        /// 排空
        /// </summary>
        private void Vent()
        {
            ControllerAPI.SetLoadExpanderProcessStartOrStop(true);
            ExecuteVent = true;
            VisibleBtnVent = false;
        }
    }
}
