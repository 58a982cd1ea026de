/*
 * Waits for the controller to finish a gas exhaust run and closes the dialog with the outcome. A
 * background task waits 500 ms, records a start tick and subscribes to live data, and each frame
 * then decides. A user cancel, a 40 s timeout or any status other than GasExhaust closes with
 * false, and progress of exactly 100 closes with true.
 */
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels.Dialog
{
    public class GasExhaustViewModel : WindowViewModelMainBase
    {
        public ICommand ConfirmCommand { get; private set; }
        /// <summary>
        /// Set to true only when the dialog closes because Confirm requested cancellation, so a
        /// holder of this view model can tell a user cancel from a failed run.
        /// </summary>
        public bool IsCancel = false;
        private long runningTime = 0;
        private System.Threading.CancellationTokenSource _CancelTokenSource = new System.Threading.CancellationTokenSource();

        public GasExhaustViewModel()
        {
            ConfirmCommand = new RelayCommand(Confirm);

            _ = Task.Run(() =>
            {
                Thread.Sleep(500);
                // The tick is stored before the handler is attached, so the 40 s limit of the
                // first frame already counts from here.
                runningTime = Environment.TickCount64;
                // Removing before adding keeps a single copy of this instance's handler on the
                // event.
                ControllerAPI.LiveDataReceived -= ControllerAPI_LiveDataReceived;
                ControllerAPI.LiveDataReceived += ControllerAPI_LiveDataReceived;
            });
        }

        private void ControllerAPI_LiveDataReceived(LiveData liveData)
        {
            // Confirm only flags the token; the dialog actually closes here, on the first live
            // data frame after the request.
            if (_CancelTokenSource.IsCancellationRequested)
            {
                IsCancel = true;
                CloseDialog(false);
                _CancelTokenSource.Dispose();
                return;
            }
            //40秒后未执行完则判为失败
            if ((Environment.TickCount64 - runningTime) > 40 * 1000)
            {
                ControllerAPI.SetMeasure(false, true);
                CloseDialog(false);
                return;
            }

            // While the status stays GasExhaust and progress is below 100, the method returns
            // without closing and waits for the next frame.
            if (liveData.ControlStatus == IXVOTRA.Common.Enum.ControllerRunningStatus.GasExhaust)
            {
                if (liveData.ControlExecutinngProgress == 100)
                {
                    this.CloseDialog(true);
                    return;
                }
                else if (liveData.ControlExecutinngProgress > 100)
                {
                    this.CloseDialog(false);
                    return;
                }
            }
            else
            {
                this.CloseDialog(false);
                return;
            }
        }

        private void CloseDialog(bool result)
        {
            // Detaching first means later frames no longer reach this handler after the close
            // request.
            ControllerAPI.LiveDataReceived -= ControllerAPI_LiveDataReceived;
            this.RaiseCloseRequest(result);
        }

        private void Confirm()
        {
            _CancelTokenSource.Cancel();
        }
    }
}
