/*
 * Controller message records: setup and limit settings such as slew rate, stability, tare, vent
 * pressure and target limits, live telemetry from gas and liquid boards gathered into one
 * NngLiveData snapshot, and progress records for maintenance operations. NngElectricalRange is the
 * only type that computes anything; it derives range text, a decimal count and formatted values
 * from its stored fields. Nested model and list properties are created with their owner, while
 * byte arrays and strings start null. Many records carry a value together with its unit id, unit
 * text and bounds, and none of these are validated here.
 */
using IXVOTRA.Common.Enum;
using Obdalio.Core;
using Obdalio.Core.Switch;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.APP;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngComm.BusinessModel.SysData;

// Message models: plain data that travels between the service (017) and its clients (022, 023, 027).
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    /// <summary>
    /// Auto and Manual are aliases that share the values of AutoMode and ManualMode, so either
    /// spelling compares equal; when such a value is formatted, the enum does not fix which of the
    /// two names appears.
    /// </summary>
    public enum NngFanRunningMode
    {
        /// <summary>
        /// Has the value 0, so it is what a new NngFanInfo reports before FanRunningMode is set.
        /// </summary>
        AutoMode,
        ManualMode,
        Auto = AutoMode,
        Manual = ManualMode,
    }
    /// <summary>
    /// A measuring range of an electrical unit: LRV..URV in its unit, read and shown between Lower and Upper.
    /// </summary>
    public class NngElectricalRange
    {
        public ElectricalCategory Category { get; set; }
        /// <summary>
        /// URV and LRV are whole numbers here, unlike the double Lower and Upper beside them.
        /// </summary>
        public int URV { get; set; }
        public int LRV { get; set; }
        public int ElectricUnitId { get; set; }
        public string UnitText { get; set; }
        /// <summary>Significant digits shown.</summary>
        public int Digitals { get; set; }
        public double Lower { get; set; }
        public double Upper { get; set; }
        /// <summary>
        /// Recomputed on each read from the current fields: LRV 0, URV 20 and UnitText "mA" give
        /// "0~20mA"; a null UnitText simply drops the unit.
        /// </summary>
        public string RangeText => $"{LRV}~{URV}{UnitText}";
        /// <summary>
        /// Spends the significant digits on the integer part of URV first and gives the rest to
        /// decimals, never going below zero. Digitals 6 and URV 20 give 6 - 2 = 4; Digitals 3 and
        /// URV 1000 give 3 - 4 = -1, which is clamped to 0. A negative URV counts by its magnitude,
        /// and URV equal to int.MinValue makes Math.Abs throw OverflowException.
        /// </summary>
        public int Decimals => Math.Max(0, Digitals - Math.Abs(URV).ToString().Length);
        /// <summary>
        /// Formats in fixed point with the computed decimal count: with Decimals 4, 12.5 becomes
        /// "12.5000". The decimal separator follows the current culture because no format provider
        /// is passed.
        /// </summary>
        public string GetValueText(double value) => value.ToString("F" + Decimals);
        public NngElectricalRange() { }
        /// <summary>
        /// Takes urv before lrv, the reverse of the LRV~URV text order. Only the unit's Id and Name
        /// are copied, so later changes to that unit object do not reach this range.
        /// </summary>
        public NngElectricalRange(ElectricalCategory category, int urv, int lrv, ElectricUnit unit, int digitals, double lower, double upper)
        {
            Category = category; URV = urv; LRV = lrv; ElectricUnitId = unit.Id; UnitText = unit.Name; Digitals = digitals; Lower = lower; Upper = upper;
        }
    }
    /// <summary>
    /// Position within the custom manual stepping: Index among Count points, with display texts for
    /// the next and previous points.
    /// </summary>
    public class NngManualCustomStep
    {
        public string NextPointText { get; set; }
        public string PreviousPointText { get; set; }
        public int Count { get; set; }
        public int Index { get; set; }
    }
    /// <summary>
    /// Units are carried in the property names, Celsius for temperature and kPa for atmosphere and
    /// pressure; Height, Density and Gravity have no unit fields here.
    /// </summary>
    public class NngACHeightCorrection
    {
        public bool IsLiquid { get; set; }
        public PressureType PressureType { get; set; }
        public double Height { get; set; }
        public double Density { get; set; }
        public double Gravity { get; set; }
        public double Temperature_Celsius { get; set; }
        public double ATM_Kpa { get; set; }
        public bool IsATMRefEnable { get; set; }
        public double Pressure_Kpa { get; set; }
    }
    /// <summary>
    /// The working and inflation ranges each come as a lower and upper pair; OverWorkRange and
    /// OverInflationRange are sent as flags and are not worked out from those bounds in this type.
    /// </summary>
    public class NngAccumulatoInfo
    {
        public double AccumulatoValue { get; set; }
        public string PUnitText { get; set; }
        public bool OverWorkRange { get; set; }
        public string CheckDate { get; set; }
        public string CheckTime { get; set; }
        public int PUnitId { get; set; }
        public bool OverInflationRange { get; set; }
        public double AccumulatoWorking_Lower { get; set; }
        public double AccumulatoWorking_Upper { get; set; }
        public double AccumulatoInflation_Lower { get; set; }
        public double AccumulatoInflation_Upper { get; set; }
    }
    /// <summary>
    /// Polled operation result: IsFinish, IsSuccess and Progress are set independently and nothing
    /// in the type links them, so IsSuccess alone does not tell whether the operation has ended.
    /// NngCheckAccumulatoResult and NngCleaningValveResult follow the same pattern.
    /// </summary>
    public class NngAuxiliaryLiquidSuctionResut
    {
        public bool IsFinish { get; set; }
        public bool IsSuccess { get; set; }
        public int Progress { get; set; }
    }
    public class NngCheckAccumulatoResult
    {
        public bool IsFinish { get; set; }
        public int Progress { get; set; }
        public bool IsSuccess { get; set; }
        public double AccumulatoValue { get; set; }
        public string UnitText { get; set; }
        public bool FrontDoorIsOpen { get; set; }
        public bool OverInflationRange { get; set; }
        public bool OverWorkRange { get; set; }
    }
    public class NngCleaningValveResult
    {
        public bool IsFinish { get; set; }
        public bool IsSuccess { get; set; }
        public int Progress { get; set; }
    }
    public class NngControlRangeInfo
    {
        public List<NngControlPM> Modules { get; set; } = new List<NngControlPM>();
        /// <summary>
        /// Held apart from Modules; this type does not check that the index falls inside the list.
        /// </summary>
        public int SelectedControlRangeIndex { get; set; }
        public RangeSelectionMode Mode { get; set; }
    }
    /// <summary>
    /// Aggregate of the control settings: each nested record property starts as a new instance, and
    /// the enum-typed properties start at their value-0 member.
    /// </summary>
    public class NngControlSetupInfo
    {
        public NngVentPressure VentPressure { get; set; } = new NngVentPressure();
        public RangeSelectionMode RangeSelectionMode { get; set; }
        public NngTargetLimit TargetLimit { get; set; } = new NngTargetLimit();
        public PressureType PType { get; set; }
        public NngSlewRate ControlSlewRate { get; set; } = new NngSlewRate();
        public ZeroPointControlStrategy ZeroPointCtrlStrategy { get; set; }
        public bool IsAutoZero { get; set; }
        public NngTare Tare { get; set; } = new NngTare();
        public NngFixedATMPVInfo FixedATMPVInfo { get; set; } = new NngFixedATMPVInfo();
        public NngHeightCorrection HeightCorrection { get; set; } = new NngHeightCorrection();
        public string PressureUnitCommucationText { get; set; }
        public NngStability Stability { get; set; } = new NngStability();
        public ControlWorkingPattern ControllerMode { get; set; }
        public bool EnableSetPType { get; set; }
        /// <summary>
        /// Reuses NngSlewRate, so vent and control rates share one shape but are separate
        /// instances.
        /// </summary>
        public NngSlewRate VentSlewRate { get; set; } = new NngSlewRate();
        public int PressureUnitId { get; set; }
        public string PressureUnitText { get; set; }
        public int Decimals { get; set; }
        public bool MuteControlEnable { get; set; }
        public StepMode ManualStepMode { get; set; }
        public SetPointStrategy SetPointStrategy { get; set; }
        public NngVolumeOption VolumeOption { get; set; } = new NngVolumeOption();
        public NngVentConvertMeasure VentConvertMeasure { get; set; } = new NngVentConvertMeasure();
    }
    /// <summary>
    /// Addr and Length are ushort, so each stays within 0 through 65535. bytes has no initialiser
    /// and is null until set, and nothing ties Length to the array's length.
    /// </summary>
    public class NngControllerFramData
    {
        public byte Index { get; set; }
        public ushort Addr { get; set; }
        public ushort Length { get; set; }
        public byte[] bytes { get; set; }
    }
    public class NngControllerParameters
    {
        public int PUnitId { get; set; }
        public PressureType PressureType { get; set; }
        public RangeSelectionMode RangeSelectionMode { get; set; }
        public int SelectedRangeLogicalId { get; set; }
    }
    /// <summary>
    /// Each bound is sent both as a number and as ready text, and RangeText comes with and without
    /// the unit; this type does not derive the texts from the numbers.
    /// </summary>
    public class NngControllerRange
    {
        public bool IsSuccess { get; set; }
        public double LRV { get; set; }
        public string LRVText { get; set; }
        public double URV { get; set; }
        public string URVText { get; set; }
        public string RangeText { get; set; }
        public string RangeTextWithoutUnit { get; set; }
        public int Decimals { get; set; }
        public int Digitals { get; set; }
        public int UnitId { get; set; }
        public string UnitText { get; set; }
        public string UnitCommunicationText { get; set; }
    }
    public class NngControllerValveStatus
    {
        public byte SwitchingValve { get; set; }
        public float ControllerValveVinL { get; set; }
        public float ControllerValveVinH { get; set; }
        public float ControllerValveVoutL { get; set; }
        public float ControllerValveVoutH { get; set; }
        public float ControllerPistonOutput { get; set; }
        public float ControllerPumpSourceOutput { get; set; }
        public float ControllerPressurePML { get; set; }
        public float ControllerPressurePMH { get; set; }
        public float ControllerPumpSpeed { get; set; }
        public float ControllerPistonSpeed { get; set; }
    }
    public class NngCtrlStatusOption
    {
        public bool IsForced { get; set; }
        public bool IsSaveStauts { get; set; }
    }
    public class NngCustomStepPoints
    {
        public int UnitId { get; set; }
        public PressureType PType { get; set; }
        /// <summary>
        /// Plain point values in the unit and pressure type given beside them; the list starts
        /// empty.
        /// </summary>
        public List<double> Points { get; set; } = new List<double>();
    }
    public class NngCustomStepPointsSetting
    {
        public int UnitId { get; set; }
        public PressureType PType { get; set; }
        /// <summary>
        /// Unlike NngCustomStepPoints, the points here are NngPoint entries, each with an IsEnable
        /// flag, sent together with LRV, URV, unit text and decimal count.
        /// </summary>
        public List<NngPoint> Points { get; set; } = new List<NngPoint>();
        public double LRV { get; set; }
        public double URV { get; set; }
        public string UnitText { get; set; }
        public int Decimals { get; set; }
    }
    public class NngFanInfo
    {
        public float FanRatio { get; set; }
        public NngFanRunningMode FanRunningMode { get; set; }
    }
    public class NngFixedATMPVInfo
    {
        public double FixedATMPV { get; set; }
        public string FixedATMPVText { get; set; }
        /// <summary>
        /// FixedATMPV is a double, while its bounds FixedATMPV_Lower and FixedATMPV_Upper are ints.
        /// </summary>
        public int FixedATMPV_Lower { get; set; }
        public int FixedATMPV_Upper { get; set; }
        public int UnitId { get; set; }
        public string UnitText { get; set; }
    }
    public class NngFrontDoorInfo
    {
        public bool IsOpen { get; set; }
        public int OpenWaitingSeconds { get; set; }
        public FrontDoorExecuteStage ExecuteStage { get; set; }
        public int Progress { get; set; }
    }
    public class NngGasBoardLiveData
    {
        public GasBoardLiveDataType LiveDataType { get; set; }
        public ControllerRunningStatus CtrlStatus { get; set; }
        /// <summary>
        /// A byte, so the progress stays within 0 through 255.
        /// </summary>
        public byte CtrlExecutingProgress { get; set; }
        public int CtrlModuleIndex { get; set; }
        /// <summary>
        /// ModulesStatus, DO1, DO2 and SwitchStatusByte are held as raw bytes; this type gives no
        /// meaning to their bits.
        /// </summary>
        public byte ModulesStatus { get; set; }
        public PressureType CtrllingPressureType { get; set; }
        public double Target { get; set; }
        public double Pressure { get; set; }
        public double HighPMPressure_kPa { get; set; }
        public double LowPMPressure_kPa { get; set; }
        public double PSupply_kPa { get; set; }
        public double VSupply_kPa { get; set; }
        public double ExtPMPressure_kPa { get; set; }
        public double BPMPressure_kPa_Abs { get; set; }
        public double VIn { get; set; }
        public double VOut { get; set; }
        public double PumpPWM { get; set; }
        public byte DO1 { get; set; }
        public byte DO2 { get; set; }
        public byte SwitchStatusByte { get; set; }
        public double SwitchActionValue { get; set; }
        public double ExtVentValveOpenedRatio { get; set; }
        /// <summary>
        /// Has no initialiser and is null until set, while the four nested live-data records below
        /// start as new instances.
        /// </summary>
        public byte[] ExceptionBytes { get; set; }
        public NngGasCalibrationLiveData CalibrationLiveData { get; set; } = new NngGasCalibrationLiveData();
        public NngGasVoltageLiveData VoltageLiveData { get; set; } = new NngGasVoltageLiveData();
        public NngGasTemperatureLiveData TemperatureLiveData { get; set; } = new NngGasTemperatureLiveData();
        public NngGasCurrentLiveData CurrentLiveData { get; set; } = new NngGasCurrentLiveData();
    }
    public class NngGasCalibrationLiveData
    {
        public float IPMHRaw_kPa { get; set; }
        public float IPMLRaw_kPa { get; set; }
        public float BPMRaw_kPa { get; set; }
        public float PSupplyRaw_kPa { get; set; }
        public float VSupplyRaw_kPa { get; set; }
        public float EPMRaw_kPa { get; set; }
    }
    /// <summary>
    /// Holds doubles for VIn, VOut and Pump, where NngGasControlOutput holds floats, and adds S1,
    /// S2, VExtVent and the pump-support flag.
    /// </summary>
    public class NngGasControlInfo
    {
        public bool IsPumpAssemblySupport { get; set; }
        public double S1 { get; set; }
        public double S2 { get; set; }
        public double VIn { get; set; }
        public double VOut { get; set; }
        public double Pump { get; set; }
        public bool VVent { get; set; }
        public bool V1 { get; set; }
        public bool V2 { get; set; }
        public bool V3 { get; set; }
        public bool V4 { get; set; }
        public bool V5 { get; set; }
        public bool V6 { get; set; }
        public bool IV { get; set; }
        public float VExtVent { get; set; }
    }
    public class NngGasControlOutput
    {
        public float VIn { get; set; }
        public float VOut { get; set; }
        public float Pump { get; set; }
        public bool VVent { get; set; }
        public bool V1 { get; set; }
        public bool V2 { get; set; }
        public bool V3 { get; set; }
        public bool V4 { get; set; }
        public bool V5 { get; set; }
        public bool V6 { get; set; }
        public bool IV { get; set; }
    }
    public class NngGasCurrentLiveData
    {
        public float PumpBlockingsCurrent { get; set; }
    }
    public class NngGasTemperatureLiveData
    {
        public float PumpRPM { get; set; }
        public float SensorValveTerminalTemperature { get; set; }
    }
    public class NngGasVoltageLiveData
    {
        public float VCC_D24V { get; set; }
        public float VCC_D12V { get; set; }
        public float VCC_D12V_ADJ { get; set; }
        public float VCC_D7V { get; set; }
        public float VCC_SOURCE_CDP7V { get; set; }
        public float VCC_SOURCE_CDP7V1 { get; set; }
        public float VCC_CDP7V { get; set; }
        public float VCC_EX_CDP7V { get; set; }
        public float VCC_D5V { get; set; }
        public float A_3V3 { get; set; }
    }
    public class NngHeightCorrection
    {
        public bool Enabled { get; set; }
        public bool IsMetric { get; set; }
        public double Height { get; set; }
        public double Density { get; set; }
        public double Gravity { get; set; }
        public double Temperature { get; set; }
        public int TemperatureUnitId { get; set; }
        public double Temperature_Celsius { get; set; }
        public double TemperatureLowerLimit { get; set; }
        public double TemperatureUpperLimit { get; set; }
        public string TemperatureUnitText { get; set; }
    }
    /// <summary>
    /// Liquid-board counterpart of NngGasBoardLiveData: the nested calibration, voltage,
    /// temperature, current and control records start as new instances, and ExceptionBytes is null
    /// until set.
    /// </summary>
    public class NngLiquidBoardLiveData
    {
        public LiquidBoardLiveDataType LiveDataType { get; set; }
        public ControllerRunningStatus CtrlStatus { get; set; }
        public byte CtrlExecutingProgress { get; set; }
        public int CtrlModuleIndex { get; set; }
        public byte ModulesStatus { get; set; }
        public double CtrlModulePressureRaw { get; set; }
        public PressureType PressureType { get; set; }
        public double Pressure { get; set; }
        public double Target { get; set; }
        public double PumpSourcePressure { get; set; }
        public double SuperchargeFrontPressure { get; set; }
        public double PistonPosition { get; set; }
        public double IPMH_kPa_InnerPType { get; set; }
        public double ExtAPressure { get; set; }
        public double ExtBPressure { get; set; }
        public double Atmosphere { get; set; }
        public byte AtmReferenceValue { get; set; }
        public byte SwitchByte { get; set; }
        public double ExternalVentValveOpendRatio { get; set; }
        public byte[] ExceptionBytes { get; set; }
        public NngLiquidCalibrationLiveData CalibrationData { get; set; } = new NngLiquidCalibrationLiveData();
        public NngLiquidVoltageLiveData VoltageLiveData { get; set; } = new NngLiquidVoltageLiveData();
        public NngLiquidTemperatureData TemperatureData { get; set; } = new NngLiquidTemperatureData();
        public NngLiquidCurrentData CurrentData { get; set; } = new NngLiquidCurrentData();
        public NngLiquidCtrlInformationData CtrlInformationData { get; set; } = new NngLiquidCtrlInformationData();
    }
    public class NngLiquidCalibrationLiveData
    {
        public float BPMRaw_kPa { get; set; }
        public float EPMRaw_kPa { get; set; }
        public float IPMHRaw_kPa { get; set; }
        public float IPMLRaw_kPa { get; set; }
        public float PSupplyRaw_kPa { get; set; }
        public float PumpSourcePinRaw { get; set; }
        public float SuperchargeFrontPctlRaw { get; set; }
        public float VSupplyRaw_kPa { get; set; }
    }
    /// <summary>
    /// Each pressure appears twice, once with the _KPa suffix and once without; the type holds both
    /// and converts neither into the other.
    /// </summary>
    public class NngLiquidCircuitInfo
    {
        public double PML_KPa { get; set; }
        public double PML { get; set; }
        public double PMH_KPa { get; set; }
        public double PMH { get; set; }
        public double Pin_KPa { get; set; }
        public double Pin { get; set; }
        public double Pctl_KPa { get; set; }
        public double Pctl { get; set; }
        public float VinL { get; set; }
        public float VoutL { get; set; }
        public float VinH { get; set; }
        public float VoutH { get; set; }
        public byte OpenCloseValves { get; set; }
        public float PumpOut { get; set; }
        public float PumpRpm { get; set; }
        public float PumpCurrent { get; set; }
        public float PistonOut { get; set; }
        public float PistonPos { get; set; }
        public float PistonRpm { get; set; }
    }
    public class NngLiquidCtrlInformationData
    {
        public float ControlPMHPressure { get; set; }
        public float ControlPMLPressure { get; set; }
        public float ControlValveVinH { get; set; }
        public float ControlValveVinL { get; set; }
        public float ControlValveVoutH { get; set; }
        public float ControlValveVoutL { get; set; }
        public byte OpenCloseValves { get; set; }
        public float PistonOutput { get; set; }
        public float PistonSpeed { get; set; }
        public float PumpSourceOutput { get; set; }
        public float PumpSpeed { get; set; }
    }
    public class NngLiquidCurrentData
    {
        public float HinValveCurrent { get; set; }
        public float HoutValveCurrent { get; set; }
        public float IsolationValveCurrent { get; set; }
        public float LinValveCurrent { get; set; }
        public float LoutValveCurrent { get; set; }
        public float PumpBlockingsCurrent { get; set; }
        public float PumpCurrent { get; set; }
    }
    public class NngLiquidTemperatureData
    {
        public float CtrlBoardTemperature { get; set; }
        public float PumpRPM { get; set; }
        public float SensorValveTerminalTemperature { get; set; }
    }
    public class NngLiquidVoltageLiveData
    {
        public float Grating5V { get; set; }
        public float P12V { get; set; }
        public float P24V { get; set; }
        public float P5V { get; set; }
        public float P5VForCtrlingModule { get; set; }
        public float P7V { get; set; }
        public float P7VForExtModule { get; set; }
        public float PowerVoltage { get; set; }
    }
    /// <summary>
    /// Full live snapshot for clients: scalar status, range and unit fields, plus nested step,
    /// front-door, diagnosis, board, statistics and electrical records. Every nested record and
    /// list starts as a new instance, so a fresh snapshot can be walked without null checks;
    /// ExceptionBytes and the strings start null.
    /// </summary>
    public class NngLiveData
    {
        public ControllerRunningStatus ControlStatus { get; set; }
        public bool IsStabled { get; set; }
        public int UnitID { get; set; }
        public double LRV { get; set; }
        public double URV { get; set; }
        public SystemStatus SystemStatus { get; set; }
        public ControllerBoardType BoardType { get; set; }
        public ControlBoardCategory ControlBoardCategory { get; set; }
        public PressureMedium Medium { get; set; }
        public bool IsPumpAssemblySupport { get; set; }
        public bool HasElecPressureRugulator { get; set; }
        public double SupplySourceUpperLimit { get; set; }
        public double SupplySourceTestUpperLimit { get; set; }
        public string RangeId { get; set; }
        public int RangeLogicalId { get; set; }
        public string RangeText { get; set; }
        public double TargetValue { get; set; }
        public RangeSelectionMode RangeSelectionMode { get; set; }
        public BoardPMType ControllerPMType { get; set; }
        public ControlWorkingPattern ControllerMode { get; set; }
        public PressureType PType { get; set; }
        public bool SetPointLimitsEnable { get; set; }
        public bool MuteControlEnable { get; set; }
        public bool VolumeTypeIsFixed { get; set; }
        public bool AutoZeroEnable { get; set; }
        public bool HeightCorrectionEnable { get; set; }
        public bool TareEnable { get; set; }
        public bool FilterEnable { get; set; }
        public bool SlewRateLimitEnable { get; set; }
        public bool VentSlewRateLimitEnable { get; set; }
        public string TargetValueText { get; set; }
        public string UnitText { get; set; }
        public string UnitName { get; set; }
        /// <summary>
        /// Value is the number and ValueText its display form, sent separately; Digits and Decimals
        /// are also sent rather than derived here.
        /// </summary>
        public double Value { get; set; }
        public string ValueText { get; set; }
        public int Digits { get; set; }
        public int Decimals { get; set; }
        public double HeightCorrectionValue { get; set; }
        public bool IsOverRange { get; set; }
        public int ControlExecutinngProgress { get; set; }
        public byte PMStatus { get; set; }
        public BoardPMType ATMType { get; set; }
        public int AutoZeroExecutedCount { get; set; }
        public double Atm_kPa_Abs { get; set; }
        public NngManualStepInfo ManualStepInfo { get; set; } = new NngManualStepInfo();
        public bool LiveDiagnosisAlarm { get; set; }
        public NngRealTimeInfo RealTimeInfo { get; set; } = new NngRealTimeInfo();
        public string InnerPVText { get; set; }
        public string OuterPVText { get; set; }
        public bool NormalDisplay { get; set; }
        public byte ExtendInterfaceStatus { get; set; }
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        public List<ExtendInterfaceOutputMode> ExtendInterfaceDOMode { get; set; } = new List<ExtendInterfaceOutputMode>();
        public NngAutoStepRunningInfo AutoStepInfo { get; set; } = new NngAutoStepRunningInfo();
        public NngFrontDoorInfo FrontDoorInfo { get; set; } = new NngFrontDoorInfo();
        public SwitchCategory PressureSwitchCategory { get; set; }
        public NngDiagnosisCollections ImportanceUsersDiagnosis { get; set; } = new NngDiagnosisCollections();
        public NngDiagnosisCollections CommonUserDiagnosis { get; set; } = new NngDiagnosisCollections();
        public double CalibrationPMValue { get; set; }
        /// <summary>
        /// Nullable, so null is a third state apart from true and false.
        /// </summary>
        public bool? CalibrationIsStabled { get; set; }
        public NngLoadVolumeExpanderInfo LoadVolumeExpanderInfo { get; set; } = new NngLoadVolumeExpanderInfo();
        public byte[] ExceptionBytes { get; set; }
        /// <summary>
        /// The property has the same name as its type, so inside this class the name
        /// NngLiquidCircuitInfo can refer to either.
        /// </summary>
        public NngLiquidCircuitInfo NngLiquidCircuitInfo { get; set; } = new NngLiquidCircuitInfo();
        public NngLiquidBoardLiveData LiquidBoardLiveData { get; set; } = new NngLiquidBoardLiveData();
        public NngGasBoardLiveData GasBoardLiveData { get; set; } = new NngGasBoardLiveData();
        public NngGasControlInfo NngGasCtrlInfo { get; set; } = new NngGasControlInfo();
        public NngStatisticsInfo StatisticsInfo { get; set; } = new NngStatisticsInfo();
        public string RateUnitText { get; set; }
        public List<string> AuxiliaryInfo { get; set; } = new List<string>();
        public NngElectricalInfos ElectricalInfo { get; set; } = new NngElectricalInfos();
        public SetPointStrategy CurrentSetPointStrategy { get; set; }
        public double TareValue { get; set; }
        public string UnitCommunicationText { get; set; }
        public NngAAEONInfo AAEONInfo { get; set; } = new NngAAEONInfo();
        public string RangeASCIIText { get; set; }
        public double FiltedValue { get; set; }
    }
    public class NngLoadVolumeExpanderInfo
    {
        public string ExternalPVText { get; set; }
        public string InternalPVText { get; set; }
        public int ExpanderStep { get; set; }
        public bool IsBoardStopOutput { get; set; }
        public ReciprocationExecuteStage ExecuteStage { get; set; }
        public int ExpanderErrorCode { get; set; }
    }
    /// <summary>
    /// Holds the value-step and the custom-step records at the same time, each created up front;
    /// ManualStepMode sits beside them, and this type does not clear the one not in use.
    /// </summary>
    public class NngManualStepInfo
    {
        public StepMode ManualStepMode { get; set; }
        public NngManualValueStep ValueStep { get; set; } = new NngManualValueStep();
        public NngManualCustomStep CustomStep { get; set; } = new NngManualCustomStep();
    }
    public class NngManualValueStep
    {
        public string ValueStepText { get; set; }
    }
    /// <summary>
    /// Carries the tolerance both as a percent and as an absolute value with a unit id;
    /// IsStabilityValueInPercent is a separate flag, and neither value is computed from the other
    /// here.
    /// </summary>
    public class NngMeasureStability
    {
        public string RangeId { get; set; }
        public bool Enabled { get; set; }
        public bool IsStabilityValueInPercent { get; set; }
        public double StabilityValueInPercent { get; set; }
        public double StabilityValue { get; set; }
        public int StabilityUnitId { get; set; }
        public int StabilityTime { get; set; }
    }
    public class NngMeteorologyInfo
    {
        public MeteorologyMode Mode { get; set; }
        public bool IsMeteorologyVersion { get; set; }
    }
    public class NngMftParametersSetting
    {
        /// <summary>
        /// The nested control pressure range, the filter record and the logo list start as new
        /// instances; CurrentLogoName is a separate string and is not checked against LogoNames.
        /// </summary>
        public PressureMedium Medium { get; set; }
        public bool CheckFrontDoor { get; set; }
        public int FrontDoor_OpenWaitingTimeSeconds { get; set; }
        public float DrvLowPower { get; set; }
        public bool CPSAutoCheckEnable { get; set; }
        public bool VolumeTypeIsFixed { get; set; }
        public int VolumeML { get; set; }
        public bool EditControlPressureRangeEnable { get; set; }
        public NngSystemControlPressureRange SystemControlPressureRange { get; set; } = new NngSystemControlPressureRange();
        public string CurrentLogoName { get; set; }
        public List<string> LogoNames { get; set; } = new List<string>();
        public bool DeadBandSelfAdaptiveEnable { get; set; }
        public NngBoarPMFilter BoarPMFilter { get; set; } = new NngBoarPMFilter();
        public bool IsSupportElectronicDecompressorShootThrough { get; set; }
        public bool ElectronicDecompressorShootThrough { get; set; }
        public bool EditPumpBlockingsCurrentEnable { get; set; }
        public float PumpBlockingsCurrent { get; set; }
    }
    /// <summary>
    /// Groups the two setting sets; both are created with the record, so either can be filled on
    /// its own.
    /// </summary>
    public class NngParameterSetting
    {
        public NngMftParametersSetting MftParameterSetting { get; set; } = new NngMftParametersSetting();
        public NngUserParameterSetting UserParameterSetting { get; set; } = new NngUserParameterSetting();
    }
    public class NngPoint
    {
        public double PointValue { get; set; }
        public bool IsEnable { get; set; }
    }
    public class NngRange
    {
        public double LRV { get; set; }
        public double URV { get; set; }
        public string UnitCommunicationText { get; set; }
        public int UnitId { get; set; }
        public string UnitText { get; set; }
    }
    public class NngSetExtendInfo
    {
        /// <summary>
        /// Starts empty, so a request with no ids carries a zero-length list.
        /// </summary>
        public List<string> ExtendInfoIds { get; set; } = new List<string>();
    }
    public class NngSetPType
    {
        public PressureType PType { get; set; }
    }
    public class NngSetTarget
    {
        public double TargetValue { get; set; }
        public int UnitId { get; set; }
        public PressureType PType { get; set; }
        /// <summary>
        /// Unlike the other properties, setPointStrategyEnable starts lower case, and code must use
        /// that exact name.
        /// </summary>
        public bool setPointStrategyEnable { get; set; }
    }
    public class NngSetUnit
    {
        public string RangeId { get; set; }
        public int UnitId { get; set; }
    }
    /// <summary>
    /// Rates are held both per second and per the time unit in RateUnitId, each with lower and
    /// upper bounds, plus texts; no conversion between the two happens in this type.
    /// </summary>
    public class NngSlewRate
    {
        public byte SlewRateType { get; set; }
        public double SlewRateValuePerTime { get; set; }
        public int PressureUnitId { get; set; }
        public int RateUnitId { get; set; }
        public double ControlPressureRateLowerPerSecond { get; set; }
        public double ControlPressureRateLowerPerTime { get; set; }
        public double ControlPressureRateUpperPerSecond { get; set; }
        public double ControlPressureRateUpperPerTime { get; set; }
        public string PressureUnitText { get; set; }
        public string RateUnitText { get; set; }
        public double SlewRateValuePerSecond { get; set; }
        public string SlewRateValuePerTimeText { get; set; }
        public string UnitCommunicationText { get; set; }
        public string UnitText { get; set; }
    }
    public class NngStability
    {
        public bool IsStabilityValueInPercent { get; set; }
        public double StabilityValueInPercent { get; set; }
        public double StabilityValue { get; set; }
        public int StabilityUnitId { get; set; }
        /// <summary>
        /// StabilityTime comes with StabilitySecondLower and StabilitySecondUpper as plain data;
        /// nothing here keeps it between them.
        /// </summary>
        public int StabilityTime { get; set; }
        public int StabilitySecondLower { get; set; }
        public int StabilitySecondUpper { get; set; }
        public string StabilityText { get; set; }
        public string StabilityTimeText { get; set; }
        public string StabilityUnitText { get; set; }
        public double StabilityValueInPercentLower { get; set; }
        public double StabilityValueInPercentUpper { get; set; }
        public double StabilityValueLower { get; set; }
        public double StabilityValueUpper { get; set; }
    }
    public class NngSystemControlPressureRange
    {
        public double ControlPressureLower { get; set; }
        public double ControlPressureUpper { get; set; }
        public int ControlPressureUnitId { get; set; }
        public PressureType ControlPressurePType { get; set; }
        public string ControlPressureRange { get; set; }
        public string ControlPressureUnitText { get; set; }
    }
    public class NngTare
    {
        public bool Enabled { get; set; }
        public double TareValue { get; set; }
        public int TareUnitId { get; set; }
        public string TareValueText { get; set; }
        public string TareUnitText { get; set; }
    }
    /// <summary>
    /// Three bound pairs travel together: Lrv and Urv, the same without the set-point limit, and
    /// the alarm bounds; this type does not relate them.
    /// </summary>
    public class NngTargetInfo
    {
        public int UnitId { get; set; }
        public PressureType PType { get; set; }
        public double Lrv { get; set; }
        public double Urv { get; set; }
        public string UnitText { get; set; }
        public bool InputZeroEnable { get; set; }
        public string TargetValueText { get; set; }
        public string UnitCommunicationText { get; set; }
        public double LrvWithoutSetpointLimit { get; set; }
        public double UrvWithouSetpointLimit { get; set; }
        public double Alarm_Lrv { get; set; }
        public double Alarm_Urv { get; set; }
    }
    /// <summary>
    /// The numeric limits come with ready text forms such as LowerLimitText and LrvText, which this
    /// type does not derive.
    /// </summary>
    public class NngTargetLimit
    {
        public bool Enabled { get; set; }
        public double Lrv { get; set; }
        public double Urv { get; set; }
        public int UnitId { get; set; }
        public PressureType PType { get; set; }
        public double LowerLimit { get; set; }
        public string LowerLimitText { get; set; }
        public string LrvText { get; set; }
        public string TargetLimitText { get; set; }
        public string UnitText { get; set; }
        public double UpperLimit { get; set; }
        public string UpperLimitText { get; set; }
        public string UrvText { get; set; }
    }
    public class NngUserParameterSetting
    {
        public bool EditZeroReturnerLimitEnable { get; set; }
        public NngWarningWindowSetting WarningWindowSetting { get; set; } = new NngWarningWindowSetting();
        /// <summary>
        /// Nullable, so null is distinct from a limit of 0 kPa.
        /// </summary>
        public double? ZeroReturnerLimitPressurekPa { get; set; }
    }
    public class NngValueModeStepValue
    {
        public double StepValue { get; set; }
        public int PressureUnitId { get; set; }
    }
    public class NngVentConvertMeasure
    {
        public bool Enable { get; set; }
        public int DwellSeconds { get; set; }
        /// <summary>
        /// The bounds default to 0 and 600 seconds, while DwellSeconds itself starts at 0; no
        /// setter clamps DwellSeconds to them.
        /// </summary>
        public int DwellSecondsLower { get; set; } = 0;
        public int DwellSecondsUpper { get; set; } = 600;
    }
    public class NngVentPressure
    {
        public double VentPressureValue { get; set; }
        public int UnitId { get; set; }
        public PressureType PType { get; set; }
        public string UnitCommunicationText { get; set; }
        public string UnitText { get; set; }
        public double VentPressureLower { get; set; }
        public double VentPressureUpper { get; set; }
        public string VentPressureValueText { get; set; }
    }
    /// <summary>
    /// Mirrors VolumeTypeIsFixed and VolumeML in NngMftParametersSetting; the two records are
    /// separate objects and nothing here keeps them in step.
    /// </summary>
    public class NngVolumeOption
    {
        public bool VolumeTypeIsFixed { get; set; }
        public int VolumeML { get; set; }
    }
}
