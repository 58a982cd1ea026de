/*
 * Runs the auxiliary aspiration procedure. Start asks SystemAPI to begin auxiliary liquid suction,
 * and a background task polls the result, reporting progress and then a finish or failure dialog.
 * IsInProgress, ControlExecutinngProgress and the cancellation source are shared by the commands,
 * the polling task and the navigation overrides. Stopping or leaving while the procedure runs
 * needs the user's confirmation, which cancels polling and calls ControllerAPI.SetMeasure(false,
 * true). Leaving when idle sends that call and navigates without asking.
 */
using IXVOTRA.NngComm.BusinessModel.Controller;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.MasterStyle;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class AuxiliaryAspirationViewModel : WindowViewModelMainBase
    {
        private bool _IsInProgress;
        /// <summary>
        /// 正在进行中
        /// </summary>
        public bool IsInProgress
        {
            get => _IsInProgress;
            set => SetProperty(ref _IsInProgress, value);
        }

        /// <summary>
        /// 执行前抽气的命令
        /// </summary>
        public ICommand StartCommand { get; private set; }
        /// <summary>
        /// 停止前抽气的命令
        /// </summary>
        public ICommand StopCommand { get; private set; }

        /// <summary>
        /// Replaced on every Start. The polling loop reads this field on each pass and ends once it
        /// is cancelled.
        /// </summary>
        CancellationTokenSource _DetectionCancelTokenSource = new CancellationTokenSource();

        private int _ControlExecutinngProgress = 0;
        /// <summary>
        /// 控制器执行的进度
        /// </summary>
        public int ControlExecutinngProgress
        {
            get => _ControlExecutinngProgress;
            set => SetProperty(ref _ControlExecutinngProgress, value);
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        public AuxiliaryAspirationViewModel() :base()
        {
            StartCommand = new RelayCommand(Start);
            StopCommand = new RelayCommand(Stop);
        }

        private void Start()
        {
            IsInProgress = true;
            ControlExecutinngProgress = 0;
            // A fresh source is needed because one cancelled by an earlier stop or finish stays
            // cancelled and would end the new loop at once.
            _DetectionCancelTokenSource = new CancellationTokenSource();
            DetectionProcess();
        }

        private void Stop()
        {
            StopTest();
        }

        /// <summary>
        /// Returns the user's answer so GoBack and GoHomepage navigate only after a confirmed stop.
        /// Answering No leaves both the procedure and the polling untouched.
        /// </summary>
        private bool StopTest()
        {
            var language = LanguageHelper.LanguageResource;
            QuestionDialog dialog = new QuestionDialog(language["LAN_AuxiliaryAspiration"], language["LAN_AuxiliaryAspirationStopTip"]);
            bool result = dialog.ShowDialog().Value;
            if (result)
            {
                _DetectionCancelTokenSource.Cancel();
                IsInProgress = false;
                ControllerAPI.SetMeasure(false, true);
                ControlExecutinngProgress = 0;
            }
            return result;
        }

        /// <summary>
        /// 检测流程
        /// </summary>
        private void DetectionProcess()
        {
            SystemAPI.AuxiliaryLiquidSuction();
            Task.Run(() =>
            {
                // Waits one second after the suction request before the first poll, then reads the
                // result every 100 ms.
                Thread.Sleep(1000);
                while(true)
                {
                    Thread.Sleep(100);
                    // Checked before each poll; cancellation is the loop's only exit.
                    if (_DetectionCancelTokenSource.IsCancellationRequested) return;
                    // Invoke is synchronous, so while a finish or failure dialog is open on the UI
                    // thread, the background loop is blocked and cannot poll again.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        NngAuxiliaryLiquidSuctionResut result = SystemAPI.GetAuxiliaryLiquidSuctionResut();
                        if (result.IsFinish)
                        {
                            var language = LanguageHelper.LanguageResource;
                            if (result.IsSuccess)
                            {
                                // The IsInProgress check limits the dialog to one showing. After
                                // it closes, IsInProgress is false and the source is cancelled, so
                                // the loop ends at its next check.
                                if (IsInProgress)
                                {
                                    InformationDialog dialog = new InformationDialog(language["LAN_AuxiliaryAspiration"], language["LAN_AuxiliaryAspirationFinishTip"]);
                                    dialog.ShowDialog();
                                    IsInProgress = false;
                                    _DetectionCancelTokenSource.Cancel();
                                }
                                ControlExecutinngProgress = 100;
                            }
                            else
                            {
                                if (IsInProgress)
                                {
                                    // On failure the error message is shown, and the bar falls
                                    // back to 0 instead of 100.
                                    InformationDialog dialog = new InformationDialog(language["LAN_AuxiliaryAspiration"], language["ErrorMessage_1001"],false);
                                    dialog.ShowDialog();
                                    IsInProgress = false;
                                    _DetectionCancelTokenSource.Cancel();
                                }
                                ControlExecutinngProgress = 0;
                            }
                        }
                        else
                        {
                            // Example: a result with IsFinish false and Progress 40 sets the bar
                            // to 40, but only while the procedure is marked in progress.
                            if(IsInProgress) ControlExecutinngProgress = result.Progress;
                        }
                    });
                }
            });
        }

        public override void GoBack()
        {
            if(IsInProgress)
            {
                if(StopTest())
                {
                    // StopTest has already sent this call; navigation happens only after the user
                    // confirmed stopping.
                    ControllerAPI.SetMeasure(false, true);
                    base.GoBack();
                }
            }
            else
            {
                // When idle, SetMeasure is still sent before leaving, and no question is asked.
                ControllerAPI.SetMeasure(false, true);
                base.GoBack();
            }
        }

        /// <summary>
        /// Follows the same rules as GoBack but ends on the home page.
        /// </summary>
        public override void GoHomepage()
        {
            if (IsInProgress)
            {
                if (StopTest())
                {
                    ControllerAPI.SetMeasure(false, true);
                    base.GoHomepage();
                }
            }
            else
            {
                ControllerAPI.SetMeasure(false, true);
                base.GoHomepage();
            }
        }
    }
}
