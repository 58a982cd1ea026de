/*
 * Drives a load volume expander reset and closes the dialog when the controller reports it
 * finished. A background task requests the reset, retrying once if the call returns false. It then
 * waits 2 s, records a start tick and subscribes to live data. Each frame refreshes the pressure
 * texts. Until the LoadExpanderReset status is first seen, the handler waits and re-requests the
 * reset after 5 s. After that it closes with true at progress 100, and with false above 100 or
 * when the status changes.
 */
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using System;
using System.Threading;
using System.Threading.Tasks;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.ViewModels.Dialog
{
    public class LoadVolumeExpanderResetingDialogViewModel : WindowViewModelMainBase
    {
        private string _ExternalPV = string.Empty;

        public string ExternalPV
        {
            get { return _ExternalPV; }
            set { this.SetProperty(ref _ExternalPV, value); }
        }

        private string _InternalPV = string.Empty;

        public string InternalPV
        {
            get { return _InternalPV; }
            set { this.SetProperty(ref _InternalPV, value); }
        }

        /// <summary>
        /// Latched to true the first time a frame reports LoadExpanderReset and never cleared, so a
        /// later status change counts as failure, not as "not started yet".
        /// </summary>
        private bool startVirtualProcessTest = false;
        /// <summary>
        /// Set only after the 2 s power-on wait, so the 5 s window in ReceiveLiveData counts from
        /// then.
        /// </summary>
        private long startResetTick = 0;

        public LoadVolumeExpanderResetingDialogViewModel()
        {
            Task.Run(() =>
            {
                var resetResult = SystemAPI.LoadVolumeExpanderReset();
                if (!resetResult)
                {
                    resetResult = SystemAPI.LoadVolumeExpanderReset(); //retry reset
                }
                Thread.Sleep(2000); //wait for power on
                startResetTick = Environment.TickCount64;
                ControllerAPI.LiveDataReceived += ReceiveLiveData;
            });
        }

        private void ReceiveLiveData(LiveData liveData)
        {
            // Joins value text and unit text with a space, e.g. "1.5" and "bar" give "1.5 bar"; a
            // null part adds nothing but the space stays.
            this.ExternalPV = liveData?.ExtPM_PValueText + " " + liveData?.ExtPM_UnitText;
            this.InternalPV = liveData?.IPMH_PValueText + " " + liveData?.IPMH_UnitText;

            if (!startVirtualProcessTest && liveData.ControlStatus != ControllerRunningStatus.LoadExpanderReset && Environment.TickCount64 - startResetTick < 5000) //not start running yet, wait
            {
                // Blocks this handler call for a second before it returns.
                Thread.Sleep(1000); //wait for power on
            }
            else if (!startVirtualProcessTest && liveData.ControlStatus != ControllerRunningStatus.LoadExpanderReset && Environment.TickCount64 - startResetTick > 5000) //still not running, try to reset again
            {
                // Past 5000 ms, every frame without the reset status re-sends the reset and blocks
                // for a second. At exactly 5000 ms neither branch matches, and the frame falls to
                // the final branch, which does nothing until the status appears.
                SystemAPI.LoadVolumeExpanderReset();
                Thread.Sleep(1000); //wait for power on
            }
            else
            {
                if (!startVirtualProcessTest && liveData.ControlStatus == ControllerRunningStatus.LoadExpanderReset) //start running
                {
                    startVirtualProcessTest = true;
                }
                if (startVirtualProcessTest)
                {
                    if (liveData.ControlStatus == ControllerRunningStatus.LoadExpanderReset)
                    {
                        if (liveData.ControlExecutinngProgress == 100)
                        {
                            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                            this.RaiseCloseRequest(true);
                            return;
                        }
                        else if (liveData.ControlExecutinngProgress > 100) //超时停止了
                        {
                            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                            this.RaiseCloseRequest(false);
                            return;
                        }
                    }
                    else //设备状态不再为flush
                    {
                        ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                        this.RaiseCloseRequest(false);
                        return;
                    }
                }
            }
        }
    }
}
