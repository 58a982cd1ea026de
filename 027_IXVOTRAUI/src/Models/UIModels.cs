/*
 * Display models for the settings, maintenance, unit, range and digit-editor screens, and
 * CommonData, which reads controller settings through the client APIs and converts them into these
 * types. Classes derived from ObservableObject notify bindings only for properties whose setters
 * call SetProperty; the other properties raise nothing when reassigned. On the conversion path, a
 * client record comes in, its rates go through SlewRate.From and the height gets a display text,
 * while the other parts are taken over as they are. A null reply from either API is replaced by an
 * empty client record before conversion.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel.Controller;

namespace IXVOTRA.UI
{
    /// <summary>A tile of a settings page.</summary>
    public class ShowSetting : ObservableObject
    {
        /// <summary>
        /// Only IsChecked goes through SetProperty and raises PropertyChanged.
        /// </summary>
        private bool _IsChecked;
        public string Name { get; set; }
        public string Icon { get; set; }
        public string CommandParameter { get; set; }
        public SettingPageCommand SettingPageCommand { get; set; }
        public bool IsChecked { get => _IsChecked; set => SetProperty(ref _IsChecked, value); }
    }

    public static class ShowSettingExtensions
    {
        /// <summary>
        /// Builds new ShowSetting objects with the five properties copied, so checking a tile in
        /// the copy leaves the source tiles unchanged; an empty list gives an empty copy, and a
        /// null list throws.
        /// </summary>
        public static ObservableCollection<ShowSetting> DeepClone(this ObservableCollection<ShowSetting> list)
        {
            return new ObservableCollection<ShowSetting>(list.Select(s => new ShowSetting
            {
                Name = s.Name, Icon = s.Icon, CommandParameter = s.CommandParameter, SettingPageCommand = s.SettingPageCommand, IsChecked = s.IsChecked
            }));
        }
    }

    /// <summary>A log or record file in a picker list.</summary>
    public class MaintenanceInformation : ObservableObject
    {
        private bool _IsChecked;
        /// <summary>
        /// No parameterless constructor is declared, so every item needs a name and a time when it
        /// is created; IconPath is set separately.
        /// </summary>
        public MaintenanceInformation(string name, DateTime time) { Name = name; Time = time; }
        public DateTime Time { get; set; }
        public string Name { get; set; }
        public string IconPath { get; set; }
        public bool IsChecked { get => _IsChecked; set => SetProperty(ref _IsChecked, value); }
    }

    public class ConfigFileInfo : ObservableObject
    {
        private bool _IsChecked;
        /// <summary>
        /// As with MaintenanceInformation, name and type must be given at construction; only
        /// IsChecked notifies.
        /// </summary>
        public ConfigFileInfo(string name, ConfigFileType type) { Name = name; Type = type; }
        public string Name { get; set; }
        public ConfigFileType Type { get; set; }
        public bool IsChecked { get => _IsChecked; set => SetProperty(ref _IsChecked, value); }
    }

    /// <summary>A unit in a unit picker.</summary>
    public class UnitDataInfo : ObservableObject
    {
        /// <summary>
        /// IsEnabled, IsCustom and the texts are plain properties; only IsChecked notifies.
        /// </summary>
        private bool _IsChecked;
        public int Id { get; set; }
        public string Unit { get; set; }
        public string Color { get; set; }
        public bool IsCustom { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsChecked { get => _IsChecked; set => SetProperty(ref _IsChecked, value); }
    }

    /// <summary>
    /// Stores a user-named unit with a Factor and the Id and name of its reference unit; this class
    /// applies no conversion itself.
    /// </summary>
    public class ApplicationCustomUnit
    {
        public string Name { get; set; }
        public double Factor { get; set; }
        public int RefUnitId { get; set; }
        public string RefUnitName { get; set; }
    }

    /// <summary>One digit of the home screen's fine-tune set-point editor.</summary>
    public class DigitalPressureAdjustInfo : ObservableObject
    {
        /// <summary>
        /// Value, IsDot, isVisible and IsSelected notify through SetProperty; Index and
        /// isEnableSelected are plain properties.
        /// </summary>
        private bool _IsSelected;
        private string _Value;
        private bool _isVisible, _IsDot;
        public int Index { get; set; }
        public bool isEnableSelected { get; set; }
        public string Value { get => _Value; set => SetProperty(ref _Value, value); }
        public bool IsDot { get => _IsDot; set => SetProperty(ref _IsDot, value); }
        public bool isVisible { get => _isVisible; set => SetProperty(ref _isVisible, value); }
        public bool IsSelected { get => _IsSelected; set => SetProperty(ref _IsSelected, value); }
    }

    /// <summary>A range in the range menus.</summary>
    public class RangeMenuItem : ObservableObject
    {
        /// <summary>
        /// Only IsChecked notifies; the texts, tags and icon paths do not.
        /// </summary>
        private bool _IsChecked;
        public string Unit { get; set; }
        public string Range { get; set; }
        public string RangeTag { get; set; }
        public string Tag { get; set; }
        public string CommandParameter { get; set; }
        public string IconSource { get; set; }
        public string IconSource2 { get; set; }
        public string SelectedIconSource { get; set; }
        public string SelectedIconSource2 { get; set; }
        public bool IsShowIcon2 { get; set; }
        public bool IsShowAutoRangeItem { get; set; }
        public bool IsChecked { get => _IsChecked; set => SetProperty(ref _IsChecked, value); }
    }

    /// <summary>A module and its ranges in the range menus.</summary>
    public class ModuleMenuItem
    {
        public BoardPMType PMType { get; set; }
        /// <summary>
        /// RangeList starts as an empty collection on a new item.
        /// </summary>
        public ObservableCollection<RangeMenuItem> RangeList { get; set; } = new ObservableCollection<RangeMenuItem>();
    }

    /// <summary>Gas circuit valves and readings as the maintenance screens show them.</summary>
    public class GasCircuitInfo : ObservableObject
    {
        /// <summary>
        /// Each flag and its ...Text string are separate notifying properties; setting one leaves
        /// the other as it was.
        /// </summary>
        private bool _V1, _V2, _V3, _V4, _V5, _V6, _IV, _VVent, _DRV1, _DRV2;
        private string _V1Text, _V2Text, _V3Text, _V4Text, _V5Text, _V6Text, _IVText, _VVentText, _DRV1Text, _DRV2Text;
        private string _VInText, _VOutText, _PumpText, _S1Text, _S2Text, _PMHText, _PMLText, _PMHUnitText, _PMLUnitText;
        private string _BaroText, _BaroUnit, _ExtModuleValueText, _ExtModuleUnitText;
        public bool V1 { get => _V1; set => SetProperty(ref _V1, value); }
        public bool V2 { get => _V2; set => SetProperty(ref _V2, value); }
        public bool V3 { get => _V3; set => SetProperty(ref _V3, value); }
        public bool V4 { get => _V4; set => SetProperty(ref _V4, value); }
        public bool V5 { get => _V5; set => SetProperty(ref _V5, value); }
        public bool V6 { get => _V6; set => SetProperty(ref _V6, value); }
        public bool IV { get => _IV; set => SetProperty(ref _IV, value); }
        public bool VVent { get => _VVent; set => SetProperty(ref _VVent, value); }
        public bool DRV1 { get => _DRV1; set => SetProperty(ref _DRV1, value); }
        public bool DRV2 { get => _DRV2; set => SetProperty(ref _DRV2, value); }
        public string V1Text { get => _V1Text; set => SetProperty(ref _V1Text, value); }
        public string V2Text { get => _V2Text; set => SetProperty(ref _V2Text, value); }
        public string V3Text { get => _V3Text; set => SetProperty(ref _V3Text, value); }
        public string V4Text { get => _V4Text; set => SetProperty(ref _V4Text, value); }
        public string V5Text { get => _V5Text; set => SetProperty(ref _V5Text, value); }
        public string V6Text { get => _V6Text; set => SetProperty(ref _V6Text, value); }
        public string IVText { get => _IVText; set => SetProperty(ref _IVText, value); }
        public string VVentText { get => _VVentText; set => SetProperty(ref _VVentText, value); }
        public string DRV1Text { get => _DRV1Text; set => SetProperty(ref _DRV1Text, value); }
        public string DRV2Text { get => _DRV2Text; set => SetProperty(ref _DRV2Text, value); }
        public string VInText { get => _VInText; set => SetProperty(ref _VInText, value); }
        public string VOutText { get => _VOutText; set => SetProperty(ref _VOutText, value); }
        public string PumpText { get => _PumpText; set => SetProperty(ref _PumpText, value); }
        public string S1Text { get => _S1Text; set => SetProperty(ref _S1Text, value); }
        public string S2Text { get => _S2Text; set => SetProperty(ref _S2Text, value); }
        public string PMHText { get => _PMHText; set => SetProperty(ref _PMHText, value); }
        public string PMLText { get => _PMLText; set => SetProperty(ref _PMLText, value); }
        public string PMHUnitText { get => _PMHUnitText; set => SetProperty(ref _PMHUnitText, value); }
        public string PMLUnitText { get => _PMLUnitText; set => SetProperty(ref _PMLUnitText, value); }
        public string BaroText { get => _BaroText; set => SetProperty(ref _BaroText, value); }
        public string BaroUnit { get => _BaroUnit; set => SetProperty(ref _BaroUnit, value); }
        public string ExtModuleValueText { get => _ExtModuleValueText; set => SetProperty(ref _ExtModuleValueText, value); }
        public string ExtModuleUnitText { get => _ExtModuleUnitText; set => SetProperty(ref _ExtModuleUnitText, value); }
        /// <summary>
        /// The only property of this class that is not routed through SetProperty, so changing it
        /// raises no notification.
        /// </summary>
        public bool IsPumpAssemblySupport { get; set; }
    }

    /// <summary>Liquid circuit readings as the purge screen shows them.</summary>
    public class LiquidCircuitInfo : ObservableObject
    {
        /// <summary>
        /// Readings other than the two rpm values and the Viso flag are kept as text; every
        /// property notifies through SetProperty.
        /// </summary>
        private string _PMH, _PML, _Pctl, _Pin, _VinH, _VinL, _VoutH, _VoutL, _PistonOut, _PistonPos, _PumpCurrent, _PumpOut, _VisoText;
        private float _PistonRpm, _PumpRpm;
        private bool _Viso;
        public string PMH { get => _PMH; set => SetProperty(ref _PMH, value); }
        public string PML { get => _PML; set => SetProperty(ref _PML, value); }
        public string Pctl { get => _Pctl; set => SetProperty(ref _Pctl, value); }
        public string Pin { get => _Pin; set => SetProperty(ref _Pin, value); }
        public string VinH { get => _VinH; set => SetProperty(ref _VinH, value); }
        public string VinL { get => _VinL; set => SetProperty(ref _VinL, value); }
        public string VoutH { get => _VoutH; set => SetProperty(ref _VoutH, value); }
        public string VoutL { get => _VoutL; set => SetProperty(ref _VoutL, value); }
        public string PistonOut { get => _PistonOut; set => SetProperty(ref _PistonOut, value); }
        public string PistonPos { get => _PistonPos; set => SetProperty(ref _PistonPos, value); }
        public string PumpCurrent { get => _PumpCurrent; set => SetProperty(ref _PumpCurrent, value); }
        public string PumpOut { get => _PumpOut; set => SetProperty(ref _PumpOut, value); }
        public string VisoText { get => _VisoText; set => SetProperty(ref _VisoText, value); }
        public float PistonRpm { get => _PistonRpm; set => SetProperty(ref _PistonRpm, value); }
        public float PumpRpm { get => _PumpRpm; set => SetProperty(ref _PumpRpm, value); }
        public bool Viso { get => _Viso; set => SetProperty(ref _Viso, value); }
    }

    /// <summary>Control or vent slew rate as the control settings show it.</summary>
    public class SlewRate
    {
        public bool Enabled { get; set; }
        public double SlewRatePerSeconds { get; set; }
        public string SlewRatePerSecondsText { get; set; }
        public double SlewRateLower { get; set; }
        public double SlewRateUpper { get; set; }
        public int UnitId { get; set; }
        public int RateUnitId { get; set; }
        public string UnitText { get; set; }

        /// <summary>
        /// Any non-zero SlewRateType counts as enabled, so 0 gives false and 1 or 2 give true. The
        /// other fields are copied one for one, and a null rate throws a NullReferenceException.
        /// </summary>
        public static SlewRate From(NngSlewRate rate) => new SlewRate
        {
            Enabled = rate.SlewRateType != 0,
            SlewRatePerSeconds = rate.SlewRateValuePerTime,
            SlewRatePerSecondsText = rate.SlewRateValuePerTimeText,
            SlewRateLower = rate.ControlPressureRateLowerPerTime,
            SlewRateUpper = rate.ControlPressureRateUpperPerTime,
            UnitId = rate.PressureUnitId,
            RateUnitId = rate.RateUnitId,
            UnitText = rate.UnitText,
        };
    }

    /// <summary>The controller's control settings as the control setting screens use them.</summary>
    public class ControlSetupInfo
    {
        /// <summary>
        /// Each nested setting starts as a new object, and both Enable flags default to true, so an
        /// instance built without CommonData still has these parts set.
        /// </summary>
        public SlewRate SlewRate { get; set; } = new SlewRate();
        public SlewRate VentRate { get; set; } = new SlewRate();
        public NngStability Stability { get; set; } = new NngStability();
        public NngVentPressure VentPressure { get; set; } = new NngVentPressure();
        public NngFixedATMPVInfo FixedAtmValueInfo { get; set; } = new NngFixedATMPVInfo();
        public NngTargetLimit TargetLimit { get; set; } = new NngTargetLimit();
        public NngVentConvertMeasure VentConvertMeasure { get; set; } = new NngVentConvertMeasure();
        public bool IsAutoZero { get; set; }
        public bool IsFixedCavity { get; set; }
        public int VolumeOfCavity { get; set; }
        public bool MuteControlEnable { get; set; }
        public RangeSelectionMode RangeSelectionMode { get; set; }
        public ControlWorkingPattern ControllerMode { get; set; }
        public bool EnableSetSlewRate { get; set; } = true;
        public bool EnableSetStability { get; set; } = true;
    }

    /// <summary>Height correction of calibration readings.</summary>
    public class HeightCorrection
    {
        /// <summary>
        /// HeightText is a display copy of Height, followed by " m" or " ft" chosen by IsMetric.
        /// </summary>
        public double Height { get; set; }
        public string HeightText { get; set; }
        public bool IsMetric { get; set; }
        public double Density { get; set; }
        public double Gravity { get; set; }
        public double Temperature { get; set; }
        public int TemperatureUnitId { get; set; }
    }

    /// <summary>Reads the controller settings the setting screens start from.</summary>
    public static class CommonData
    {
        public static ControlSetupInfo GetControlSetupInfo()
        {
            // A null reply becomes an empty NngControlSetupInfo, so the mapping below still runs.
            var info = ControllerAPI.GetControlSetupInfo() ?? new NngControlSetupInfo();
            // The two rates go through SlewRate.From, and the volume option is split into
            // IsFixedCavity and VolumeOfCavity. The stability, vent, fixed-atmosphere,
            // target-limit and vent-convert parts are assigned as the API returned them.
            return new ControlSetupInfo
            {
                SlewRate = SlewRate.From(info.ControlSlewRate),
                VentRate = SlewRate.From(info.VentSlewRate),
                Stability = info.Stability,
                VentPressure = info.VentPressure,
                FixedAtmValueInfo = info.FixedATMPVInfo,
                TargetLimit = info.TargetLimit,
                VentConvertMeasure = info.VentConvertMeasure,
                IsAutoZero = info.IsAutoZero,
                IsFixedCavity = info.VolumeOption.VolumeTypeIsFixed,
                VolumeOfCavity = info.VolumeOption.VolumeML,
                MuteControlEnable = info.MuteControlEnable,
                RangeSelectionMode = info.RangeSelectionMode,
                ControllerMode = info.ControllerMode,
            };
        }

        public static HeightCorrection GetCalibrationHeightCorrection()
        {
            // A null reply is replaced by an empty record before the fields are read.
            var h = ServiceAPI.GetPressureAltitude() ?? new NngHeightCorrection();
            // HeightText appends the unit to Height's default text, so 12.5 gives "12.5 m" when
            // IsMetric is true and "12.5 ft" when it is false; the number follows the current
            // culture's format.
            return new HeightCorrection
            {
                Height = h.Height,
                HeightText = h.Height.ToString() + (h.IsMetric ? " m" : " ft"),
                IsMetric = h.IsMetric,
                Density = h.Density,
                Gravity = h.Gravity,
                Temperature = h.Temperature,
                TemperatureUnitId = h.TemperatureUnitId,
            };
        }
    }
}
