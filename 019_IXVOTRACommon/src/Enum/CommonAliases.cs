/*
 * Gives the common enums extra names, each a static property that returns one fixed existing
 * member. There is one class per enum, and a second set of classes carries the UI spellings. An
 * alias only exists at compile time: ControllerRunningStatus.Running is the value Measure, prints
 * "Measure", and the text "Running" does not parse back with Enum.Parse. Identifiers are
 * case-sensitive, so CONTROL, Int and INT are separate aliases. Two classes that extend the same
 * enum must not declare the same alias name, since a use of that name would then be ambiguous.
 */
using IXVOTRA.Common.Enum;

/// <summary>
/// Other spellings the code uses for IXVOTRA.Common enum members. They are static extension members, not enum
/// members, so each value keeps one name for ToString() and Enum.Parse (values are stored and sent as text).
/// One class per enum; global namespace, so that qualified uses find them too. Names used as `case` labels
/// can't be reached this way and stand in the enum itself.
/// </summary>
public static class RemindTypeAliases
{
    /// <summary>
    /// Values reached by alias are the target itself: RemindType.Date == RemindType.DateTime holds,
    /// and both print "FixedDateTime".
    /// </summary>
    extension(RemindType)
    {
        public static RemindType Date => RemindType.FixedDateTime;
        public static RemindType DateTime => RemindType.FixedDateTime;
        // Days and Day both give Period, so code cannot tell which alias produced a value.
        public static RemindType Days => RemindType.Period;
        public static RemindType Day => RemindType.Period;
    }
}

public static class APIResultCodeAliases
{
    extension(APIResultCode)
    {
        // A check against ManualSteItemsetExceed matches every SetPoint_OverRange result.
        public static APIResultCode ManualSteItemsetExceed => APIResultCode.SetPoint_OverRange;
    }
}

/// <summary>
/// Many names collapse onto a few states. Running, Closed, Measuring and MEASURE all give Measure,
/// so status == ControllerRunningStatus.Running is true in any Measure state.
/// </summary>
public static class ControllerRunningStatusAliases
{
    extension(ControllerRunningStatus)
    {
        public static ControllerRunningStatus Controlling => ControllerRunningStatus.Control;
        public static ControllerRunningStatus CONTROL => ControllerRunningStatus.Control;
        public static ControllerRunningStatus VENT => ControllerRunningStatus.Vent;
        // Purge gives Vent, the same value as VENT.
        public static ControllerRunningStatus Purge => ControllerRunningStatus.Vent;
        public static ControllerRunningStatus Measuring => ControllerRunningStatus.Measure;
        public static ControllerRunningStatus MEASURE => ControllerRunningStatus.Measure;
        public static ControllerRunningStatus Running => ControllerRunningStatus.Measure;
        public static ControllerRunningStatus Closed => ControllerRunningStatus.Measure;
        public static ControllerRunningStatus EXHAUST => ControllerRunningStatus.Exhaust;
        public static ControllerRunningStatus Exhausting => ControllerRunningStatus.Exhaust;
        // Unknown and NONE give the member spelled Unkown, so that spelling is the text stored or
        // sent for it.
        public static ControllerRunningStatus Unknown => ControllerRunningStatus.Unkown;
        public static ControllerRunningStatus NONE => ControllerRunningStatus.Unkown;
        public static ControllerRunningStatus CheckingAccumulator => ControllerRunningStatus.AccumulatorCheck;
        // ExtendInterfaceRunningMode has its own Expander alias with a different target; the enum
        // before the dot decides which one applies.
        public static ControllerRunningStatus Expander => ControllerRunningStatus.LoadExpanderReset;
    }
}

