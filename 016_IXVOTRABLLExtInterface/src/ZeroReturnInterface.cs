/*
 * Drives one digital output through a zero-return cycle, reading and writing the pin only through
 * two delegates supplied by the caller. Each Execute call checks the controller's status. If the
 * controller is Running and the running mode reports itself active, the output is switched on. A
 * one-shot timer then switches it off after the holding time. When the controller leaves Running,
 * the cycle is reset and the output is switched off. ZeroReturnOption carries the pressure and
 * timing settings for a medium, with built-in defaults per medium.
 */
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.ExtInterface.Modes;
using IXVOTRA.Common.Enum;
using System;
using Obdalio.Core.Switch;

namespace IXVOTRA.BLL.ExtInterface
{
    /// <summary>
    /// Starts in manual mode with SwitchStatus.None, so no automatic cycle runs until
    /// SetRunningMode installs a zero-returner mode.
    /// </summary>
    [Obsolete]
    public class ZeroReturnInterface : DOInterface
    {
        /// <summary>
        /// 디지털 출력 지속시간을 확인하는 도구
        /// </summary>
        private System.Threading.Timer _DurationTimer;

        /// <summary>
        /// Zero-Returner가 동작중인지의 여부를 저장합니다.
        /// </summary>
        private bool _IsZeroReturnerRunning = false;

        /// <summary>
        /// Both delegates receive this interface as their first argument, so one pair of functions
        /// can serve several pins.
        /// </summary>
        private Func<IOInterface, bool> GetStatusFunc = null;
        private Func<IOInterface, bool, bool> SetStatusFunc = null;

        /// <param name="pin">
        /// 출력 핀 번호를 입력해주세요.
        /// </param>
        /// <param name="getStatusFunc">
        /// 출력 핀의 상태를 확인하는 <see cref="Func{TResult}"/>을 입력해주세요.
        /// </param>
        /// <param name="setStatusFunc">
        /// 출력 핀의 상태를 변경하는 <see cref="Func{TResult}"/>을 입력해주세요.
        /// </param>
        public ZeroReturnInterface(int pin, Func<IOInterface, bool> getStatusFunc, Func<IOInterface, bool, bool> setStatusFunc) : base(pin, "CPS", new ManualRunningMode(SwitchStatus.None))
        {
            SetStatusFunc = setStatusFunc;
            GetStatusFunc = getStatusFunc;
            // Built with only a callback, the timer has no due time and stays idle until Execute
            // arms it.
            _DurationTimer = new System.Threading.Timer(OutputDurationTimer_Tick);
        }

        /// <summary>
        /// With no delegate supplied, the pin always reads as off.
        /// </summary>
        public override bool GetStatus()
        {
            if (GetStatusFunc != null)
                return GetStatusFunc(this);
            else
                return false;
        }

        /// <summary>
        /// Returns false without touching hardware when no setter delegate was given.
        /// </summary>
        public override bool SetStatus(bool isOn)
        {
            if (SetStatusFunc != null)
                return SetStatusFunc(this, isOn);
            else
                return false;
        }

        /// <summary>
        /// Only Manual and AutoZeroReturner modes are accepted; any other mode is refused with
        /// false and the current mode is kept.
        /// </summary>
        public override bool SetRunningMode(BaseRunningMode runningMode)
        {
            if (runningMode.Mode == ExtendInterfaceRunningMode.Manual ||
                runningMode.Mode == ExtendInterfaceRunningMode.AutoZeroReturner)
            {
                return base.SetRunningMode(runningMode);
            }
            else
                return false;
        }

