/*
 * Runs the system purge screen. It copies controller live data into bound objects for display,
 * asks for confirmation, starts the cleaning valve action and polls its result on a background
 * task until the action finishes or the run is cancelled. IsInProgress and the cancellation token
 * source are shared between the UI commands and the polling loop. Start creates a fresh token
 * source for each run, and Stop, GoBack and GoHomepage cancel it after a confirmation dialog.
 * Leaving the screen calls SetMeasure and removes the LiveDataReceived handler that the
 * constructor added.
 */
using Framework;
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.Common.Enum;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static IXVOTRA.NngClient.API.SystemAPI;
using Configuration;
using IXVOTRA.NngComm.BusinessModel.Controller;

namespace IXVOTRA.UI.ViewModels
{
    public class SystemPurgeViewModel : WindowViewModelMainBase
    {
        public IRelayCommand StartCommand { get; private set; }
        public IRelayCommand StopCommand { get; private set; }

        /// <summary>
        /// Backing field for IsInProgress; it is true from a confirmed start until a result dialog,
        /// a confirmed stop, or leaving the screen.
        /// </summary>
        private bool _IsInProgress;

        /// <summary>
        /// 检测取消令牌
        /// </summary>
        private CancellationTokenSource _DetectionCancelTokenSource = new CancellationTokenSource();
        public bool IsInProgress
        {
            get { return _IsInProgress; }
            set { SetProperty(ref _IsInProgress, value); }
        }

        /// <summary>
        /// Created once and then updated field by field from incoming data, so the view keeps
        /// binding to the same instance.
        /// </summary>
        private LiveData _LiveData=new LiveData();

        public LiveData LiveData
        {
            get { return _LiveData; }
            set { SetProperty(ref _LiveData, value); }
        }


        private LiquidCircuitInfo _LiquidCircuitInfo=new LiquidCircuitInfo();

        public LiquidCircuitInfo LiquidCircuitInfo
        {
            get { return _LiquidCircuitInfo; }
            set { SetProperty(ref _LiquidCircuitInfo, value); }
        }
        

        public SystemPurgeViewModel()
        {
            StartCommand=new RelayCommand(Start);
            StopCommand=new RelayCommand(Stop);
            // The handler is removed only in GoBack and GoHomepage, when the screen is actually
            // left.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }


        /// <summary>
        /// Copies unit and control status into the existing LiveData and forwards the liquid
        /// circuit part when it is present; a null part leaves the previous values on screen.
        /// </summary>
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            this.LiveData.UnitID = liveData.UnitID;
            this.LiveData.UnitText = liveData.UnitText;
            this.LiveData.ControlStatus=liveData.ControlStatus;
            if(liveData.LiquidCircuitInfo!= null)
            {
                ReceiveLiquidCircuitInfo(liveData.LiquidCircuitInfo); 
            }
        }
       
        
      //加液路信息回传
      private void ReceiveLiquidCircuitInfo(IXVOTRA.NngComm.BusinessModel.Controller.LiquidCircuitInfo info)
        {
            // Each value is copied into the existing bound object rather than replacing the
            // object.
            LiquidCircuitInfo.PistonOut = info.PumpOutText;
            LiquidCircuitInfo.PistonPos =info.PistonPosText;
            LiquidCircuitInfo.PistonRpm = info.PistonRpm;
            LiquidCircuitInfo.PumpOut =info.PumpOutText;
            LiquidCircuitInfo.PumpRpm = info.PumpRpm;
            LiquidCircuitInfo.PumpCurrent =info.PumpCurrentText;
            LiquidCircuitInfo.Viso =  info.Viso;
            // VisoText mirrors the Viso flag as the text on or off.
            LiquidCircuitInfo.VisoText =info.Viso ?"on":"off";
            LiquidCircuitInfo.VinH =info.VinHText;
            LiquidCircuitInfo.VoutH = info.VoutHText;
            LiquidCircuitInfo.VinL = info.VinLText;
            LiquidCircuitInfo.VoutL =info.VoutLText;
            LiquidCircuitInfo.Pctl = info.PctlText;
            LiquidCircuitInfo.PMH =info.PMHText;
            LiquidCircuitInfo.PML =info.PMLText;
            LiquidCircuitInfo.Pin =info.PinText;
        }
        private void Start()
        {
            var resource = LanguageHelper.LanguageResource;
            // Sent before the confirmation dialog, so it happens even when the user cancels.
            ControllerAPI.SetMeasure(false,true);
            WarningInfoDialog dialog = new WarningInfoDialog(resource["LAN_SystemPurge"], resource["LAN_SelfCalibrationStartTip"],true);
            if (dialog.ShowDialog().Value)
            {
                IsInProgress = true;
                LiveData.ControlExecutinngProgress = 0;
                // A new source is needed because a finished run or a stop has already cancelled
                // the old one, and a cancelled source cannot be reset.
                _DetectionCancelTokenSource = new CancellationTokenSource();
                DetectionProcess();
               

            }

        }