/// <summary>
/// IPMH here gives HPM, while BoardPMType.IPMH gives PMH; these are different enums, and neither
/// alias converts between them.
/// </summary>
public static class BoardFilterPMTypeAliases
{
    extension(BoardFilterPMType)
    {
        public static BoardFilterPMType IPMH => BoardFilterPMType.HPM;
        public static BoardFilterPMType PM_FILTER_IPMH => BoardFilterPMType.HPM;
        public static BoardFilterPMType IPML => BoardFilterPMType.LPM;
        public static BoardFilterPMType Ext => BoardFilterPMType.EPM;
        public static BoardFilterPMType PM_FILTER_EXT => BoardFilterPMType.EPM;
        public static BoardFilterPMType PM_FILTER_ATM => BoardFilterPMType.ATM;
        public static BoardFilterPMType PM_FILTER_CONTROLING_MODULE => BoardFilterPMType.Controlling;
        public static BoardFilterPMType PS => BoardFilterPMType.PSPM;
        public static BoardFilterPMType VS => BoardFilterPMType.VSPM;
        public static BoardFilterPMType PM_FILTER_SUPERCHARGE_FRONT => BoardFilterPMType.Pctl;
    }
}

public static class ElectricalCategoryAliases
{
    extension(ElectricalCategory)
    {
        // mA gives the 22 mA member, the same value ElectricalCalibrationChannelType reaches
        // through Channel3 in its own enum.
        public static ElectricalCategory mA => ElectricalCategory._22mA;
        public static ElectricalCategory V_10V => ElectricalCategory._10V;
        public static ElectricalCategory V_1V => ElectricalCategory._1V;
    }
}

/// <summary>
/// Twelve names onto seven members; VentMode and CPS both give CPSOutput, and VacuumPumpMode and
/// VacuumPumpControlOut both give VacuumPump.
/// </summary>
public static class ExtendInterfaceOutputModeAliases
{
    extension(ExtendInterfaceOutputMode)
    {
        public static ExtendInterfaceOutputMode StatusMode => ExtendInterfaceOutputMode.Status;
        public static ExtendInterfaceOutputMode StatusOutput => ExtendInterfaceOutputMode.Status;
        public static ExtendInterfaceOutputMode VacuumPumpControlOut => ExtendInterfaceOutputMode.VacuumPump;
        public static ExtendInterfaceOutputMode PositiveSupplyControlOut => ExtendInterfaceOutputMode.PositiveSupply;
        public static ExtendInterfaceOutputMode RemoteControlOut => ExtendInterfaceOutputMode.RemoteControl;
        public static ExtendInterfaceOutputMode RemoteDO => ExtendInterfaceOutputMode.RemoteControl;
        public static ExtendInterfaceOutputMode ReciprocationControlModeOut => ExtendInterfaceOutputMode.ReciprocationControl;
        public static ExtendInterfaceOutputMode MeteorologicalType => ExtendInterfaceOutputMode.Meteorology;
        public static ExtendInterfaceOutputMode CPS => ExtendInterfaceOutputMode.CPSOutput;
        public static ExtendInterfaceOutputMode VentMode => ExtendInterfaceOutputMode.CPSOutput;
        public static ExtendInterfaceOutputMode VacuumPumpMode => ExtendInterfaceOutputMode.VacuumPump;
        public static ExtendInterfaceOutputMode LiquidReciprocationControl => ExtendInterfaceOutputMode.ReciprocationControl;
    }
}

public static class ExtendInfoTypeAliases
{
    extension(ExtendInfoType)
    {
        public static ExtendInfoType AverageValue => ExtendInfoType.Average;
        public static ExtendInfoType ATMPMValue => ExtendInfoType.Baro;
        // Both Electrical and ElectricalInfo give ElectricalA.
        public static ExtendInfoType Electrical => ExtendInfoType.ElectricalA;
        public static ExtendInfoType ElectricalInfo => ExtendInfoType.ElectricalA;
        public static ExtendInfoType ExtPM => ExtendInfoType.Ext;
        public static ExtendInfoType IPMHValue => ExtendInfoType.IPMH;
        public static ExtendInfoType Piston => ExtendInfoType.PistonPosition;
        public static ExtendInfoType PressureSwitch => ExtendInfoType.Switch;
        public static ExtendInfoType SwitchValue => ExtendInfoType.Switch;
    }
}

