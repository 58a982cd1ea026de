/*
 * Plain config classes whose constructors give the defaults UserConfigManager returns when no
 * saved value exists or parses. Each public property with a setter is stored as its own key
 * "Prefix_Property". Enums are stored by member name, numbers in invariant form and Unit
 * properties by id. Lists and nested parameter objects are each stored as one JSON value. The
 * extension interface classes nest one parameter object per output mode, and all of them are saved
 * together, whatever OutputMode holds.
 */
using System.Collections.Generic;
using System.IO.Ports;
using IXVOTRA.Common.Enum;
using Obdalio.Core;
using Obdalio.Core.Switch;

namespace IXVOTRA.ConfigCenter.Config
{
    // User settings (UserConfigManager): plain data with the defaults of a fresh install.

    public class PersonalizationConfig
    {
        public string Language { get; set; } = "en-US";
        public bool IsCustomLanguage { get; set; } = false;
        /// <summary>
        /// Stored by member name, for example "_1_s"; a stored number with no member fails to parse
        /// and this default stays.
        /// </summary>
        public RateUnit RUnit { get; set; } = RateUnit._1_s;
        public TemperatureUnit TUnit { get; set; } = TemperatureUnit.C;
        /// <summary>
        /// No initializer, so the default is the enum's zero value; the same holds for every enum
        /// property below without one.
        /// </summary>
        public WarningWindowStrategy WarningWindowStrategy { get; set; }
        public int DelayCloseWarningSecond { get; set; } = 5;
        public ThemeType Theme { get; set; } = ThemeType.Light;
        /// <summary>
        /// Stored and read back as plain text without validation; the value is used as given.
        /// </summary>
        public string DateFormat { get; set; } = "yyyy-MM-dd";
        public string DateSeparator { get; set; } = "-";
        public string TimeFormat { get; set; } = "HH:mm:ss";
        public bool AutoRunRDPServer { get; set; } = false;
        public int VolumeValue { get; set; } = 50;
        public bool EnableTouchTone { get; set; } = true;
        public bool EnablePromptTone { get; set; } = true;
        public bool EnableAlarmTone { get; set; } = true;
        public bool EnablePressureSwitchTone { get; set; } = true;
        /// <summary>
        /// Ints go through Convert.ChangeType, so text such as "80.5" fails to parse and 80 stays.
        /// </summary>
        public int BrightValue { get; set; } = 80;
        /// <summary>Ids of the pressure units offered for selection; empty offers all.</summary>
        public List<string> PUnitCollection { get; set; } = new List<string>();
    }

    public class ControllerConfig
    {
        public RangeSelectionMode RangeSelectionMode { get; set; }
        public PressureType PressureType { get; set; } = PressureType.G;
        public MeteorologyMode ControllerMeteorologyMode { get; set; }
        public bool IsAutoZero { get; set; } = false;
        /// <summary>
        /// The whole list is one JSON array value, rebuilt on read rather than appended to this
        /// empty default.
        /// </summary>
        public List<string> AuxiliaryInfo { get; set; } = new List<string>();
        public ControlWorkingPattern ControllerMode { get; set; }
        public bool PMFilterEnable { get; set; } = false;
        public int PMFilterSeconds { get; set; } = 1;
        /// <summary>
        /// Both limits default to 0 until a value is saved.
        /// </summary>
        public double OilZeroReturnerLimitPressurekPa { get; set; } = 0;
        public double WaterZeroReturnerLimitPressurekPa { get; set; } = 0;
        public SetPointStrategy SetPointStrategy { get; set; }
        /// <summary>Atmosphere used while no barometer reads one.</summary>
        public double FixedATMPV_kPa_Abs { get; set; } = 101.325;
        public bool MuteControlEnable { get; set; } = false;
        public ZeroPointControlStrategy ZeroPointCtrlStrategy { get; set; }
        public double VentPressure_kPa { get; set; } = 0;
    }

