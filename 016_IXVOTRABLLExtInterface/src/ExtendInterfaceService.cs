/*
 * Keeps one shared table of digital outputs keyed by name, filled at construction with manual-mode
 * defaults and replaceable entry by entry through RegisterInterface. Start stores the controller
 * and creates a timer that calls ExecuteAll every 200 ms. Stop disposes the timer and clears the
 * controller, and Start must run again before passes resume. Each pass is skipped when there is no
 * controller, when the service is suspended, or while an earlier pass is still running. When the
 * platform reports the drive lines off, the pass forces the DRV outputs off instead of running
 * their modes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.ExtInterface.Modes;
using IXVOTRA.Platform;
using Obdalio.Core.Switch;
using Obdalio.Log;

namespace IXVOTRA.BLL.ExtInterface
{
    /// <summary>
    /// The extension interface outputs by name (CPS, DRV1, DRV2, DO1-DO3) and the loop that executes their
    /// running modes every 200 ms against the controller.
    /// </summary>
    public class ExtendInterfaceService
    {
        public const int ExecuteIntervalMilliseconds = 200;
        public static ExtendInterfaceService Instance { get; } = new ExtendInterfaceService();

        Timer _Timer;
        BaseController _Controller;
        /// <summary>
        /// Set to 1 through Interlocked.Exchange while a pass runs, so an overlapping timer
        /// callback returns at once instead of running a second pass.
        /// </summary>
        int _Executing;
        bool _CPSAutomaticCheckingEnable;

        public Dictionary<string, DOInterface> DOs { get; } = new Dictionary<string, DOInterface>();
        public DOInterface CPSInterface => DOs[nameof(ExtendInterfaceIOName.CPS)];
        public DOInterface DRV1 => DOs[nameof(ExtendInterfaceIOName.DRV1)];
        public bool IsSuspend { get; private set; }

        public event Action<bool> OnCPSAutomaticCheckingEnableChangedEvent;
        public bool CPSAutomaticCheckingEnable
        {
            get => _CPSAutomaticCheckingEnable;
            set
            {
                // No event is raised when the value does not change.
                if (_CPSAutomaticCheckingEnable == value) return;
                _CPSAutomaticCheckingEnable = value;
                OnCPSAutomaticCheckingEnableChangedEvent?.Invoke(value);
            }
        }

        /// <summary>Host lines: 0 is the controller power line, DRV1, DRV2, DO1-DO3 follow; CPS has none.</summary>
        ExtendInterfaceService()
        {
            // CPS gets line -1; every other output uses its enum value as its host line.
            foreach (ExtendInterfaceIOName name in Enum.GetValues(typeof(ExtendInterfaceIOName)))
                DOs[name.ToString()] = new DOInterface(name == ExtendInterfaceIOName.CPS ? -1 : (int)name, name.ToString(), new ManualRunningMode(SwitchStatus.None));
        }

        /// <summary>Puts io in place of the output of the same name.</summary>
        public void RegisterInterface(DOInterface io) => DOs[io.Name] = io;

        public bool SetDORunningMode(string name, BaseRunningMode runningMode)
            => DOs.TryGetValue(name, out var io) && io.SetRunningMode(runningMode);

        public void Start(BaseController controller)
        {
            _Controller = controller;
            IsSuspend = false;
            // ??= keeps an existing timer, so a repeated Start only swaps the controller.
            _Timer ??= new Timer(_ => ExecuteAll(), null, ExecuteIntervalMilliseconds, ExecuteIntervalMilliseconds);
        }

        public void Stop()
        {
            _Timer?.Dispose();
            _Timer = null;
            _Controller = null;
        }

        public void Suspend() => IsSuspend = true;
        public void Resume() => IsSuspend = false;

        /// <summary>One pass: DRV outputs go off while the platform asks for it, the others follow their modes.</summary>
        public void ExecuteAll()
        {
            var controller = _Controller;
            if (controller == null || IsSuspend || Interlocked.Exchange(ref _Executing, 1) == 1)
                return;
            try
            {
                bool drvOff = InterfaceManager.IsDrvOff();
                // Iterates a snapshot of the values, so replacing an entry in DOs during a pass
                // does not disturb the loop.
                foreach (var io in new List<DOInterface>(DOs.Values))
                {
                    if (drvOff && io.Name.StartsWith("DRV"))
                    {
                        // The output is switched only when it is on, so no command is repeated on
                        // every pass.
                        if (io.IsOn) io.SetStatus(false);
                        continue;
                    }
                    io.Execute(controller);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            finally
            {
                // Reset in finally, so an exception does not block all later passes.
                _Executing = 0;
            }
        }
    }
}