/// <summary>
/// The numbered names follow 1 → _1V, 2 → _10V, 3 → _22mA; changing a mapping changes which channel
/// older call sites pick.
/// </summary>
public static class ElectricalCalibrationChannelTypeAliases
{
    extension(ElectricalCalibrationChannelType)
    {
        public static ElectricalCalibrationChannelType Channel1 => ElectricalCalibrationChannelType._1V;
        public static ElectricalCalibrationChannelType Channel_1V => ElectricalCalibrationChannelType._1V;
        public static ElectricalCalibrationChannelType Channel2 => ElectricalCalibrationChannelType._10V;
        public static ElectricalCalibrationChannelType Channel_10V => ElectricalCalibrationChannelType._10V;
        public static ElectricalCalibrationChannelType Channel3 => ElectricalCalibrationChannelType._22mA;
        public static ElectricalCalibrationChannelType Channel_22mA => ElectricalCalibrationChannelType._22mA;
    }
}

public static class ExtendInterfaceRunningModeAliases
{
    extension(ExtendInterfaceRunningMode)
    {
        public static ExtendInterfaceRunningMode Expander => ExtendInterfaceRunningMode.LoadVolumeExpander;
        public static ExtendInterfaceRunningMode AutoZeroReturner => ExtendInterfaceRunningMode.ZeroReturner;
        // Time here gives ZeroReturner, while NngFilterType.Time gives Average.
        public static ExtendInterfaceRunningMode Time => ExtendInterfaceRunningMode.ZeroReturner;
        public static ExtendInterfaceRunningMode GX_LineAndROOT => ExtendInterfaceRunningMode.GasLiquidSeparator;
    }
}

/// <summary>
/// Connected, Online, GetLiveDataSuccess and the non-ASCII name all give RunningWithStarted.
/// Suspend and Suspent give RunningWithSuspend, Disconnected and Disconnect give
/// RunningWithoutDiscovered, and ConnectionBreak gives Reconnecting.
/// </summary>
public static class BoardConnectionStatusAliases
{
    extension(BoardConnectionStatus)
    {
        public static BoardConnectionStatus Connected => BoardConnectionStatus.RunningWithStarted;
        public static BoardConnectionStatus Online => BoardConnectionStatus.RunningWithStarted;
        public static BoardConnectionStatus 已连接 => BoardConnectionStatus.RunningWithStarted;
        public static BoardConnectionStatus GetLiveDataSuccess => BoardConnectionStatus.RunningWithStarted;
        public static BoardConnectionStatus Suspend => BoardConnectionStatus.RunningWithSuspend;
        public static BoardConnectionStatus Suspent => BoardConnectionStatus.RunningWithSuspend;
        public static BoardConnectionStatus Disconnected => BoardConnectionStatus.RunningWithoutDiscovered;
        public static BoardConnectionStatus Disconnect => BoardConnectionStatus.RunningWithoutDiscovered;
        public static BoardConnectionStatus ConnectionBreak => BoardConnectionStatus.Reconnecting;
        public static BoardConnectionStatus None => BoardConnectionStatus.Unkown;
    }
}

public static class RangeSelectionModeAliases
{
    extension(RangeSelectionMode)
    {
        public static RangeSelectionMode AutoRange => RangeSelectionMode.Auto;
        public static RangeSelectionMode 自动 => RangeSelectionMode.Auto;
    }
}

/// <summary>
/// Both fixed-volume spellings give Manual, and both auto-detect spellings give Adaption.
/// </summary>
public static class VesselVolumeTypeAliases
{
    extension(VesselVolumeType)
    {
        public static VesselVolumeType FixedVolumeType => VesselVolumeType.Manual;
        public static VesselVolumeType VOLUMETYPE_FIXED => VesselVolumeType.Manual;
        public static VesselVolumeType AutoDetectType => VesselVolumeType.Adaption;
        public static VesselVolumeType VOLUMENO_NOPARAMETRIC => VesselVolumeType.Adaption;
    }
}