        private void Stop()
        {
           if( StopTest())
            {
                ControllerAPI.SetMeasure(false,true);
            }
        }

        private void DetectionProcess()
        {
            // Starts the cleaning valve action before any polling begins.
            SystemAPI.DOCleaningValve();


            Task.Run(() =>
            {
                Thread.Sleep(1000 );//等待数据更新
                while (true)
                {
                    // Cancellation is checked once per iteration, before the 100 ms wait; this is
                    // the loop's only return.
                    if (_DetectionCancelTokenSource.IsCancellationRequested) return;
                    Thread.Sleep(100);
                    // The result query and any dialog run on the UI thread, and Invoke blocks this
                    // loop while a dialog is open, so no further polls happen until it closes.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        NngCleaningValveResult  actionResult = SystemAPI.GetCleaningValveResut();
                        // While IsInProgress is still true, a finished action shows one dialog,
                        // because the same block clears IsInProgress and cancels the token.
                        if (actionResult.IsFinish)
                        {
                            var resource = LanguageHelper.LanguageResource;

                            if (actionResult.IsSuccess)
                            {
                                if (IsInProgress)
                                {
                                    InformationDialog dialog = new InformationDialog(resource["LAN_SystemPurge"], resource["LAN_DiagnoseSuccessTip"],true);
                                    dialog.ShowDialog();
                                    IsInProgress = false;
                                    _DetectionCancelTokenSource.Cancel();

                                }
                                // Progress is set to 100 on success and to 0 on failure even when
                                // no dialog was shown.
                                LiveData.ControlExecutinngProgress = 100;
                            }
                            else
                            {
                                if (IsInProgress)
                                {
                                    InformationDialog dialog = new InformationDialog(resource["LAN_SystemPurge"],
                                        resource["ErrorMessage_1001"], false);
                                    dialog.ShowDialog();
                                    IsInProgress = false;
                                    _DetectionCancelTokenSource.Cancel();
                                }
                                LiveData.ControlExecutinngProgress = 0;
                            }
                        }
                        else
                        {
                            // Progress from the controller is shown only during an active run.
                            if (IsInProgress) LiveData.ControlExecutinngProgress = actionResult.Progress;
                        }
                    });
                }
            });
        }


        #region 停止检测
        /// <summary>
        /// 停止检测
        /// </summary>
        private bool StopTest()
        {
            var resource = LanguageHelper.LanguageResource;
            QuestionDialog dialog = new QuestionDialog(resource["LAN_SystemPurge"], resource["LAN_SystemPurgeStopTip"], "", "");

            // Only a confirmed dialog cancels polling and resets the state; the result tells
            // callers whether to continue.
            bool result = dialog.ShowDialog().Value;
            if (result)
            {
                // Clearing IsInProgress as well means a result arriving before the loop's next
                // cancellation check shows no dialog.
                _DetectionCancelTokenSource.Cancel();
                IsInProgress = false;
                LiveData.ControlExecutinngProgress = 0;
            }

            return result;

         

        }

        #endregion



        /// <summary>
        /// Leaving during a run needs stop confirmation; declining keeps the screen, the measure
        /// state and the handler unchanged.
        /// </summary>
        public override void GoBack()
        {


            if (IsInProgress)
            {
                if (StopTest())
                {
                    ControllerAPI.SetMeasure(false, true);
                    ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                    base.GoBack();
                }
            }
            else
            {
                ControllerAPI.SetMeasure(false, true);
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                base.GoBack();
            }
           

        }

        /// <summary>
        /// Same flow as GoBack, but navigates to the home page.
        /// </summary>
        public override void GoHomepage()
        {
            if (IsInProgress)
            {
                if (StopTest())
                {
                    ControllerAPI.SetMeasure(false, true);
                    ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                    base.GoHomepage();
                }
            }
            else
            {
                ControllerAPI.SetMeasure(false, true);
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                base.GoHomepage();
            }
        }



    }
}
