/*
 * Runs a two-phase accumulator check in a window. First, Start calls SetExhaust and reads
 * controller live data until the ReacquireAccumulator status reports its outcome. Then
 * AccumulatorDetection calls CheckAccumulato and polls GetCheckAccumulatoResult from a background
 * task until the result is finished. Both phases share ControlExecutinngProgress, which each
 * resets to 0, and the isFirst flag. The polling loop also relies on _DetectionCancelTokenSource.
 * A first-phase progress of exactly 100 starts detection, while a value above 100 stops the run,
 * shows a failure dialog and closes the window with false.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    public class AccumulatorDetectionViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// Start creates a new one for each run, and it is cancelled when detection finishes or the
        /// user confirms closing. The polling loop reads it on every pass.
        /// </summary>
        private CancellationTokenSource _DetectionCancelTokenSource;

        public IRelayCommand FinishCommand { get; private set; }

        public IRelayCommand RestartCommand { get; private set; }

        /// <summary>
        /// True from Start until a detection result is finished. WindowClose uses it to decide
        /// whether to ask before closing.
        /// </summary>
        private bool _IsInProgress;
        public bool IsInProgress
        {
            get { return _IsInProgress; }
            set { SetProperty(ref _IsInProgress, value); }
        }

        private string _ProgressText = string.Empty;
        public string ProgressText
        {
            get { return _ProgressText; }
            set { SetProperty(ref _ProgressText, value); }
        }

        private ControllerRunningStatus _ControlStatus;
        public ControllerRunningStatus ControlStatus
        {
            get { return _ControlStatus; }
            set { SetProperty(ref _ControlStatus, value); }
        }

        /// <summary>
        /// Holds controller progress during the live-data phase and detection progress while
        /// polling. A live-data value of 100 or more ends the first phase.
        /// </summary>
        private int _ControlExecutinngProgress;
        public int ControlExecutinngProgress
        {
            get { return _ControlExecutinngProgress; }
            set { SetProperty(ref _ControlExecutinngProgress, value); }
        }

        private double _AccumulatorValue = 0;
        public double AccumulatorValue
        {
            get { return _AccumulatorValue; }
            set { SetProperty(ref _AccumulatorValue, value); }
        }

        private string _PUnitText = string.Empty;
        public string PUnitText
        {
            get { return _PUnitText; }
            set { SetProperty(ref _PUnitText, value); }
        }

        private bool _IsOverWorkRange = false;
        public bool IsOverWorkRange
        {
            get { return _IsOverWorkRange; }
            set { SetProperty(ref _IsOverWorkRange, value); }
        }

        /// <summary>
        /// Set when detection finishes: true only if the result's Progress is exactly 100.
        /// </summary>
        private bool _ExecuteSuccess = false;
        public bool ExecuteSuccess
        {
            get { return _ExecuteSuccess; }
            set { SetProperty(ref _ExecuteSuccess, value); }
        }

        public AccumulatorDetectionViewModel()
        {
            FinishCommand = new RelayCommand(Finish);
            RestartCommand = new RelayCommand(Restart);
            Start();
        }

        /// <summary>
        /// Cleared when the first phase ends, so later live data at or above 100 does not repeat
        /// the transition. Restart sets it back.
        /// </summary>
        private bool isFirst = true;

        /// <summary>
        /// Progress is copied only while the status is ReacquireAccumulator. For example, that
        /// status with progress 100 starts detection, and with 101 it fails the run.
        /// </summary>
        private void ReceiveLiveData(LiveData liveData)
        {
            ControlStatus = liveData.ControlStatus;
            if (ControlStatus == ControllerRunningStatus.ReacquireAccumulator)
                ControlExecutinngProgress = liveData.ControlExecutinngProgress;
            if (isFirst && ControlStatus == ControllerRunningStatus.ReacquireAccumulator &&
                ControlExecutinngProgress >= 100)
            {
                // The outcome changes bound properties and shows dialogs, so it runs on the UI
                // thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (ControlExecutinngProgress == 100)
                    {
                        isFirst = false;
                        AccumulatorDetection();
                        ProgressText = LanguageHelper.LanguageResource["LAN_DetectingRelief"];
                    }
                    else if (ControlExecutinngProgress > 100)
                    {
                        var language = LanguageHelper.LanguageResource;
                        // Stops the controller and unsubscribes before the modal dialog blocks, so
                        // no more live data reaches this handler.
                        StopTest();
                        isFirst = false;
                        var dialog = new InformationDialog(language["LAN_Tip"], language["LAN_Failed"], false);
                        dialog.ShowDialog();
                        RaiseCloseRequest(false);
                    }
                });
            }
        }

        private void AccumulatorDetection()
        {
            // Unsubscribing ends the live-data phase, so ReceiveLiveData can no longer overwrite
            // the detection progress shown while polling.
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            ControlExecutinngProgress = 0;
            SystemAPI.CheckAccumulato();
            // Waits 1 s after CheckAccumulato, then on each pass checks for cancellation and
            // sleeps 500 ms before querying.
            Task.Run(() =>
            {
                Thread.Sleep(1000);
                while (true)
                {
                    if (_DetectionCancelTokenSource.IsCancellationRequested)
                        return;
                    Thread.Sleep(500);
                    // Invoke is synchronous, so a cancel made inside it is seen at the next loop
                    // check and no further query is made.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var result = SystemAPI.GetCheckAccumulatoResult();
                        // Until the result is finished only the progress is shown. Once it is
                        // finished, the stored accumulator data is reloaded, the run is marked
                        // idle, polling is cancelled and SetMeasure(false, true) is sent.
                        if (result.IsFinish)
                        {
                            ExecuteSuccess = result.Progress == 100;
                            UpdateShowData();
                            if (result.IsSuccess)
                            {
                                IsInProgress = false;
                                _DetectionCancelTokenSource.Cancel();
                                ControllerAPI.SetMeasure(false, true);
                            }
                            else
                            {
                                IsInProgress = false;
                                _DetectionCancelTokenSource.Cancel();
                                ControllerAPI.SetMeasure(false, true);
                            }
                        }
                        else
                        {
                            ControlExecutinngProgress = result.Progress;
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Copies GetAccumulatoInfo's value, unit text and over-work-range flag into the bound
        /// properties.
        /// </summary>
        private void UpdateShowData()
        {
            var model = SystemAPI.GetAccumulatoInfo();
            AccumulatorValue = model.AccumulatoValue;
            PUnitText = model.PUnitText;
            IsOverWorkRange = model.OverWorkRange;
        }

        /// <summary>
        /// A fresh token source is needed because the previous one may already be cancelled, which
        /// would make a restarted detection loop exit at once.
        /// </summary>
        private void Start()
        {
            _DetectionCancelTokenSource = new CancellationTokenSource();
            ControlExecutinngProgress = 0;
            IsInProgress = true;
            ControllerAPI.SetExhaust();
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
            ProgressText = LanguageHelper.LanguageResource["LAN_RelievingPressureTip"];
        }

        /// <summary>
        /// Does not cancel polling; WindowClose cancels the token separately.
        /// </summary>
        private void StopTest()
        {
            ControllerAPI.SetMeasure(false, true);
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            ControlExecutinngProgress = 0;
        }

        private void Finish()
        {
            RaiseCloseRequest(true);
        }

        /// <summary>
        /// Resetting isFirst lets the first-phase outcome fire again for the new run.
        /// </summary>
        private void Restart()
        {
            isFirst = true;
            Start();
        }

        /// <summary>
        /// During a run the user must confirm; on yes the controller is stopped, polling is
        /// cancelled and the window closes with false. When idle it closes at once.
        /// </summary>
        public override void WindowClose()
        {
            if (IsInProgress)
            {
                var language = LanguageHelper.LanguageResource;
                QuestionDialog question = new QuestionDialog(language["Tip"],
                   language["LAN_ConfirmToStopAccumulatorDetection"]);
                var ret = question.ShowDialog();
                if (ret == true)
                {
                    StopTest();
                    _DetectionCancelTokenSource.Cancel();
                    RaiseCloseRequest(false);
                }
            }
            else
            {
                RaiseCloseRequest(false);
            }
        }
    }
}
