using System;
using System.Linq;
using Obdalio.Platform.Aaeon;

namespace IXVOTRA.Platform
{
    /// <summary>
    /// The extension interface as far as the host board sees it: CPS presence and the DRV outputs'
    /// low-power setting and switch-off condition.
    /// </summary>
    public static class InterfaceManager
    {
        /// <summary>
        /// DIO input that reads high while a CPS is plugged into the extension interface.
        /// </summary>
        const int CPSDetectLine = 0;

        /// <summary>
        /// Duty ratio (0-1) a DRV output holds in low-power mode.
        /// </summary>
        public static float DrvLowpowerPWM { get; set; }

        /// <summary>
        /// Asked by IsDrvOff; a handler returns true when the DRV output should go off.
        /// </summary>
        public static event Func<bool> IsDrvOffEvent;

        public static bool IsCPSOnline() => Dio.GetInput(CPSDetectLine);

        /// <summary>
        /// True when any IsDrvOffEvent handler asks for the DRV output to go off.
        /// </summary>
        public static bool IsDrvOff()
        {
            return IsDrvOffEvent?.GetInvocationList().Cast<Func<bool>>().Any(handler => handler()) ?? false;
        }
    }
}