    public class SlewRateConfig
    {
        /// <summary>0: as fast as the board can, 1: the rate below.</summary>
        public byte SlewRateType { get; set; } = 0;
        /// <summary>
        /// Stored even when SlewRateType is 0; the default is 10 kPa per second.
        /// </summary>
        public double SlewRatekPaPerSeconds { get; set; } = 10;
    }

    public class TargetLimitConfig
    {
        public bool Enabled { get; set; } = false;
        /// <summary>
        /// NaN is written as "NaN" in invariant form and parses back to NaN, so an unset bound
        /// survives a save.
        /// </summary>
        public double Lrv_kPa_G { get; set; } = double.NaN;
        public double Urv_kPa_G { get; set; } = double.NaN;
    }

    public class RangeSelectionConfig
    {
        /// <summary>
        /// All four ids start at -1 and are stored as plain integers.
        /// </summary>
        public int ManualMode_IPMH_LogicId { get; set; } = -1;
        public int ManualMode_IPML_LogicId { get; set; } = -1;
        public int ManualMode_Ext_LogicId { get; set; } = -1;
        public int CtrlModuleLogicId { get; set; } = -1;
    }

    public class VolumeOptionConfig
    {
        public VesselVolumeType VolumeType { get; set; }
        public int VolumeML_Fixed { get; set; } = 0;
    }

    public class ManualStepConfig
    {
        public StepMode ManualStepMode { get; set; }
        public int CustomPointIndex { get; set; } = -1;
        /// <summary>
        /// Stored as a nested JSON array, one inner array per list; reading replaces this empty
        /// default entirely.
        /// </summary>
        public List<List<double>> CustomPoints_kPa { get; set; } = new List<List<double>>();
        public double ValueModeStepValueKPa { get; set; } = 1;
    }

    public class AutoStepConfig
    {
        public StepMode StepMode { get; set; }
        public TravelMode TravelMode { get; set; }
        /// <summary>
        /// Stored by member name; the default is Vent.
        /// </summary>
        public ControllerRunningStatus RunningStatusWhenFinished { get; set; } = ControllerRunningStatus.Vent;
        public int PointCount { get; set; } = 5;
        public double PercentValue { get; set; } = 25;
        public double StepValue_kPa { get; set; } = 10;
        public int Cycles { get; set; } = 1;
        public int DwellTimeSeconds { get; set; } = 30;
        public int CyclesIntervalTimeSeconds { get; set; } = 0;
        /// <summary>
        /// Like the target limits, these NaN defaults round-trip as "NaN".
        /// </summary>
        public double RangeLower_kPa { get; set; } = double.NaN;
        public double RangeUpper_kPa { get; set; } = double.NaN;
        public List<double> CustomPoints_kPa { get; set; } = new List<double>();
    }

    /// <summary>
    /// Not stored on its own; it appears only as an element of
    /// CustomPressureUnitConfig.CustomUnits, inside that list's JSON, and Json.NET builds it
    /// through the parameterless constructor.
    /// </summary>
    public class CustomPressureUnit
    {
        public short Id { get; set; }
        public string Name { get; set; }
        public PressureUnit RefUnit { get; set; } = PressureUnit.kPa;
        public double Factor { get; set; } = 1;
        public double RefFactor { get; set; } = 1;
        public CustomPressureUnit() { }
        public CustomPressureUnit(short id, string name, PressureUnit refUnit, double factor, double refFactor)
        {
            Id = id; Name = name; RefUnit = refUnit; Factor = factor; RefFactor = refFactor;
        }
    }

    public class SwitchConfig
    {
        public SwitchCategory SwitchCategory { get; set; }
    }

    /// <summary>Unit and resolution a pressure range was last shown with.</summary>
    public class PressureModuleConfig
    {
        /// <summary>
        /// Saved as the unit's Id. On reading, the id is looked up and must give a Unit; otherwise
        /// Unit.Empty stays.
        /// </summary>
        public Unit Unit { get; set; } = Unit.Empty;
        public int Resolution { get; set; } = 0;
    }

    public class ProtocolConfig
    {
        /// <summary>Name of the chosen remote command set (InstructionConfigItem.Name).</summary>
        public string Selected { get; set; } = "SCPI";
    }