public static class AutoStepRunningStateAliases
{
    extension(AutoStepRunningState)
    {
        public static AutoStepRunningState Stoped => AutoStepRunningState.Stopped;
        // Paused gives Pausing, so a test against Paused is true while the step is in the Pausing
        // state.
        public static AutoStepRunningState Paused => AutoStepRunningState.Pausing;
        public static AutoStepRunningState Started => AutoStepRunningState.Running;
    }
}

public static class ExtendInterfaceSystemStatusAliases
{
    extension(ExtendInterfaceSystemStatus)
    {
        public static ExtendInterfaceSystemStatus ControllingStatus => ExtendInterfaceSystemStatus.Control;
        public static ExtendInterfaceSystemStatus MeasuringStatus => ExtendInterfaceSystemStatus.Measure;
        public static ExtendInterfaceSystemStatus VentingStatus => ExtendInterfaceSystemStatus.Vent;
        public static ExtendInterfaceSystemStatus StabledStatus => ExtendInterfaceSystemStatus.Stabled;
        public static ExtendInterfaceSystemStatus UnStabledStatus => ExtendInterfaceSystemStatus.UnStabled;
        public static ExtendInterfaceSystemStatus OverrangedStatus => ExtendInterfaceSystemStatus.OverRange;
    }
}

/// <summary>
/// FIRSTORDER and Factor give FirstOrder, while RUNNINGAVG and Time give Average.
/// </summary>
public static class NngFilterTypeAliases
{
    extension(NngFilterType)
    {
        public static NngFilterType FIRSTORDER => NngFilterType.FirstOrder;
        public static NngFilterType Factor => NngFilterType.FirstOrder;
        public static NngFilterType RUNNINGAVG => NngFilterType.Average;
        public static NngFilterType Time => NngFilterType.Average;
        public static NngFilterType 常规 => NngFilterType.GenericFilter;
    }
}

public static class LiquidBoardLiveDataTypeAliases
{
    extension(LiquidBoardLiveDataType)
    {
        public static LiquidBoardLiveDataType Base => LiquidBoardLiveDataType.Normal;
    }
}

public static class MeteorologyModeAliases
{
    extension(MeteorologyMode)
    {
        public static MeteorologyMode StandardMode => MeteorologyMode.Standard;
        // Invalid gives None, not a separate invalid value.
        public static MeteorologyMode Invalid => MeteorologyMode.None;
    }
}

public static class GasBoardLiveDataTypeAliases
{
    extension(GasBoardLiveDataType)
    {
        public static GasBoardLiveDataType Default => GasBoardLiveDataType.Normal;
    }
}

public static class TriggerTypeAliases
{
    extension(TriggerType)
    {
        // Active gives Increased and InActive gives Disappeared; the capital A makes InActive
        // distinct from an Inactive spelling.
        public static TriggerType Active => TriggerType.Increased;
        public static TriggerType InActive => TriggerType.Disappeared;
    }
}

public static class PressureMediumAliases
{
    extension(PressureMedium)
    {
        public static PressureMedium OilOrOther => PressureMedium.Oil;
    }
}

public static class OperationDataTypeAliases
{
    extension(OperationDataType)
    {
        // Command gives the member spelled Commad, and ToString returns that spelling.
        public static OperationDataType Command => OperationDataType.Commad;
        public static OperationDataType LiveDataGas => OperationDataType.Gas;
        public static OperationDataType Livedata_Liquid => OperationDataType.Liquid;
    }
}

public static class AppNameAliases
{
    extension(AppName)
    {
        public static AppName ErrorCalibration => AppName.CompositeErrorCalculation;
        public static AppName PressFineTune => AppName.PressureFineTune;
        public static AppName Program => AppName.Programming;
        public static AppName UnitConvert => AppName.PressureUnitConversion;
    }
}

public static class PasswordRoleAliases
{
    extension(PasswordRole)
    {
        public static PasswordRole MFR => PasswordRole.Manufacturer;
    }
}

