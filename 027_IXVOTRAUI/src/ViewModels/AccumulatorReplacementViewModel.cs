/*
 * Drives a two-step accumulator replacement dialog. On construction it calls
 * ControllerAPI.SetExhaust and subscribes to ControllerAPI.LiveDataReceived, tracking controller
 * status and progress while IsInProgress is true. Progress of exactly 100 under the
 * ReleasePressure status ends that phase and unsubscribes. A value over 100 is treated as failure:
 * it is shown in a dialog and the window closes with false. NextStep moves the view to Step2,
 * StartTest closes with true, and WindowClose's behaviour depends on IsInProgress.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.Views;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    public class AccumulatorReplacementViewModel : WindowViewModelMainBase
    {
        public IRelayCommand NextStepCommand { get; private set; }
        public IRelayCommand StartTestCommand { get; private set; }

        private bool _IsInProgress;
        /// <summary>
        /// 正在进行中
        /// </summary>
        public bool IsInProgress
        {
            get => _IsInProgress;
            set => SetProperty(ref _IsInProgress, value);
        }

        private OperatingStep _CurrentStep = OperatingStep.Step1;
        /// <summary>
        /// 当前重启的步骤
        /// </summary>
        public OperatingStep CurrentStep
        {
            get => _CurrentStep;
            set => SetProperty(ref _CurrentStep, value);
        }

        /// <summary> 控制模块的状态 </summary>
        private ControllerRunningStatus _ControlStatus;
        /// <summary>
        /// 控制模块的状态
        /// </summary>
        public ControllerRunningStatus ControlStatus
        {
            get => _ControlStatus;
            set => SetProperty(ref _ControlStatus, value);
        }

        /// <summary> 控制器正在执行的进度值 </summary>
        private int _ControlExecutinngProgress;

        /// <summary>
        /// 控制器正在执行的进度值
        /// </summary>
        public int ControlExecutinngProgress
        {
            get => _ControlExecutinngProgress;
            set => SetProperty(ref _ControlExecutinngProgress, value);
        }

        public AccumulatorReplacementViewModel()
        {
            NextStepCommand = new RelayCommand(NextStep);
            StartTestCommand = new RelayCommand(StartTest);
            Start();
        }

        /// <summary>
        /// Lets the completion handling run once, even if another sample arrives before the handler
        /// has been removed.
        /// </summary>
        private bool isFirst = true;
        private void ReceiveLiveData(LiveData liveData)
        {
            // Status is copied from every sample, but progress only while the status is
            // ReleasePressure. Under any other status the last progress value stays.
            ControlStatus = liveData.ControlStatus;
            if (ControlStatus == ControllerRunningStatus.ReleasePressure)
                ControlExecutinngProgress = liveData.ControlExecutinngProgress;
            // Example: under ReleasePressure, progress 60 only updates the bar, 100 completes, and
            // 101 or more fails. Values below 100 never enter this block.
            if (isFirst && ControlStatus == ControllerRunningStatus.ReleasePressure && ControlExecutinngProgress >= 100)
            {
                // Dispatcher.Invoke runs the block synchronously on the application's UI thread,
                // which the dialog and close request below need.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (ControlExecutinngProgress == 100)
                    {
                        isFirst = false;
                        IsInProgress = false;
                        // Unsubscribing stops further updates once the release completes. isFirst
                        // also blocks this branch for any sample handled after this point.
                        ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                    }
                    else if (ControlExecutinngProgress > 100)
                    {
                        LanguageResource language = LanguageHelper.LanguageResource;
                        // StopTest removes the handler before the modal dialog is shown, so no
                        // further samples are processed while it is open.
                        StopTest();
                        isFirst = false;
                        InformationDialog dialog = new InformationDialog(language["LAN_Tip"], language["LAN_Failed"], false);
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
            // Subscribing after SetExhaust means samples are handled only once the exhaust command
            // has been sent.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }
        private void StopTest()
        {
            // The handler is removed and progress reset, so the window stops reacting to live data
            // after this call.
            ControllerAPI.SetMeasure(false, true);
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            ControlExecutinngProgress = 0;
        }
        private void NextStep()
        {
            CurrentStep = OperatingStep.Step2;
        }

        private void StartTest()
        {
            RaiseCloseRequest(true);
        }

        /// <summary>
        /// 关闭对话框之前的处理方法
        /// </summary>
        public override void WindowClose()
        {
            // While the release is still running, closing stops it and closes with false without
            // asking. Once it has finished, the user must confirm before the window closes with
            // false, and answering No keeps it open.
            if (IsInProgress)
            {
                StopTest();
                RaiseCloseRequest(false);
            }
            else
            {
                var language = LanguageHelper.LanguageResource;
                QuestionDialog dialog = new QuestionDialog(language["Tip"], language["LAN_ConfirmToStopAccumulatorReplacement"], language["LAN_Yes"], language["LAN_No"]);
                if (dialog.ShowDialog().Value)
                {
                    RaiseCloseRequest(false);
                }
            }
        }

        /// <summary>
        /// 步骤枚举
        /// </summary>
        public enum OperatingStep
        {
            /// <summary>
            /// CurrentStep starts at Step1 and NextStep only ever sets Step2. None is not assigned
            /// here.
            /// </summary>
            None = 0,
            /// <summary> 蓄能器更换步骤1 </summary>
            Step1 = 1,
            /// <summary> 蓄能器更换步骤2 </summary>
            Step2 = 2
        }
    }
}
