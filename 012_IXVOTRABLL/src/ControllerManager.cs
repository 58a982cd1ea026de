/*
 * Builds the controller object for the attached control board and runs a background loop that
 * rebuilds it after the board drops off or starts a firmware upgrade. GetController powers the
 * board, polls its versions and picks a liquid or gas controller from the reported category. The
 * watcher loop waits on a shared manual-reset event that the status-change handler sets. When the
 * board answers again, the loop tears down the old controller and has Program build a new one.
 */
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Gas;
using IXVOTRA.BLL.Controller.Liquid;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.BLL.Gas;
using IXVOTRA.BLL.Liquid;
using IXVOTRA.BLL.NngService;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.Platform;
using System;
using System.Threading;
using Obdalio.Core;
using Obdalio.Log;

namespace IXVOTRA.BLL
{
    public class ControllerManager
    {
        /// <summary>
        /// Manual-reset, so once set it stays signalled across loop passes. Only a successful
        /// reconnection resets it, so the loop keeps probing each pass while the board is away.
        /// </summary>
        private static ManualResetEvent s_CtrolBoardReconnectionEvent = new ManualResetEvent(false);
        /// <summary>
        /// Paces the watcher: after each probe the loop waits on this event for up to two seconds.
        /// </summary>
        private static AutoResetEvent s_StatusWatcherIntervalEvent = new AutoResetEvent(false);

        public static BaseController GetController()
        {
            PlatformManager.PowerOnController();

            XVersion controlBoardVersion = XVersion.Default;
            XHardwareVersion controlBoardHardVersion = XHardwareVersion.Default;
            string realmodel = string.Empty;
            string firmwareString = string.Empty;

            int ControlBoardRetryCount = 0;
            bool ControlBoardVersionValidate = false;

            // The post-increment allows at most five attempts, one second apart; after five
            // failures the loop ends with whatever the last GetVersions call left in the out
            // values.
            while (ControlBoardRetryCount++ < 5)
            {
                if (ControlBoard.GetVersions(out controlBoardVersion, out controlBoardHardVersion, out realmodel, out firmwareString))
                {
                    ControlBoardVersionValidate = true;
                    LogHelper.Info($"Controller board connected: {controlBoardVersion}, {controlBoardHardVersion}");
                    break;
                }

                Thread.Sleep(1000);
            }
            BaseController controller = null;
            // Either HPL category string selects the liquid controller; any other category gets
            // the gas controller.
            if (controlBoardVersion.Category.Contains("IXVOTRA-HPL") || controlBoardVersion.Category.Contains("APC-HPL"))
                controller = (new LiquidController(controlBoardVersion, controlBoardHardVersion));
            else
                controller = (new GasController(controlBoardVersion, controlBoardHardVersion));

            ControlBoardFeature.SetFirmwareMoreInfo(controller.Feature, realmodel, firmwareString);

            return controller;
        }

        public static void StartConnectionStatusWatcher()
        {
            int intervalMilliseconds = 2000;
            // Covers a board that is already down before the handler below is attached, so the
            // first pass probes at once instead of waiting for a status change.
            if (Program.Controller != null && Program.Controller.Board.ConnectionStatus < BoardConnectionStatus.Connected)
                s_CtrolBoardReconnectionEvent.Set();

            var task = new System.Threading.Tasks.Task(() =>
            {
                while (true)
                {
                    // Skips the probe only when the wait timed out and the board is connected and
                    // not upgrading. With no controller, the lifted comparisons against null are
                    // false, so the loop goes on to probe.
                    if (!s_CtrolBoardReconnectionEvent.WaitOne(1000) && (Program.Controller?.Board.ConnectionStatus >= BoardConnectionStatus.Connected && Program.Controller?.Board.ConnectionStatus != BoardConnectionStatus.FirmwareUpgrading))
                    {
                        continue;
                    }

                    bool checkResult = ControlBoard.CheckConnection(out _, out _);
                    if (checkResult)
                    {
                        if (Program.Controller != null)
                        {
                            // The front door and extension service are stopped before the
                            // controller they were started with is uninitialized;
                            // InitializeController then replaces Program.Controller.
                            FrontDoorManager.Instance.Uninitialize();
                            ExtendInterfaceService.Instance.Stop();
                            Program.Controller.UnInitialize();
                        }
                        Program.InitializeController(isFirstInitialization: false);
                        LogHelper.Fatal("Board Reconnection");
                        s_CtrolBoardReconnectionEvent.Reset();
                    }
                    s_StatusWatcherIntervalEvent.WaitOne(intervalMilliseconds);
                }
            });

            // Removing before adding keeps a single subscription if this method runs more than
            // once.
            ControlBoard.OnControlBoardConnectionStatusChanged -= ControlBoard_OnControlBoardConnectionStatusChanged;
            ControlBoard.OnControlBoardConnectionStatusChanged += ControlBoard_OnControlBoardConnectionStatusChanged;

            task.Start();
        }

        private static void ControlBoard_OnControlBoardConnectionStatusChanged(ControlBoard board, BoardConnectionStatus status)
        {
            if (status == BoardConnectionStatus.FirmwareUpgrading || status < BoardConnectionStatus.Connected)
            {
                s_CtrolBoardReconnectionEvent.Set();
            }
        }
    }
}