public static class ControllerBoardTypeAliases
{
    extension(ControllerBoardType)
    {
        // GasBoard must stay unique across this class and ControllerBoardTypeUIAliases, since both
        // extend ControllerBoardType.
        public static ControllerBoardType GasBoard => ControllerBoardType.Gas;
        /// <summary>The product's own board name in 023; the board whose faults use the liquid table.</summary>
        public static ControllerBoardType IXVOTRA => ControllerBoardType.Liquid;
    }
}

public static class ControlWorkingPatternAliases
{
    extension(ControlWorkingPattern)
    {
        public static ControlWorkingPattern Advanced => ControlWorkingPattern.Custom;
    }
}

public static class TravelModeAliases
{
    extension(TravelMode)
    {
        public static TravelMode Round => TravelMode.RoundTrip;
    }
}

public static class SystemStatusAliases
{
    extension(SystemStatus)
    {
        public static SystemStatus Starting => SystemStatus.Initializing;
    }
}

public static class ReciprocationExecuteStageAliases
{
    extension(ReciprocationExecuteStage)
    {
        // Runing gives Executing, as Increasing does in the UI class.
        public static ReciprocationExecuteStage Runing => ReciprocationExecuteStage.Executing;
    }
}

/// <summary>
/// Many names per module slot. IPMH, IH, LIPMH and IPMA2 give PMH, which
/// GetPressureModuleByModuleIndex serves from InternalModules[0]; IPMA1 gives PML, served from
/// index 1.
/// </summary>
public static class BoardPMTypeAliases
{
    extension(BoardPMType)
    {
        public static BoardPMType IPMH => BoardPMType.PMH;
        public static BoardPMType IH => BoardPMType.PMH;
        public static BoardPMType LIPMH => BoardPMType.PMH;
        public static BoardPMType IPMA2 => BoardPMType.PMH;
        public static BoardPMType IPML => BoardPMType.PML;
        public static BoardPMType IL => BoardPMType.PML;
        public static BoardPMType LIPML => BoardPMType.PML;
        public static BoardPMType IPMA1 => BoardPMType.PML;
        public static BoardPMType EPM => BoardPMType.ExtA;
        public static BoardPMType EXT => BoardPMType.ExtA;
        public static BoardPMType EXP => BoardPMType.ExtA;
        public static BoardPMType Extern => BoardPMType.ExtA;
        public static BoardPMType ExtPM => BoardPMType.ExtA;
        public static BoardPMType External => BoardPMType.ExtA;
        // OAM, ATMRefOuter and BaroPM give ATM, and IAM and CHS_ATM give ATMRefInner. Both resolve
        // to ATMRefModule in the lookup, and GetBoardPMTypeByPM returns neither.
        public static BoardPMType OAM => BoardPMType.ATM;
        public static BoardPMType ATMRefOuter => BoardPMType.ATM;
        public static BoardPMType BaroPM => BoardPMType.ATM;
        public static BoardPMType IAM => BoardPMType.ATMRefInner;
        public static BoardPMType CHS_ATM => BoardPMType.ATMRefInner;
    }
}

public static class WarningWindowStrategyAliases
{
    extension(WarningWindowStrategy)
    {
        // Lower-case never is its own identifier, separate from any Never spelling.
        public static WarningWindowStrategy never => WarningWindowStrategy.NotPrompt;
    }
}

// Spellings of the UI (027).
public static class BoardPMTypeUIAliases
{
    /// <summary>
    /// Module1 gives PMH and Module2 gives PML. ExternalPM1, ExtPM1, EXE and PM4 give ExtA, and PM7
    /// gives BPM. Undefine gives Unknown, the value GetBoardPMTypeByPM returns when no module
    /// matches.
    /// </summary>
    extension(BoardPMType)
    {
        public static BoardPMType Controller => BoardPMType.Controlling;
        public static BoardPMType Main => BoardPMType.Controlling;
        // A BoardPMType alias for Controlling only; inside ServiceManager an unqualified
        // CalibrationPM names that class's calibration property instead.
        public static BoardPMType CalibrationPM => BoardPMType.Controlling;
        public static BoardPMType Module1 => BoardPMType.PMH;
        public static BoardPMType Module2 => BoardPMType.PML;
        public static BoardPMType ExternalPM1 => BoardPMType.ExtA;
        public static BoardPMType ExtPM1 => BoardPMType.ExtA;
        public static BoardPMType EXE => BoardPMType.ExtA;
        public static BoardPMType PM4 => BoardPMType.ExtA;
        public static BoardPMType ExternalPM2 => BoardPMType.ExtB;
        public static BoardPMType ExtPM2 => BoardPMType.ExtB;
        public static BoardPMType PM4_non => BoardPMType.ExtB;
        public static BoardPMType PM4non => BoardPMType.ExtB;
        public static BoardPMType PM7 => BoardPMType.BPM;
        public static BoardPMType PMC => BoardPMType.IPM;
        public static BoardPMType PMCDualCell => BoardPMType.IPM;
        public static BoardPMType Undefine => BoardPMType.Unknown;
    }
}