    public class CloudServiceConfig
    {
        public bool Enable { get; set; } = false;
        public string TenantName { get; set; } = string.Empty;
        public string GroupName { get; set; } = string.Empty;
    }

    public class GPIBConfig
    {
        /// <summary>
        /// A single int key, "GPIB_Address", with a default of 1.
        /// </summary>
        public int Address { get; set; } = 1;
    }

    public class RS232Config
    {
        public int BaudRate { get; set; } = 9600;
        public int DataBits { get; set; } = 8;
        /// <summary>
        /// StopBits and Parity are enums and are stored by member name, for example "One" and
        /// "None".
        /// </summary>
        public StopBits COMStopBits { get; set; } = StopBits.One;
        public Parity COMParity { get; set; } = Parity.None;
    }

    // Extension interface outputs: what each output does (OutputMode) and that mode's parameters.

    public class ManualParameter
    {
        public SwitchStatus SwitchStatus { get; set; } = SwitchStatus.Off;
    }

    public class CPSOutputParameter
    {
        public SwitchStatus SwitchStatus { get; set; } = SwitchStatus.Off;
    }

    /// <summary>
    /// OutputMode is stored by name, and each parameter object is stored as one JSON value under a
    /// key such as "CPS_ManualParameter", with its SwitchStatus written as a name.
    /// </summary>
    public class CPSConfig
    {
        public ExtendInterfaceOutputMode OutputMode { get; set; }
        public ManualParameter ManualParameter { get; set; } = new ManualParameter();
        public CPSOutputParameter CPSOutputParameter { get; set; } = new CPSOutputParameter();
    }

    public class RemoteParameter
    {
        public SwitchStatus SwitchStatus { get; set; } = SwitchStatus.Off;
    }

    public class VacuumPumpParameter
    {
        public SwitchStatus SwitchStatus { get; set; } = SwitchStatus.Off;
    }

    public class PositiveSupplyParameter
    {
        public SwitchStatus SwitchStatus { get; set; } = SwitchStatus.Off;
    }

    public class ReciprocationControlModeParameter
    {
        public SwitchStatus SwitchStatus { get; set; } = SwitchStatus.Off;
    }

    /// <summary>
    /// Used for several outputs, each in its own file under the prefix "DRV". All five parameter
    /// objects are written at every save.
    /// </summary>
    public class DRVConfig
    {
        public ExtendInterfaceOutputMode OutputMode { get; set; }
        public ManualParameter ManualParameter { get; set; } = new ManualParameter();
        public RemoteParameter RemoteParameter { get; set; } = new RemoteParameter();
        public VacuumPumpParameter VacuumPumpParameter { get; set; } = new VacuumPumpParameter();
        public PositiveSupplyParameter PositiveSupplyParameter { get; set; } = new PositiveSupplyParameter();
        public ReciprocationControlModeParameter ReciprocationControlModeParameter { get; set; } = new ReciprocationControlModeParameter();
    }

    public class StatusModeParameter
    {
        public SwitchStatus SwitchStatus { get; set; } = SwitchStatus.Off;
        /// <summary>
        /// Kept inside the StatusModeParameter JSON as an array of member names.
        /// </summary>
        public List<ExtendInterfaceSystemStatus> SystemStatusOption { get; set; } = new List<ExtendInterfaceSystemStatus>();
    }

    public class DOConfig
    {
        public ExtendInterfaceOutputMode OutputMode { get; set; }
        public ManualParameter ManualParameter { get; set; } = new ManualParameter();
        public StatusModeParameter StatusModeParameter { get; set; } = new StatusModeParameter();
    }

    public class CustomPressureUnitConfig
    {
        /// <summary>
        /// The whole list is one JSON value under "CustomPressureUnit_CustomUnits"; a saved list
        /// replaces this empty default on read.
        /// </summary>
        public List<CustomPressureUnit> CustomUnits { get; set; } = new List<CustomPressureUnit>();
    }
}