        public override void Execute(BaseController controller)
        {
            if (!IsAutoExecute) // 자동 동작 검사
                return;

            // Execute does nothing unless the current mode object is a ZeroReturnerRunningMode,
            // because its Option supplies the holding time.
            if (RunningMode is ZeroReturnerRunningMode mode)
            {
                ControllerRunningStatus controllerState = controller.Status;
                if (_IsZeroReturnerRunning) // Zero-Reutrner가 구동중일 때,
                {
                    if (controllerState != ControllerRunningStatus.Running) // 측정 중이 아닐 경우,
                    {
                        _IsZeroReturnerRunning = false;
                        // Passing -1 for both due time and period disarms the timer, so a pending
                        // tick cannot switch the output off later.
                        _DurationTimer.Change(-1, -1);
                        SetStatus(false);
                    }
                }
                else if (controllerState == ControllerRunningStatus.Running) // Check Zero-Returner Running
                {
                    // The cycle starts only on the controller's Running state together with the
                    // mode's own IsActive check; otherwise the next Execute call tries again.
                    if (RunningMode.IsActive(controller))
                    {
                        _IsZeroReturnerRunning = true;
                        SetStatus(true);
                        // A period of -1 makes this a single tick, for example 120 seconds becomes
                        // a due time of 120000 ms.
                        _DurationTimer.Change(mode.Option.OpenedHoldingTimeSeconds * 1000, -1);
                    }
                }
            }
        }

        /// <summary>
        /// <see cref="ZeroReturnOption.OpenedHoldingTimeSeconds"/>이 지나면 출력을 중지합니다.
        /// </summary>
        /// <param name="state">빈 값이 입력됨</param>
        private void OutputDurationTimer_Tick(object state)
        {
            // Runs on a timer thread and leaves _IsZeroReturnerRunning true, so the output is not
            // raised again until the controller has left Running once.
            SetStatus(false);
        }
    }

    [Obsolete]
    public class ZeroReturnOption
    {
        /// <summary>
        /// Zero reurn을 명령할 Pressure
        /// </summary>
        public double OpenedLimitPressurekPa { get; private set; }

        /// <summary>
        /// 출력을 유지하는 지속시간
        /// </summary>
        public int OpenedHoldingTimeSeconds { get; private set; }

        /// <summary>
        /// 압력 변화율 계산 시간
        /// </summary>
        public int PressureChangeRateCalcTimeSeconds { get; private set; }

        /// <summary>
        /// 압력 변화율의 제한
        /// </summary>
        public double PressureChangeRateLimit_kPaPerSecond { get; private set; }

        /// <summary>
        /// 매질의 종류
        /// </summary>
        public PressureMedium Medium { get; private set; }


        /// <summary>
        /// The parameter order differs from the assignment order below, so callers must match by
        /// parameter position.
        /// </summary>
        public ZeroReturnOption(PressureMedium medium,
                                     double openedLimitPressurekPa,
                                     int openedHoldingTimeSeconds,
                                     int pressureChangeRateCalcTimeSeconds,
                                     double pressureChangeRateLimit_kPaPerSecond)
        {
            Medium = medium;
            OpenedLimitPressurekPa = openedLimitPressurekPa;
            OpenedHoldingTimeSeconds = openedHoldingTimeSeconds;
            PressureChangeRateLimit_kPaPerSecond = pressureChangeRateLimit_kPaPerSecond;
            PressureChangeRateCalcTimeSeconds = pressureChangeRateCalcTimeSeconds;
        }

        /// <summary>
        /// Liquid defaults leave both rate settings at zero. Every other medium gets 60 kPa, 1 kPa
        /// per second over 3 seconds, and both media hold the output for 120 seconds.
        /// </summary>
        private ZeroReturnOption(PressureMedium medium)
        {
            Medium = medium;
            if (medium == PressureMedium.Liquid)
            {
                OpenedLimitPressurekPa = 500;
                OpenedHoldingTimeSeconds = 120;
            }
            else
            {
                OpenedLimitPressurekPa = 60;
                OpenedHoldingTimeSeconds = 120;
                PressureChangeRateLimit_kPaPerSecond = 1;
                PressureChangeRateCalcTimeSeconds = 3;
            }
        }

        /// <summary>
        /// 기본 Zero Returner 설정
        /// </summary>
        /// <param name="medium">매질의 종류를 나타냅니다.</param>
        public static ZeroReturnOption GetDefaultOption(PressureMedium medium)
        {
            // Returns a fresh instance on each call, so callers cannot share or alter a common
            // default.
            return new ZeroReturnOption(medium);
        }
    }
}