public static class ExtendInfoTypeUIAliases
{
    extension(ExtendInfoType)
    {
        public static ExtendInfoType ExtelectricalUsbDevice => ExtendInfoType.ElectricalA;
        // PM5, SensorSupplyAlarm, TestSourcePressure and FluidCircuitState all give S1, while PM6
        // gives S2.
        public static ExtendInfoType PM5 => ExtendInfoType.S1;
        public static ExtendInfoType PM6 => ExtendInfoType.S2;
        public static ExtendInfoType SensorSupplyAlarm => ExtendInfoType.S1;
        public static ExtendInfoType TestSourcePressure => ExtendInfoType.S1;
        public static ExtendInfoType FluidCircuitState => ExtendInfoType.S1;
        public static ExtendInfoType PistonCurPos => ExtendInfoType.PistonPosition;
    }
}

public static class ControllerRunningStatusUIAliases
{
    extension(ControllerRunningStatus)
    {
        public static ControllerRunningStatus ControlArriving => ControllerRunningStatus.Control;
        public static ControllerRunningStatus Exhaust_Gas => ControllerRunningStatus.Exhaust;
        public static ControllerRunningStatus GasExhaust => ControllerRunningStatus.Exhaust;
        // Idle and Standby give Measure, and ReleasePressure, SystemPressureRelief, GasExhaust and
        // Exhaust_Gas give Exhaust.
        public static ControllerRunningStatus Idle => ControllerRunningStatus.Measure;
        public static ControllerRunningStatus Standby => ControllerRunningStatus.Measure;
        public static ControllerRunningStatus LiquidSourceModuleCalibration => ControllerRunningStatus.SupplyPressureModuleCalibration;
        public static ControllerRunningStatus LoadVolumeExpanderOrAdapter => ControllerRunningStatus.LoadExpanderReset;
        public static ControllerRunningStatus Newly => ControllerRunningStatus.CtrlModuleChanging;
        public static ControllerRunningStatus ReacquireAccumulator => ControllerRunningStatus.AccumulatorCheck;
        public static ControllerRunningStatus ReleasePressure => ControllerRunningStatus.Exhaust;
        public static ControllerRunningStatus SystemPressureRelief => ControllerRunningStatus.Exhaust;
    }
}

/// <summary>
/// Six names give Liquid, four give Gas and one gives PressureBoard.
/// </summary>
public static class ControllerBoardTypeUIAliases
{
    extension(ControllerBoardType)
    {
        public static ControllerBoardType Int => ControllerBoardType.Liquid;
        public static ControllerBoardType INT => ControllerBoardType.Liquid;
        public static ControllerBoardType Extd => ControllerBoardType.Liquid;
        public static ControllerBoardType LiquidSource => ControllerBoardType.Liquid;
        public static ControllerBoardType LiquidController => ControllerBoardType.Liquid;
        public static ControllerBoardType Gemini_S3_1U_UAT => ControllerBoardType.Liquid;
        public static ControllerBoardType Intg => ControllerBoardType.Gas;
        // EXT here gives Gas, while BoardPMType.EXT gives ExtA.
        public static ControllerBoardType EXT => ControllerBoardType.Gas;
        public static ControllerBoardType GasSource => ControllerBoardType.Gas;
        public static ControllerBoardType Halo_S3_UAT => ControllerBoardType.Gas;
        public static ControllerBoardType BarometerController => ControllerBoardType.PressureBoard;
    }
}

