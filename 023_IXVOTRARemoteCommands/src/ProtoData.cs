/*
 * Declares the protobuf-net contracts for controller live data and device information.
 * ALinkLiveData nests a control-module record, a measurement channel and a list of extend infos.
 * ExtendInfo travels polymorphically as its statistics or switch subtype. Enums are sent as their
 * integer values, so member order in MesaureState, MeasureType and SwitchState fixes what goes on
 * the wire.
 */
using IXVOTRA.Common.Enum;
using Obdalio.Core;
using Obdalio.Core.Switch;
using ProtoBuf;

// The protobuf records the remote commands send (SYSTem live data upload, device info): fields as the
// commands fill them, numbered in that order.
namespace ProtoData
{
    [ProtoContract]
    public class ALinkLiveData
    {
        /// <summary>
        /// Tag numbers, not property names, identify fields on the wire, so changing or reusing a
        /// tag breaks readers of existing data.
        /// </summary>
        [ProtoMember(1)] public ControllerRunningStatus ControlState { get; set; }
        [ProtoMember(2)] public bool CPS { get; set; }
        [ProtoMember(3)] public double Step { get; set; }
        [ProtoMember(4)] public bool DoorState { get; set; }
        [ProtoMember(5)] public int Decimal { get; set; }
        [ProtoMember(6)] public string UnitName { get; set; }
        [ProtoMember(7)] public int UnitId { get; set; }
        [ProtoMember(8)] public double SetPoint { get; set; }
        [ProtoMember(9)] public bool IsExtModuleOnline { get; set; }
        [ProtoMember(10)] public ControlWorkingPattern ControlMode { get; set; }
        [ProtoMember(11)] public bool IsAutoRange { get; set; }
        [ProtoMember(12)] public bool IsRunCPS { get; set; }
        [ProtoMember(13)] public SystemStatus SystemStatus { get; set; }
        [ProtoMember(14)] public ControlModuleInfo CurrentModuleInfo { get; set; }
        [ProtoMember(15)] public MeasureChannel Measure { get; set; }
        /// <summary>
        /// Each element carries its ProtoInclude subtype marker, so a reader gets ExtendStatistics
        /// or ExtendSwitch back.
        /// </summary>
        [ProtoMember(16)] public List<ExtendInfo> ExtendInfos { get; set; }
    }

    [ProtoContract]
    public class ControlModuleInfo
    {
        [ProtoMember(1)] public BoardPMType ModuleType { get; set; }
        [ProtoMember(2)] public string Range { get; set; }
        [ProtoMember(3)] public double Value { get; set; }
        [ProtoMember(4)] public bool Stable { get; set; }
        [ProtoMember(5)] public PressureType PressureType { get; set; }
        [ProtoMember(6)] public bool IsFilterEnable { get; set; }
        [ProtoMember(7)] public bool IsTareEnable { get; set; }
        [ProtoMember(8)] public bool IsHeightCorrection { get; set; }
        [ProtoMember(9)] public double TareValue { get; set; }
        [ProtoMember(10)] public string RawValueText { get; set; }
        [ProtoMember(11)] public bool SlewRateLimitEnable { get; set; }
        [ProtoMember(12)] public bool VentSlewRateLimitEnable { get; set; }
        [ProtoMember(13)] public bool SetPointLimitsEnable { get; set; }
        /// <summary>
        /// Declared just below; its wire values are 0, 1 and 2 in declaration order.
        /// </summary>
        [ProtoMember(14)] public MesaureState MesaureState { get; set; }
    }

    public enum MesaureState { Normal, OverRange, DiagnosisAlarm }

    [ProtoContract]
    public class MeasureChannel
    {
        [ProtoMember(1)] public double Value { get; set; }
        [ProtoMember(2)] public int Decimals { get; set; }
        [ProtoMember(3)] public MeasureType Type { get; set; }
    }

    /// <summary>
    /// The electrical measurement kind, under the names of ElectricalCategory (parsed from its text).
    /// </summary>
    public enum MeasureType
    {
        /// <summary>
        /// Values run from 0 in declaration order. The C-prefixed names at the end are aliases,
        /// e.g. C10V equals _10V (3), so parsing either text gives the same value. Formatting that
        /// value back to text may yield either name.
        /// </summary>
        Unknown, _22mA, _22mA_24V, _10V, _1V, _100mV, 四通道类型Ⅱ, Auto, None, Current, Voltage, Resistance, CC22mA, CV22mA,
        CV1V, CV20V, NoneSensor, Lic_30mA, Stc_100mA, Stc_10V, Stc_2mA, _0_10V, _0_20mA, _1_5V, _4_20mA, 内电加电压型,
        外电加电压型, 外电加电控制器, 外电加电流型,
        C22mA = _22mA, C22mA24V = _22mA_24V, C10V = _10V, C1V = _1V, C100mV = _100mV,
    }

    /// <summary>
    /// Subtype tags 100 and 101 stay clear of the base fields 1 and 2 and must not change once data
    /// is stored.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(100, typeof(ExtendStatistics))]
    [ProtoInclude(101, typeof(ExtendSwitch))]
    public class ExtendInfo
    {
        [ProtoMember(1)] public ExtendInfoType ExtendType { get; set; }
        [ProtoMember(2)] public bool IsSelctive { get; set; }
    }

    [ProtoContract]
    public class ExtendStatistics : ExtendInfo
    {
        /// <summary>
        /// Tags restart at 1 because protobuf-net writes a subtype's fields in its own nested
        /// message, apart from the base fields.
        /// </summary>
        [ProtoMember(1)] public string Value { get; set; }
        [ProtoMember(2)] public string UnitText { get; set; }
    }

    [ProtoContract]
    public class ExtendSwitch : ExtendInfo
    {
        /// <summary>
        /// Each SwitchValue pairs a value text with Open or Close.
        /// </summary>
        [ProtoMember(1)] public SwitchStatus Current_Status { get; set; }
        [ProtoMember(2)] public SwitchValue SwitchValue1 { get; set; }
        [ProtoMember(3)] public SwitchValue SwitchValue2 { get; set; }
        [ProtoMember(4)] public SwitchCategory Category { get; set; }
    }

    [ProtoContract]
    public class SwitchValue
    {
        [ProtoMember(1)] public string Value { get; set; }
        [ProtoMember(2)] public SwitchState Status { get; set; }
    }

    public enum SwitchState { Open, Close }

    [ProtoContract]
    public class DeviceInfo
    {
        /// <summary>
        /// Every field is a string, so the manufacture date travels as text.
        /// </summary>
        [ProtoMember(1)] public string main_version { get; set; }
        [ProtoMember(2)] public string serial_number { get; set; }
        [ProtoMember(3)] public string name { get; set; }
        [ProtoMember(4)] public string model { get; set; }
        [ProtoMember(5)] public string id { get; set; }
        [ProtoMember(6)] public string manufacturer { get; set; }
        [ProtoMember(7)] public string date_of_manufacture_string { get; set; }
        [ProtoMember(8)] public string range { get; set; }
        [ProtoMember(9)] public string component_version { get; set; }
        [ProtoMember(10)] public string product_key { get; set; }
    }
}
