/*
 * Runs a maintenance pressure relief. StartCommand calls SetExhaust and subscribes to controller
 * live data; StopCommand or the end of a run calls SetVent and unsubscribes. ReceiveLiveData
 * copies unit and status into the bound LiveData and, depending on IsLiquidControl, copies either
 * liquid or gas circuit readings. When SystemPressureRelief progress reaches 100 or more, the run
 * stops and a dialog reports success at exactly 100 or an error above 100. Opening the front door
 * also stops a running relief, and GoBack and GoHomepage ask before leaving during a run.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.UI.MasterStyle;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class MaintenancePressureReliefViewModel : WindowViewModelBase
    {
        public ICommand StartCommand { get; private set; }

        public ICommand StopCommand { get; private set; }

        private string _TipText = string.Empty;
        public string TipText
        {
            get { return _TipText; }
            set { SetProperty(ref _TipText, value); }
        }

        private bool _IsInProgress;
        public bool IsInProgress
        {
            get { return _IsInProgress; }
            set { SetProperty(ref _IsInProgress, value); }
        }

        /// <summary>
        /// Its fields are written one by one on this single instance; the property setter is not
        /// used after construction.
        /// </summary>
        private LiveData _LiveData = new LiveData();

        public LiveData LiveData
        {
            get { return _LiveData; }
            set { SetProperty(ref _LiveData, value); }
        }

        /// <summary>
        /// Read once in the constructor; it decides which circuit readings each live-data message
        /// updates.
        /// </summary>
        private bool _IsLiquidControl;
        public bool IsLiquidControl
        {
            get { return _IsLiquidControl; }
            set { SetProperty(ref _IsLiquidControl, value); }
        }

        private LiquidCircuitInfo _LiquidCircuitInfo = new LiquidCircuitInfo();
        public LiquidCircuitInfo LiquidCircuitInfo
        {
            get { return _LiquidCircuitInfo; }
            set { SetProperty(ref _LiquidCircuitInfo, value); }
        }

        private GasCircuitInfo _GasCircuitInfo = new GasCircuitInfo();
        public GasCircuitInfo GasCircuitInfo
        {
            get { return _GasCircuitInfo; }
            set { SetProperty(ref _GasCircuitInfo, value); }
        }

        public MaintenancePressureReliefViewModel()
        {
            StartCommand = new RelayCommand(Start);
            StopCommand = new RelayCommand(Stop);
            // Progress starts at 0, so the completion check cannot fire on the first message.
            this.LiveData.ControlExecutinngProgress = 0;
            IsLiquidControl = ControllerAPI.IsLiquidControl;
        }

        /// <summary>
        /// The completion check uses the progress stored from the previous message, and only
        /// afterwards is the new progress copied. So with messages at 99, 100, 100, the dialog
        /// appears on the third, provided its status is still SystemPressureRelief.
        /// </summary>
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            this.LiveData.UnitID = liveData.UnitID;
            this.LiveData.UnitText = liveData.UnitText;
            this.LiveData.ControlStatus = liveData.ControlStatus;
            // A message without circuit info leaves the previous readings on screen.
            if (IsLiquidControl)
            {
                if (liveData.LiquidCircuitInfo != null)
                {
                    ReceiveLiquidCircuitInfo(liveData.LiquidCircuitInfo);
                }
            }
            else
            {
                if (liveData.GasControlInfo != null)
                {
                    ReceiveGasCircuitInfo(liveData.GasControlInfo);
                }
            }


            if (this.LiveData.ControlStatus == ControllerRunningStatus.SystemPressureRelief &&
                this.LiveData.ControlExecutinngProgress >= 100)
            {
                // The dialog needs the UI thread; Invoke blocks the calling thread until the user
                // dismisses it.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var language = LanguageHelper.LanguageResource;
                    string title = language["LAN_SystemPressureRelief"];
                    string message = string.Empty;
                    bool isSuccessed = true;
                    if (this.LiveData.ControlExecutinngProgress == 100)
                    {
                        message = language["LAN_DiagnoseSuccessTip"];
                        isSuccessed = true;
                    }
                    else if (this.LiveData.ControlExecutinngProgress > 100)
                    {
                        message = language["ErrorMessage_1001"];
                        isSuccessed = false;
                    }
                    // StopTest vents, unsubscribes and resets progress to 0 before the dialog
                    // opens, so no further messages are handled while it is shown.
                    StopTest();
                    var dialog = new InformationDialog(title, message, isSuccessed);
                    dialog.ShowDialog();
                });
                // Returning skips the progress copy below, keeping the reset value of 0.
                return;
            }

            if (this.LiveData.ControlStatus == ControllerRunningStatus.SystemPressureRelief)
                this.LiveData.ControlExecutinngProgress = liveData.ControlExecutinngProgress;


            // An opened front door ends a running relief without showing a dialog.
            if (IsInProgress && liveData.FrontDoorIsOpened)
            {
                StopTest();
            }
        }

        /// <summary>
        /// Copies the display text of each liquid reading into the bound liquid circuit object.
        /// </summary>
        private void ReceiveLiquidCircuitInfo(IXVOTRA.NngComm.BusinessModel.Controller.LiquidCircuitInfo info)
        {

            this.LiquidCircuitInfo.VinH = info.VinHText;
            this.LiquidCircuitInfo.VoutH = info.VoutHText;
            this.LiquidCircuitInfo.VinL = info.VinLText;
            this.LiquidCircuitInfo.VoutL = info.VoutLText;
            this.LiquidCircuitInfo.Pctl = info.PctlText;
            this.LiquidCircuitInfo.PMH = info.PMHText;
            this.LiquidCircuitInfo.PML = info.PMLText;
            this.LiquidCircuitInfo.Pin = info.PinText;

        }

        /// <summary>
        /// Copies the display text of the four gas readings into the bound gas circuit object.
        /// </summary>
        private void ReceiveGasCircuitInfo(IXVOTRA.NngClient.Model.GasControlInfo info)
        {

            this.GasCircuitInfo.S1Text = info.S1Text;
            this.GasCircuitInfo.S2Text = info.S2Text;
            this.GasCircuitInfo.VInText = info.VInText;
            this.GasCircuitInfo.VOutText = info.VOutText;
        }

        /// <summary>
        /// The subscription added here is removed by StopTest.
        /// </summary>
        private void Start()
        {
            ControllerAPI.SetExhaust();
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
            IsInProgress = true;
            TipText = LanguageHelper.LanguageResource["LAN_MaintenancePressureReliefDoingTip"];
        }

        private void Stop()
        {
            StopTest(false);
        }

        /// <summary>
        /// Sends SetVent, clears the in-progress state and tip, unsubscribes and resets progress to
        /// 0.
        /// </summary>
        private void StopTest(bool isBack = false)
        {
            ControllerAPI.SetVent();
            IsInProgress = false;
            TipText = string.Empty;
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            this.LiveData.ControlExecutinngProgress = 0;
        }

        /// <summary>
        /// During a run, leaving needs confirmation. On yes the run is stopped before navigating;
        /// on no the view stays and the run continues.
        /// </summary>
        public override void GoBack()
        {
            if (IsInProgress)
            {
                var language = LanguageHelper.LanguageResource;
                QuestionDialog question = new QuestionDialog(language["LAN_MaintenancePressureRelief"], language["LAN_MaintenancePressureReliefReturnTip"]);
                if (question.ShowDialog() == true)
                {
                    StopTest(true);
                    base.GoBack();
                }
            }
            else
            {
                base.GoBack();
            }
        }

        /// <summary>
        /// Same confirmation rule as GoBack, but it navigates to the home page.
        /// </summary>
        public override void GoHomepage()
        {
            if (IsInProgress)
            {
                var language = LanguageHelper.LanguageResource;
                QuestionDialog question = new QuestionDialog(language["LAN_MaintenancePressureRelief"], language["LAN_MaintenancePressureReliefReturnTip"]);
                if (question.ShowDialog() == true)
                {
                    StopTest(true);
                    base.GoHomepage();
                }
            }
            else
            {
                base.GoHomepage();
            }
        }
    }
}
