/*
 * Guides an accumulator inflation through three on-screen steps while the controller first
 * completes a ReacquireAccumulator run. Start calls SetExhaust and subscribes to live data. At
 * exactly 100 progress, IsInProgress clears and OpenVinLAndVoutL is called; above 100, the
 * controller is stopped, a failure dialog is shown and the window closes with false.
 * NextStepCommand moves from Step1 to Step2 to Step3, and StartTestCommand stops the controller
 * and closes with true.
 */
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    public class AccumulatorInflationV1ViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// None is never assigned here; the view starts at Step1.
        /// </summary>
        public enum OperatingStep
        {
            None,
            Step1,
            Step2,
            Step3
        }

        private bool _IsInProgress;
        /// <summary>
        /// Bound to the next button and cleared at Step3, since NextStep has no move beyond it.
        /// </summary>
        private bool _IsShowNext = true;
        private OperatingStep _CurrentStep = OperatingStep.Step1;
        private ControllerRunningStatus _ControlStatus;
        private int _ControlExecutinngProgress;

        public IRelayCommand NextStepCommand { get; private set; }

        public IRelayCommand StartTestCommand { get; private set; }

        public bool IsInProgress
        {
            get { return _IsInProgress; }
            set { SetProperty(ref _IsInProgress, value); }
        }

        public bool IsShowNext
        {
            get { return _IsShowNext; }
            set { SetProperty(ref _IsShowNext, value); }
        }

        public OperatingStep CurrentStep
        {
            get { return _CurrentStep; }
            set { SetProperty(ref _CurrentStep, value); }
        }

        public ControllerRunningStatus ControlStatus
        {
            get { return _ControlStatus; }
            set { SetProperty(ref _ControlStatus, value); }
        }

        public int ControlExecutinngProgress
        {
            get { return _ControlExecutinngProgress; }
            set { SetProperty(ref _ControlExecutinngProgress, value); }
        }

        public AccumulatorInflationV1ViewModel()
        {
            NextStepCommand = new RelayCommand(NextStep);
            StartTestCommand = new RelayCommand(StartTest);
            Start();
        }

        /// <summary>
        /// Set false once the outcome is handled, so repeated live data at or above 100 does not
        /// call OpenVinLAndVoutL or show the dialog again.
        /// </summary>
        private bool isFirst = true;

        /// <summary>
        /// Example: status ReacquireAccumulator with progress 100 clears IsInProgress and calls
        /// OpenVinLAndVoutL. With progress 101 it calls StopTest and closes with false.
        /// </summary>
        private void ReceiveLiveData(LiveData liveData)
        {
            ControlStatus = liveData.ControlStatus;
            if (ControlStatus == ControllerRunningStatus.ReacquireAccumulator)
                ControlExecutinngProgress = liveData.ControlExecutinngProgress;
            if (isFirst && ControlStatus == ControllerRunningStatus.ReacquireAccumulator &&
                ControlExecutinngProgress >= 100)
            {
                // Dialogs and bound properties must be changed on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (ControlExecutinngProgress == 100)
                    {
                        isFirst = false;
                        IsInProgress = false;
                        ControllerAPI.OpenVinLAndVoutL();
                    }
                    else if (ControlExecutinngProgress > 100)
                    {
                        var language = Configuration.LanguageHelper.LanguageResource;
                        StopTest();
                        isFirst = false;
                        var dialog = new InformationDialog(language["LAN_Tip"], language["LAN_Failed"], false);
                        dialog.ShowDialog();
                        RaiseCloseRequest(false);
                    }
                });
            }
        }

        private void Start()
        {
            ControlExecutinngProgress = 0;
            IsInProgress = true;
            ControllerAPI.SetExhaust();
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        /// <summary>
        /// Sends SetMeasure(false, true), unsubscribes and resets progress to 0. Every close path
        /// calls it.
        /// </summary>
        private void StopTest()
        {
            ControllerAPI.SetMeasure(false, true);
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            ControlExecutinngProgress = 0;
        }

        /// <summary>
        /// At Step3 neither branch applies, so further calls leave the step unchanged.
        /// </summary>
        private void NextStep()
        {
            if (CurrentStep == OperatingStep.Step1)
            {
                CurrentStep = OperatingStep.Step2;
            }
            else if (CurrentStep == OperatingStep.Step2)
            {
                IsShowNext = false;
                CurrentStep = OperatingStep.Step3;
            }
        }

        /// <summary>
        /// Stops the controller and closes with true, handing control back to the window that
        /// opened this one.
        /// </summary>
        private void StartTest()
        {
            StopTest();
            RaiseCloseRequest(true);
        }

        /// <summary>
        /// While the first phase is still running, the window closes without asking. After it has
        /// finished, a yes/no dialog asks first, and no keeps the window and its subscription.
        /// </summary>
        public override void WindowClose()
        {
            if (IsInProgress)
            {
                StopTest();
                RaiseCloseRequest(false);
            }
            else
            {
                var language = Configuration.LanguageHelper.LanguageResource;
                QuestionDialog question = new QuestionDialog(language["LAN_AccumulatorInflation"],
                    language["LAN_DiagnoseReturnTip"],
                    language["LAN_Yes"],
                    language["LAN_No"]);
                var ret = question.ShowDialog();
                if (ret == true)
                {
                    StopTest();
                    RaiseCloseRequest(false);
                }
            }
        }
    }
}
