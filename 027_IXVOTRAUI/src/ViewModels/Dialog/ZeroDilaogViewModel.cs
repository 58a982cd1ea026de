/*
 * Requests a vent, waits until the controller allows a manual zero, then zeroes and closes the
 * dialog with the outcome. A background loop polls about every 500 ms. Confirm ends it at once
 * with true, a control module zero reset is sent once at 50 s, and the dialog closes with false at
 * 60 s. Zeroing needs two passes: first an Idle status with the manual zero condition met, then,
 * after a further 1 s wait, the condition met again. At that point the result of SetZero closes
 * the dialog.
 */
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.NngClient.API;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels.Dialog
{
    public class ZeroDilaogViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// Signalled by Confirm; the loop's timed waits serve as both its poll delay and its cancel
        /// check.
        /// </summary>
        System.Threading.ManualResetEvent manualResetEvent = new System.Threading.ManualResetEvent(false);
        public ICommand ConfirmCommand { get; private set; }

        public ZeroDilaogViewModel()
        {
            ConfirmCommand = new RelayCommand(Confirm);
            ZeroClearProcess();
        }

        /// <summary>
        /// 泄压后清零
        /// </summary>
        private void ZeroClearProcess()
        {
            //泄压
            ControllerAPI.SetVent();
            _ = Task.Run(() =>
            {
                var startTick = Environment.TickCount64;
                var condition1match = false;
                var zeroReset = false;
                while (true)
                {
                    // WaitOne returns true as soon as Confirm sets the event, otherwise false
                    // after 500 ms.
                    if (manualResetEvent.WaitOne(500))
                    {
                        ExitForm(true);
                        return;
                    }
                    // For example, if zeroing has not happened by 50 s, the reset is sent once and
                    // the loop keeps polling for the remaining 10 s.
                    if (!zeroReset && (Environment.TickCount64 - startTick >= 50 * 1000))
                    {
                        zeroReset = true;
                        ControllerAPI.SetResetCtrlModuleZero();
                    }
                    if (Environment.TickCount64 - startTick >= 60 * 1000)
                    {
                        ExitForm(false);
                        return;
                    }

                    if (!condition1match)
                    {
                        var nngLiveData = ControllerAPI.GetNngLiveData();
                        if (nngLiveData.ControlStatus == IXVOTRA.Common.Enum.ControllerRunningStatus.Idle //空闲状态
                            && ControllerAPI.GetIsManaualZeroConditionMatched()) //满足手动清零条件
                        {
                            // Once set the flag stays true, so later iterations skip the Idle
                            // check and only retest the zero condition.
                            condition1match = true;
                            //等待流量计回零
                            if (manualResetEvent.WaitOne(1000))
                            {
                                ExitForm(true);
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (ControllerAPI.GetIsManaualZeroConditionMatched()) //再次满足手动清零条件
                        {
                            var zeroResult = ControllerAPI.SetZero();
                            ExitForm(zeroResult);
                            return;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Every exit path sends another vent request before raising the close request, then
        /// disposes the event the loop waits on.
        /// </summary>
        private void ExitForm(bool result)
        {
            ControllerAPI.SetVent();
            this.RaiseCloseRequest(result);
            manualResetEvent.Dispose();
        }

        private void Confirm()
        {
            manualResetEvent.Set();
        }

    }

}
