/*
 * Plain data carriers that travel as messages: single-value wrappers for bool, byte, double,
 * float, int and string, list and array wrappers, a result record with a success flag, an integer
 * code and optional parameters, and composite setup and status records that nest one another. The
 * types hold no logic beyond constructors that copy their arguments into properties. A caller
 * fills any of them either through a constructor or by setting properties one by one. Most
 * collection and nested-model properties start as new empty instances, so a fresh record can be
 * walked without null checks; the exceptions are noted where they occur.
 */
using IXVOTRA.Common.Enum;
using Obdalio.Core;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;

// Message models: plain data that travels between the service (017) and its clients (022, 023, 027).
namespace IXVOTRA.NngComm.BusinessModel
{
    /// <summary>
    /// Each wrapper keeps a parameterless constructor next to the value constructor, so an instance
    /// can be created empty and filled through the setter; an empty one holds the type's default
    /// value, here false.
    /// </summary>
    public class NngBooleanModel
    {
        public bool BooleanValue { get; set; }
        public NngBooleanModel() { }
        public NngBooleanModel(bool value) { BooleanValue = value; }
    }
    public class NngByteModel
    {
        public byte ByteValue { get; set; }
        public NngByteModel() { }
        public NngByteModel(byte value) { ByteValue = value; }
    }
    public class NngDoubleModel
    {
        public double DoubleValue { get; set; }
        public NngDoubleModel() { }
        public NngDoubleModel(double value) { DoubleValue = value; }
    }
    public class NngFloatModel
    {
        /// <summary>
        /// The float lives in FloatModel, not in a property named like the siblings' BooleanValue
        /// or DoubleValue, so code that reads this wrapper must use that exact name.
        /// </summary>
        public float FloatModel { get; set; }
        public NngFloatModel() { }
        public NngFloatModel(float value) { FloatModel = value; }
    }
    public class NngIntgerModel
    {
        public int IntgerValue { get; set; }
        public NngIntgerModel() { }
        public NngIntgerModel(int value) { IntgerValue = value; }
    }
    public class NngStringModel
    {
        /// <summary>
        /// StringValue is null on a parameterless instance; only the value constructor or the
        /// setter gives it content.
        /// </summary>
        public string StringValue { get; set; }
        public NngStringModel() { }
        public NngStringModel(string value) { StringValue = value; }
    }
    public class NngIntgerArrayModel
    {
        public int Count { get; set; }
        /// <summary>
        /// Starts as a zero-length array, so a parameterless instance never reads as null, and
        /// Count is 0 to match.
        /// </summary>
        public int[] IntgerArrayValue { get; set; } = new int[0];
        public NngIntgerArrayModel() { }
        /// <summary>
        /// Only this constructor matches Count to the array length: new NngIntgerArrayModel(3)
        /// gives Count 3 and {0, 0, 0}. Setting either property later leaves the other unchanged,
        /// and a negative count makes the array creation throw OverflowException.
        /// </summary>
        public NngIntgerArrayModel(int count) { Count = count; IntgerArrayValue = new int[count]; }
    }
    public class NngListBooleanModel
    {
        public List<bool> ListValue { get; set; } = new List<bool>();
        public NngListBooleanModel() { }
        /// <summary>
        /// Stores the caller's list itself, not a copy, so later changes to that list show through
        /// ListValue; passing null replaces the default empty list with null. The other list
        /// wrappers below follow the same rule.
        /// </summary>
        public NngListBooleanModel(List<bool> value) { ListValue = value; }
    }
    public class NngListFloatModel
    {
        public List<float> ListValue { get; set; } = new List<float>();
        public NngListFloatModel() { }
        public NngListFloatModel(List<float> value) { ListValue = value; }
    }
    public class NngListIntgerModel
    {
        public List<int> ListIntgerValue { get; set; } = new List<int>();
        public NngListIntgerModel() { }
        public NngListIntgerModel(List<int> value) { ListIntgerValue = value; }
    }
    public class NngListStringModel
    {
        public List<string> ListStringValue { get; set; } = new List<string>();
        public NngListStringModel() { }
        public NngListStringModel(List<string> value) { ListStringValue = value; }
    }
    public class NngResultModel
    {
        public bool IsSuccess { get; set; }
        /// <summary>An APIResultCode value.</summary>
        public int Code { get; set; }
        /// <summary>
        /// Has no initialiser, so Parameters stays null unless the three-argument constructor or
        /// the setter supplies an array.
        /// </summary>
        public string[] Parameters { get; set; }
        public NngResultModel() { }
        /// <summary>
        /// Leaves Code at 0 and Parameters null.
        /// </summary>
        public NngResultModel(bool isSuccess) { IsSuccess = isSuccess; }
        /// <summary>
        /// Chains to the one-argument constructor to set IsSuccess, then stores the enum's
        /// underlying integer; a reader casts Code back to APIResultCode to compare it.
        /// </summary>
        public NngResultModel(bool isSuccess, APIResultCode code) : this(isSuccess) { Code = (int)code; }
        public NngResultModel(bool isSuccess, APIResultCode code, string[] parameters) : this(isSuccess, code) { Parameters = parameters; }
    }
    public class NngSelfCalibration
    {
        public byte SelfCalibrationType { get; set; }
        public bool IsStart { get; set; }
        public NngCalibrationRole Role { get; set; }
        public NngSelfCalibration() { }
        /// <summary>
        /// Copies all three arguments; the parameterless constructor leaves the type at 0, IsStart
        /// false and Role at its value-0 member.
        /// </summary>
        public NngSelfCalibration(byte selfCalibrationType, bool isStart, NngCalibrationRole role)
        {
            SelfCalibrationType = selfCalibrationType; IsStart = isStart; Role = role;
        }
    }
    public class NngSelfCalibrationDate
    {
        public byte SelfCalibrationType { get; set; }
        public NngCalibrationRole Role { get; set; }
        /// <summary>
        /// Nullable, so null stands apart from any real date; the one-argument constructor sets
        /// only Date, and the two-argument one sets only type and role and leaves Date null.
        /// </summary>
        public DateTime? Date { get; set; }
        public NngSelfCalibrationDate() { }
        public NngSelfCalibrationDate(DateTime? date) { Date = date; }
        public NngSelfCalibrationDate(byte selfCalibrationType, NngCalibrationRole role) { SelfCalibrationType = selfCalibrationType; Role = role; }
        /// <summary>
        /// Chains to the type-and-role constructor, then stores a non-null date; unlike the
        /// one-argument form, it cannot pass null.
        /// </summary>
        public NngSelfCalibrationDate(byte selfCalibrationType, NngCalibrationRole role, DateTime date) : this(selfCalibrationType, role) { Date = date; }
    }
    public class NngControlPMRange
    {
        public int ControlRangeIndex { get; set; }
        public string RangeText { get; set; }
        public string RangeId { get; set; }
        public string RangeTextWithoutUnit { get; set; }
        public string UnitText { get; set; }
        public int RangeIndex { get; set; }
        public string RangeIndexName { get; set; }
        public bool IsSelected { get; set; }
        public double URV { get; set; }
        public double LRV { get; set; }
    }
    public class NngAutoTune
    {
        public NngCalibrationRole Role { get; set; }
        public DateTime? Date { get; set; }
    }
    public class NngByteArrayModel
    {
        /// <summary>
        /// ByteValue has no initialiser and is null on a parameterless instance.
        /// </summary>
        public byte[] ByteValue { get; set; }
    }
    public class NngConST850Config
    {
        public bool IsCC30Enabled { get; set; }
        public bool IsExpansionInterfaceEnabled { get; set; }
        public bool IsExternalPMEnabled { get; set; }
        public bool IsHighPrecisionPMEnabled { get; set; }
        public double AllowedPrecisionLowLimit { get; set; }
        public double AllowedPrecisionHighLimit { get; set; }
    }
    public class NngCustomStabilityThreshold
    {
        public double StabilityValueInPercentLower { get; set; }
        public double StabilityValueInPercentUpper { get; set; }
        public double StabilityValueLower { get; set; }
        public double StabilityValueUpper { get; set; }
        public int StabilityValueUnitId { get; set; }
        public int StabilitySecondLower { get; set; }
        public int StabilitySeccondUpper { get; set; }
        public string StabilityValueUnitText { get; set; }
    }
    public class NngElectricalMeasureSetupInfo
    {
        /// <summary>
        /// The list starts empty; its element type, NnsgElectricalMeasureCategorySetupInfo, is
        /// declared at the end of this namespace.
        /// </summary>
        public List<NnsgElectricalMeasureCategorySetupInfo> CategorySetupInfoList { get; set; } = new List<NnsgElectricalMeasureCategorySetupInfo>();
    }
    public class NngGPIBInfo
    {
        public int Address { get; set; }
        public string PortName { get; set; }
    }
    public class NngMeasureSetupInfo
    {
        /// <summary>
        /// The nested electrical setup, the filter and the module list start as new instances, so a
        /// chain such as ElectricalMeasureSetupInfo.CategorySetupInfoList.Count is valid on a fresh
        /// record.
        /// </summary>
        public NngElectricalMeasureSetupInfo ElectricalMeasureSetupInfo { get; set; } = new NngElectricalMeasureSetupInfo();
        public NngFilter Filter { get; set; } = new NngFilter();
        public BoardPMType BoardPMType { get; set; }
        public List<NngMeasureSetupInfoModule> Modules { get; set; } = new List<NngMeasureSetupInfoModule>();
        public PressureType PType { get; set; }
        public int UnitId { get; set; }
        public string UnitText { get; set; }
        public int Resolution { get; set; }
        public string RangeText { get; set; }
        public int Decimals { get; set; }
        public string RangeId { get; set; }
    }
    public class NngModuleCalibrationRemind
    {
        /// <summary>
        /// Each of the three reminder slots starts as its own NngRemindTime, with Enable false and
        /// RemindDate at DateTime's default value.
        /// </summary>
        public NngRemindTime InnerModuleRemindTime { get; set; } = new NngRemindTime();
        public NngRemindTime ExterModuleRemindTime { get; set; } = new NngRemindTime();
        public NngRemindTime ATMModuleRemindTime { get; set; } = new NngRemindTime();
    }
    public class NngPMCollection
    {
        public List<NngPMInfo> PModules { get; set; } = new List<NngPMInfo>();
    }
    public class NngPMInfo
    {
        public bool IsOnline { get; set; }
        public BoardPMType PMType { get; set; }
        public string Version { get; set; }
        public string SN { get; set; }
        public List<NngPMRangeInfo> Ranges { get; set; } = new List<NngPMRangeInfo>();
    }
    public class NngPMRangeInfo
    {
        public string RangeText { get; set; }
        public string Accuracy { get; set; }
    }
    public class NngParametersPreview
    {
        public ControlWorkingPattern ControllerMode { get; set; }
        public NngSlewRate SlewRate { get; set; } = new NngSlewRate();
        public NngStability ControlStability { get; set; } = new NngStability();
        public NngHeightCorrection HeightCorrection { get; set; } = new NngHeightCorrection();
        public NngTare Tare { get; set; } = new NngTare();
        public NngSlewRate VentSlewRate { get; set; } = new NngSlewRate();
        public List<NngModelFilterInfo> FilterList { get; set; } = new List<NngModelFilterInfo>();
    }
    public class NngPrimaryRangeTransferInfo
    {
        public BoardPMType pMType { get; set; }
        public int UnitId { get; set; }
    }
    public class NngProcessDiagnosticMessages
    {
        public string DiagnosticMessage { get; set; }
        public bool DiagnosticResult { get; set; }
    }
    public class NngRemindTime
    {
        public bool Enable { get; set; }
        public RemindType Type { get; set; }
        public DateTime RemindDate { get; set; }
        /// <summary>
        /// A ushort, so the day count runs from 0 through 65535 and cannot be negative.
        /// </summary>
        public ushort RemindDays { get; set; }
    }
    public class NngSetupParameters
    {
        /// <summary>
        /// Unlike most collections here, the dictionary has no initialiser and is null until it is
        /// set.
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; }
    }
    public class NngSlewRateThreshold
    {
        public double SlewRateLower { get; set; }
        public double SlewRateUpper { get; set; }
        public int PressureUnitId { get; set; }
        public string PressureUnitText { get; set; }
    }
    public class NngStabilitySetting
    {
        public double StabilityValueInPercent { get; set; }
        public int StabilitySecond { get; set; }
        public string UnitText { get; set; }
    }
    public class NngStatusModeSystemStatus
    {
        public ExtendInterfaceSystemStatus Status { get; set; }
        public bool Selected { get; set; }
    }
    public class NngUnitConvertOption
    {
        public Unit DestinationUnit { get; set; }
        public Unit SourceUnit { get; set; }
        public double SourceValue { get; set; }
    }
    public class NnsgElectricalMeasureCategorySetupInfo
    {
        public ElectricalCategory Category { get; set; }
        public List<int> DigtalsList { get; set; } = new List<int>();
        /// <summary>
        /// A single int held apart from DigtalsList; nothing in this type requires it to be one of
        /// the listed values.
        /// </summary>
        public int CurrentDigitals { get; set; }
    }
    /// <summary>
    /// Bluetooth adapter state as the service publishes it.
    /// </summary>
    public class NngBluetooth
    {
        public bool IsOnline { get; set; }
        public bool IsTurnON { get; set; }
        public bool IsConnected { get; set; }
        public string Name { get; set; }
        public string MAC { get; set; }
        /// <summary>
        /// Starts empty, so an adapter with no connected devices is reported with a zero-length
        /// list rather than null.
        /// </summary>
        public List<NngBluetoothDevice> ConnectedDevices { get; set; } = new List<NngBluetoothDevice>();
    }
    public class NngBluetoothDevice
    {
        public string Name { get; set; }
        public string MacAddress { get; set; }
    }
}
