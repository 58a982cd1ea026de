/*
 * Handles the pressure-relief step that comes before inflation. Start calls SetExhaust and
 * subscribes to controller live data, and ReceiveLiveData watches the ReacquireAccumulator
 * progress. Progress of exactly 100 clears IsPressureRelief, while a value above 100 stops the
 * controller, shows a failure dialog and closes with false. NextStep opens the inflation window
 * modally and, only when that returns true, stops and closes with true. Closing the window always
 * stops and closes with false.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{

    public class AccumulatorInflationPressureReliefViewModel : WindowViewModelBase
    {
        public ICommand NextStepCommand { get; private set; }

        /// <summary>
        /// Cleared once progress reaches 100 or more, so the outcome is handled only once; nothing
        /// here sets it back.
        /// </summary>
        private bool isFirst = true;

        /// <summary>
        /// True from Start until the progress reaches exactly 100.
        /// </summary>
        private bool _IsPressureRelief;
        public bool IsPressureRelief
        {
            get { return _IsPressureRelief; }
            set { SetProperty(ref _IsPressureRelief, value); }
        }

        private ControllerRunningStatus _ControlStatus;
        public ControllerRunningStatus ControlStatus
        {
            get { return _ControlStatus; }
            set { SetProperty(ref _ControlStatus, value); }
        }

        private int _ControlExecutinngProgress;
        public int ControlExecutinngProgress
        {
            get { return _ControlExecutinngProgress; }
            set { SetProperty(ref _ControlExecutinngProgress, value); }
        }

        public AccumulatorInflationPressureReliefViewModel()
        {
            NextStepCommand = new RelayCommand(NextStep);
            ControlExecutinngProgress = 0;
            Start();
        }


        /// <summary>
        /// Progress is copied only while the status is ReacquireAccumulator, so the check below
        /// compares against the latest value from that status.
        /// </summary>
        private void ReceiveLiveData(LiveData liveData)
        {
            ControlStatus = liveData.ControlStatus;
            if (ControlStatus == ControllerRunningStatus.ReacquireAccumulator)
                ControlExecutinngProgress = liveData.ControlExecutinngProgress;
            if (isFirst && ControlStatus == ControllerRunningStatus.ReacquireAccumulator &&
                ControlExecutinngProgress >= 100)
            {
                // Bound properties and dialogs must be touched on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (ControlExecutinngProgress == 100)
                    {
                        isFirst = false;
                        IsPressureRelief = false;
                    }
                    else if (ControlExecutinngProgress > 100)
                    {
                        var language = Configuration.LanguageHelper.LanguageResource;
                        StopTest();
                        isFirst = false;
                        var dialog = new Framework.InformationDialog(language["LAN_Tip"], language["LAN_Failed"], false);
                        dialog.ShowDialog();
                        RaiseCloseRequest(false);
                    }
                });
            }
        }

        private void Start()
        {
            IsPressureRelief = true;
            ControllerAPI.SetExhaust();
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        /// <summary>
        /// Sends SetMeasure(false, true), unsubscribes and resets the progress. It runs before
        /// every close so the handler stops first.
        /// </summary>
        private void StopTest()
        {
            ControllerAPI.SetMeasure(false, true);
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            ControlExecutinngProgress = 0;
        }

        private void NextStep()
        {
            var dialog = new AccumulatorInflationWindow();
            var ret = dialog.ShowDialog();
            // A false or null result leaves this window open and the live-data subscription
            // active.
            if (ret == true)
            {
                StopTest();
                RaiseCloseRequest(true);
            }
        }

        public override void WindowClose()
        {
            StopTest();
            RaiseCloseRequest(false);
        }
    }
}