/// <summary>
/// Pairs per record type: PRESSURE and Operation give Module, LIQUID and CalibrationSourceModule
/// give PressureSource, and MAINTAIN and ValveSelfCalibration give SelfCalibration.
/// </summary>
public static class CalibrationRecordTypeUIAliases
{
    extension(CalibrationRecordType)
    {
        public static CalibrationRecordType PRESSURE => CalibrationRecordType.Module;
        public static CalibrationRecordType Operation => CalibrationRecordType.Module;
        public static CalibrationRecordType LIQUID => CalibrationRecordType.PressureSource;
        public static CalibrationRecordType CalibrationSourceModule => CalibrationRecordType.PressureSource;
        public static CalibrationRecordType MAINTAIN => CalibrationRecordType.SelfCalibration;
        public static CalibrationRecordType ValveSelfCalibration => CalibrationRecordType.SelfCalibration;
    }
}

public static class NngCalibrationRoleUIAliases
{
    extension(NngCalibrationRole)
    {
        // Customer gives User, Debug gives Admin, and Auto gives Calibration.
        public static NngCalibrationRole Customer => NngCalibrationRole.User;
        public static NngCalibrationRole Debug => NngCalibrationRole.Admin;
        public static NngCalibrationRole Auto => NngCalibrationRole.Calibration;
    }
}

public static class MeteorologyModeUIAliases
{
    extension(MeteorologyMode)
    {
        // StandardMode from the other MeteorologyMode class gives the same Standard value as
        // DirectConnect and StandardRevision; names must stay distinct across both classes.
        public static MeteorologyMode DirectConnect => MeteorologyMode.Standard;
        public static MeteorologyMode StandardRevision => MeteorologyMode.Standard;
        public static MeteorologyMode Verification => MeteorologyMode.VerificationBox;
        public static MeteorologyMode ExternalModuleRevision => MeteorologyMode.VerificationBox;
    }
}

public static class ControlBoardCategoryUIAliases
{
    extension(ControlBoardCategory)
    {
        // None gives the member spelled Unkown, and High, Medium and Low give HP, MP and LP.
        public static ControlBoardCategory None => ControlBoardCategory.Unkown;
        public static ControlBoardCategory High => ControlBoardCategory.HP;
        public static ControlBoardCategory Medium => ControlBoardCategory.MP;
        public static ControlBoardCategory Low => ControlBoardCategory.LP;
    }
}

public static class ThemeTypeUIAliases
{
    extension(ThemeType)
    {
        // Flat gives Dark and LightBlue gives Light.
        public static ThemeType Flat => ThemeType.Dark;
        public static ThemeType LightBlue => ThemeType.Light;
    }
}

public static class ReciprocationExecuteStageUIAliases
{
    extension(ReciprocationExecuteStage)
    {
        // PleaseExecuteTrigger gives Stop, and Increasing gives Executing.
        public static ReciprocationExecuteStage PleaseExecuteTrigger => ReciprocationExecuteStage.Stop;
        public static ReciprocationExecuteStage Increasing => ReciprocationExecuteStage.Executing;
    }
}

public static class RangeSelectionModeUIAliases
{
    extension(RangeSelectionMode)
    {
        public static RangeSelectionMode ManualRange => RangeSelectionMode.Manual;
    }
}

public static class PasswordRoleUIAliases
{
    extension(PasswordRole)
    {
        // Operator gives PasswordRole.User, which is a different enum from
        // NngCalibrationRole.User.
        public static PasswordRole Operator => PasswordRole.User;
    }
}

public static class ExtendInterfaceOutputModeUIAliases
{
    extension(ExtendInterfaceOutputMode)
    {
        // Fixed gives Constant.
        public static ExtendInterfaceOutputMode Fixed => ExtendInterfaceOutputMode.Constant;
    }
}
