/*
 * Manufacturer board settings held as plain properties with defaults: one class of features common
 * to all models and one of per-model limits in kPa, kPa per second, percent and seconds. The
 * classes carry only data, with no checks tying a value to its lower and upper bounds.
 */
using IXVOTRA.Common.Enum;
using Obdalio.Core;

namespace IXVOTRA.ConfigCenter.Config
{
    /// <summary>
    /// Features every control board model shares (manufacturer settings).
    /// </summary>
    public class CommonBoardFeatureConfig
    {
        /// <summary>
        /// Pressure medium the board works with; gas unless set otherwise.
        /// </summary>
        public PressureMedium Medium { get; set; } = PressureMedium.Gas;
        public bool CheckFrontDoorEnable { get; set; } = false;
        /// <summary>
        /// Lower and upper both default to 0, in the unit and pressure type given by the next two
        /// properties (kPa, gauge).
        /// </summary>
        public double NominalControlPressureLower { get; set; } = 0;
        public double NominalControlPressureUpper { get; set; } = 0;
        public PressureUnit NominalControlPressureUnit { get; set; } = PressureUnit.kPa;
        public PressureType NominalControlPressurePType { get; set; } = PressureType.G;
        /// <summary>
        /// Seconds, by its name; 30 unless set.
        /// </summary>
        public int FrontDoor_OpenWaitingTimeSeconds { get; set; } = 30;
        /// <summary>PWM duty of a DRV output in low-power state; 0.3 at least.</summary>
        public float DRVLowPowerPWM { get; set; } = 0.3f;
        public bool CPSAutoCheckEnable { get; set; } = false;
        public bool DeadBandSelfAdaptiveEnable { get; set; } = false;
        public bool ElectronicDecompressorShootThrough { get; set; } = false;
        /// <summary>
        /// Defaults to 0, like the nominal range above.
        /// </summary>
        public float PumpBlockingsCurrent { get; set; } = 0;
    }

    /// <summary>
    /// Limits of one board model; the per-model getters of MfrConfigManager set their own values
    /// over these.
    /// </summary>
    public class SpecialBoardFeatureConfig
    {
        /// <summary>
        /// Vent pressure may be set between 100 and 1000 kPa by default.
        /// </summary>
        public double VentPressureLower_KPa { get; set; } = 100;
        public double VentPressureUpper_KPa { get; set; } = 1000;
        public double VentRateLower_KPaPreSecond { get; set; } = 0.01;
        public double VentRateUpper_KPaPreSecond { get; set; } = 5000;
        public double ControlRateLower_kPaPreSecond { get; set; } = 0.01;
        public double ControlRateUpper_kPaPreSecond { get; set; } = 5000;
        /// <summary>
        /// By default fast mode holds within 0.05 percent for 1 second and standard mode within the
        /// tighter 0.005 percent for 2 seconds; both sit inside the 0.001 to 1 percent and 1 to 60
        /// second ranges below.
        /// </summary>
        public double FastModeStabilityInPercent { get; set; } = 0.05;
        public int FastModeStabilitySeconds { get; set; } = 1;
        public double StandardModeStabilityInPercent { get; set; } = 0.005;
        public int StandardModeStablilitySeconds { get; set; } = 2;
        public double StabilityInPercentLower { get; set; } = 0.001;
        public double StabilityInPercentUpper { get; set; } = 1;
        public double StabilityValueInSingleSideLower_kPa { get; set; } = 0;
        public double StabilityValueInSingleSideUpper_kPa { get; set; } = 1000;
        public int StabilitySecondLower { get; set; } = 1;
        public int StabilitySecondUpper { get; set; } = 60;
        /// <summary>
        /// Absolute pressure, 0 to 900 kPa; the supply source limits that follow carry no absolute
        /// or gauge marker.
        /// </summary>
        public double PressureSupplyAbility_Lower_kPa_Abs { get; set; } = 0;
        public double PressureSupplyAbility_Upper_kPa_Abs { get; set; } = 900;
        public double SupplySourceUpperLimit_kPa { get; set; } = 600;
        public double SupplySourceTestUpperLimit_kPa { get; set; } = 10000;
    }
}
