using System;
using System.Collections.Generic;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Liquid;
using IXVOTRA.Common.Enum;
using Obdalio.Core;

namespace IXVOTRA.BLL.Controller
{
    /// <summary>
    /// The user's control settings: pressure type, range selection, rates, stability, setpoint limits,
    /// volume and medium. Callers edit a Clone and hand it to SetControlOption.
    /// </summary>
    public class ControlOption
    {
        public PressureType PressureType { get; set; } = PressureType.Gauge;
        public RangeSelectionMode RangeSelectionMode { get; set; } = RangeSelectionMode.Auto;
        public StabilityOption StabilityOption { get; set; } = new StabilityOption();
        public SlewRateOption ControlSlewRateOption { get; set; }
        public SlewRateOption VentSlewRateOption { get; set; }
        public SetpointLimits SetpointLimits { get; set; } = new SetpointLimits();
        public double AutoVentPressurekPa { get; set; } = 0;
        public float FixedATMPV_kPa_Abs { get; set; } = 101.325f;
        public VesselVolumeType VolumeType { get; set; } = VesselVolumeType.Adaption;
        public double VolumeML_Fixed { get; set; }
        public bool IsAutoZero { get; set; }
        public bool MuteControlEnable { get; set; }
        public ZeroPointControlStrategy ZeroPointCtrlStrategy { get; set; } = ZeroPointControlStrategy.VentToZero;
        public SetPointStrategy SetPointStrategy { get; set; }
        public ControlWorkingPattern ControllerMode { get; set; }
        public PressureMedium PressureMedium { get; set; }
        public ATMReferenceType ATMRefType { get; set; } = ATMReferenceType.InternalBMP;
        public bool VentConvertMeasure_Enable { get; set; }
        public int VentConvertMeasure_DwellSeconds { get; set; } = 10;
        public double OilZeroReturnerLimitPressurekPa { get; set; }
        public double WaterZeroReturnerLimitPressurekPa { get; set; }
        /// <summary>The zero-returner limit of the option's medium (oil or water).</summary>
        public double ZeroReturnerLimitPressurekPa => PressureMedium == PressureMedium.Oil ? OilZeroReturnerLimitPressurekPa : WaterZeroReturnerLimitPressurekPa;
        public GasLiquidSeparatorOption GasLiquidSeparatorOption { get; set; } = new GasLiquidSeparatorOption();
        public List<string> AuxiliaryInfo { get; set; } = new List<string>();

        public ControlOption(ControlBoardFeature feature)
        {
            ControlSlewRateOption = new SlewRateOption(feature.SlewRatekPaPerSecond_Max);
            VentSlewRateOption = new SlewRateOption(feature.SlewRatekPaPerSecond_Max);
            PressureMedium = feature.Medium;
        }

        /// <summary>A deep copy: the nested options are copied too.</summary>
        public ControlOption Clone()
        {
            var copy = (ControlOption)MemberwiseClone();
            copy.StabilityOption = StabilityOption.Clone();
            copy.ControlSlewRateOption = ControlSlewRateOption.Clone();
            copy.VentSlewRateOption = VentSlewRateOption.Clone();
            copy.SetpointLimits = SetpointLimits.Clone();
            copy.GasLiquidSeparatorOption = new GasLiquidSeparatorOption { Enable = GasLiquidSeparatorOption.Enable };
            copy.AuxiliaryInfo = new List<string>(AuxiliaryInfo ?? new List<string>());
            return copy;
        }
    }

    public class GasLiquidSeparatorOption
    {
        public bool Enable { get; set; }
    }

    /// <summary>
    /// A slew rate in kPa/s: the maximum the board allows, or a custom rate. Options compare by value.
    /// </summary>
    public class SlewRateOption
    {
        public bool MaxRateEnable { get; set; } = true;
        public double CustomSlewRate_kPa_sec { get; set; }
        public double MaxSlewRate_kPa_sec { get; set; }

        public SlewRateOption() : this(new ControlBoardFeature().SlewRatekPaPerSecond_Max) { }

        public SlewRateOption(double maxSlewRate_kPa_sec)
        {
            MaxSlewRate_kPa_sec = maxSlewRate_kPa_sec;
            CustomSlewRate_kPa_sec = maxSlewRate_kPa_sec;
        }

        public void Set(bool maxRateEnable, double customSlewRate_kPa_sec)
        {
            MaxRateEnable = maxRateEnable;
            CustomSlewRate_kPa_sec = customSlewRate_kPa_sec;
        }

        /// <summary>The rate the host works with: the maximum when enabled, else the custom rate.</summary>
        public double SlewRate_kPa_sec_ForInternalCalc => MaxRateEnable ? MaxSlewRate_kPa_sec : CustomSlewRate_kPa_sec;

        /// <summary>The rate sent to the board: as for the host, never above the maximum.</summary>
        public double SlewRate_kPa_sec_ForControlCommand => Math.Min(SlewRate_kPa_sec_ForInternalCalc, MaxSlewRate_kPa_sec);

        public SlewRateOption Clone() => (SlewRateOption)MemberwiseClone();

        public override bool Equals(object obj) => obj is SlewRateOption o && o.MaxRateEnable == MaxRateEnable
            && o.CustomSlewRate_kPa_sec.Equals(CustomSlewRate_kPa_sec) && o.MaxSlewRate_kPa_sec.Equals(MaxSlewRate_kPa_sec);
        public override int GetHashCode() => MaxRateEnable.GetHashCode() ^ CustomSlewRate_kPa_sec.GetHashCode() ^ MaxSlewRate_kPa_sec.GetHashCode();
        public static bool operator ==(SlewRateOption a, SlewRateOption b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(SlewRateOption a, SlewRateOption b) => !(a == b);
    }

    /// <summary>
    /// Stability band: a single-sided value in kPa, or a percentage of the range span, held for a time.
    /// </summary>
    public class StabilityOption
    {
        public bool IsStabilityValueInPercent { get; set; } = true;
        public double StablilityToleranceByFSPercent { get; set; } = 0.005;
        public double StablilityValuekPaInSingleSide { get; set; } = 0.01;
        public int StabilityTimeSeconds { get; set; } = 2;

        /// <summary>The single-sided band in kPa for a range of span_kPa.</summary>
        public double GetStabilityValuekPaInSingleSide(double span_kPa)
            => IsStabilityValueInPercent ? Math.Abs(span_kPa) * StablilityToleranceByFSPercent / 100.0 : StablilityValuekPaInSingleSide;

        public StabilityOption Clone() => (StabilityOption)MemberwiseClone();
    }
}
