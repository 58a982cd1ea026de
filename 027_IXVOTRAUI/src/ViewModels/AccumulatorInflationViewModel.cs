/*
 * Walks the user through inflation steps named by a string command parameter, then runs an
 * accumulator detection. Leaving Step3 calls CheckAccumulato and starts a background loop that
 * polls GetCheckAccumulatoResult every 500 ms on the UI thread. A finished result shows the
 * returned pressure and unit, moves to Step4 on success or Warning otherwise, and cancels the
 * loop. From Warning the next step returns to Step1, and Step4 closes with true.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    public class AccumulatorInflationViewModel : WindowViewModelBase
    {
        /// <summary>
        /// CurrentStep is bound to these values. Detecting is shown while polling, and None is the
        /// fallback for a parameter with no case.
        /// </summary>
        public enum InflationStep
        {
            None,
            Step1,
            Step2,
            Step3,
            Step4,
            Detecting,
            Warning
        }

        /// <summary>
        /// Replaced by a fresh source each time Step3 advances, so an earlier cancellation does not
        /// end the new loop at once. WindowClose cancels whichever source is current.
        /// </summary>
        private CancellationTokenSource _DetectionCancelTokenSource = new CancellationTokenSource();

        private InflationStep _CurrentStep = InflationStep.Step1;
        public InflationStep CurrentStep
        {
            get { return _CurrentStep; }
            set { SetProperty(ref _CurrentStep, value); }
        }

        private double _AccumulatorPressure = 0;
        public double AccumulatorPressure
        {
            get { return _AccumulatorPressure; }
            set { SetProperty(ref _AccumulatorPressure, value); }
        }

        private string _PressureUnit = string.Empty;
        public string PressureUnit
        {
            get { return _PressureUnit; }
            set { SetProperty(ref _PressureUnit, value); }
        }

        public RelayCommand<string> NextStepCommand { get; private set; }

        public RelayCommand<string> LastStepCommand { get; private set; }

        public AccumulatorInflationViewModel()
        {
            NextStepCommand = new RelayCommand<string>(NextStep);
            LastStepCommand = new RelayCommand<string>(LastStep);
        }

        /// <summary>
        /// The loop waits 1 s after CheckAccumulato, then checks for cancellation and sleeps 500 ms
        /// on each pass. Results that are not finished change nothing here.
        /// </summary>
        private void AccumulatorDetection()
        {
            SystemAPI.CheckAccumulato();
            Task.Run(() =>
            {
                Thread.Sleep(1000);
                while (true)
                {
                    if (_DetectionCancelTokenSource.IsCancellationRequested)
                        return;
                    Thread.Sleep(500);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var result = SystemAPI.GetCheckAccumulatoResult();
                        // The cancel happens inside the synchronous Invoke, so the loop exits at
                        // its next check without another query.
                        if (result.IsFinish)
                        {
                            AccumulatorPressure = result.AccumulatoValue;
                            PressureUnit = result.UnitText;
                            if (result.IsSuccess)
                            {
                                CurrentStep = InflationStep.Step4;
                                _DetectionCancelTokenSource.Cancel();
                            }
                            else
                            {
                                CurrentStep = InflationStep.Warning;
                                _DetectionCancelTokenSource.Cancel();
                            }
                        }
                    });
                }
            });
        }

        /// <summary>
        /// The parameter names the step the view is on and is parsed with Enum.Parse, which throws
        /// for a name that is not a member. For example, "Step3" switches to Detecting and starts
        /// detection, while "Detecting" falls to the default and sets None.
        /// </summary>
        private void NextStep(string strStep)
        {
            InflationStep step = (InflationStep)Enum.Parse(typeof(InflationStep), strStep);
            switch (step)
            {
                case InflationStep.Step1:
                    // Called when leaving Step1, before Step2 is shown.
                    ControllerAPI.OpenVinLAndVoutL();
                    CurrentStep = InflationStep.Step2;
                    break;
                case InflationStep.Step2:
                    CurrentStep = InflationStep.Step3;
                    break;
                case InflationStep.Step3:
                    CurrentStep = InflationStep.Detecting;
                    _DetectionCancelTokenSource = new CancellationTokenSource();
                    AccumulatorDetection();
                    break;
                case InflationStep.Warning:
                    CurrentStep = InflationStep.Step1;
                    break;
                case InflationStep.Step4:
                    RaiseCloseRequest(true);
                    break;
                default:
                    CurrentStep = InflationStep.None;
                    break;
            }
        }

        /// <summary>
        /// Moves back one step only from Step2 or Step3; any other parsed name, such as "Step1",
        /// sets None.
        /// </summary>
        private void LastStep(string strStep)
        {
            InflationStep step = (InflationStep)Enum.Parse(typeof(InflationStep), strStep);
            switch (step)
            {
                case InflationStep.Step2:
                    CurrentStep = InflationStep.Step1;
                    break;
                case InflationStep.Step3:
                    CurrentStep = InflationStep.Step2;
                    break;
                default:
                    CurrentStep = InflationStep.None;
                    break;
            }
        }

        /// <summary>
        /// Cancelling ends a running detection loop before the window closes with true.
        /// </summary>
        public override void WindowClose()
        {
            _DetectionCancelTokenSource.Cancel();
            RaiseCloseRequest(true);
        }
    }
}
