/*
 * Messages for pressure-module work: module and range descriptions, range and resolution
 * selection, filtering, units, and the calibration flow. Calibration requests address a module by
 * an int ModuleIndex plus a CalibrationRole, and NngWritePoint adds PointIndex and PointsCount to
 * place one point within a known total. Range-level messages address a range by the string RangeId
 * instead. Calibration values travel as strings in NngCalPoint, NngWritePoint and
 * NngModuleCalPointList but as doubles in NngCalibrationValues, so formatting and parsing happen
 * outside these classes. Lists and nested objects start freshly built, while string members start
 * null.
 */
using IXVOTRA.Common.Enum;
using Obdalio.Core;
using IXVOTRA.NngComm.BusinessModel;

// Message models: plain data that travels between the service (017) and its clients (022, 023, 027).
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    /// <summary>
    /// Seconds comes with SecondsLower and SecondsUpper bounds, but nothing here clamps Seconds
    /// into them; a Seconds of 0 with bounds 1 to 10 is kept as it is.
    /// </summary>
    public class NngBoarPMFilter
    {
        public bool Enable { get; set; }
        public int Seconds { get; set; }
        public int SecondsLower { get; set; }
        public int SecondsUpper { get; set; }
    }
    public class NngCalModule
    {
        public int ModuleIndex { get; set; }
        public CalibrationRole Role { get; set; }
        public bool IsMultiRange { get; set; }
        public double Stability { get; set; }
        public int StabilitySecond { get; set; }
        public bool IsSinglePointCal { get; set; }
        public bool IsInternalPressureSouce { get; set; }
    }
    public class NngCalPoint
    {
        public string CalValue { get; set; }
        public string RefValue { get; set; }
    }
    public class NngCalPointCount
    {
        public int ModuleIndex { get; set; }
        public CalibrationRole Role { get; set; }
        public int CalPointCount { get; set; }
    }
    public class NngCalPointList
    {
        public List<NngCalPoint> PointList { get; set; } = new List<NngCalPoint>();
        public string CalDate { get; set; }
        public string UnitText { get; set; }
        public bool IsOK { get; set; }
    }
    public class NngCalSubmitWithDate
    {
        public int ModuleIndex { get; set; }
        public CalibrationRole Role { get; set; }
        public string Date { get; set; }
        public bool IsMultiRange { get; set; }
    }
    public class NngCalibrationAbsZero
    {
        /// <summary>
        /// AbsZeroValue is a float, unlike the doubles used elsewhere in this file, so it holds
        /// only about seven significant digits.
        /// </summary>
        public float AbsZeroValue { get; set; }
        public int ModuleIndex { get; set; }
    }
    public class NngCalibrationPM
    {
        public PressureType InnerPType { get; set; }
        public BoardPMType PMType { get; set; }
        public string Id { get; set; }
        public string InnerRangText { get; set; }
        public int ModuleIndex { get; set; }
        public string UnitText { get; set; }
        /// <summary>
        /// Lrv, Urv and UnitID describe the module as a whole, while each entry in Ranges carries
        /// its own LRV, URV and PUnitId; they are separate members, and nothing here keeps them
        /// consistent.
        /// </summary>
        public double Lrv { get; set; }
        public double Urv { get; set; }
        public int UnitID { get; set; }
        public bool IsMultiRange { get; set; }
        public string Accuracy { get; set; }
        public bool IsInnerModule { get; set; }
        public List<NngCalibrationPMRange> Ranges { get; set; } = new List<NngCalibrationPMRange>();
    }
    public class NngCalibrationPMRange
    {
        public double LRV { get; set; }
        public double URV { get; set; }
        public string RangeText { get; set; }
        public PressureType PType { get; set; }
        public int Digits { get; set; }
        public int PUnitId { get; set; }
        public string Accuracy { get; set; }
        public int LogicalId { get; set; }
    }
    public class NngCalibrationPMs
    {
        public List<NngCalibrationPM> Modules { get; set; } = new List<NngCalibrationPM>();
    }
    public class NngCalibrationRecord
    {
        /// <summary>
        /// RecordType is a nested object that holds the enum value plus IsMfr, not a bare enum, and
        /// a default record gets a fresh instance.
        /// </summary>
        public NngCalibrationRecordType RecordType { get; set; } = new NngCalibrationRecordType();
        public string CalibrationDate { get; set; }
        public string ID { get; set; }
        public string Name { get; set; }
        public List<NngCalibrationValues> CalibrationValues { get; set; } = new List<NngCalibrationValues>();
    }
    public class NngCalibrationRecordType
    {
        public CalibrationRecordType Value { get; set; }
        public bool IsMfr { get; set; }
    }
    public class NngCalibrationRecords
    {
        public List<NngCalibrationRecord> CalRecords { get; set; } = new List<NngCalibrationRecord>();
    }
    public class NngCalibrationState
    {
        public int CalPointCount { get; set; }
        public bool IsOK { get; set; }
        /// <summary>
        /// Manufacturer and User are two independent flags, so both, either or neither may be true.
        /// </summary>
        public bool Manufacturer { get; set; }
        public bool User { get; set; }
    }
    public class NngCalibrationValues
    {
        public double IndicatingValues { get; set; }
        public double StandardValues { get; set; }
    }
    public class NngCustomPressureUnit
    {
        /// <summary>
        /// Each custom unit carries its own Factor, Id and Name beside a reference unit's RefId,
        /// RefFactor and RefName, so one entry describes both units.
        /// </summary>
        public double Factor { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public int RefId { get; set; }
        public double RefFactor { get; set; }
        public string RefName { get; set; }
        public bool IsUsed { get; set; }
    }
    public class NngCustomPressureUnitList
    {
        public List<NngCustomPressureUnit> List { get; set; } = new List<NngCustomPressureUnit>();
    }
    public class NngFilter
    {
        public string RangeId { get; set; }
        public bool Enabled { get; set; }
        /// <summary>
        /// FirstOrderFilterFactor and FilterTime are both present whatever FilterType holds, and
        /// Enabled does not depend on the type.
        /// </summary>
        public NngFilterType FilterType { get; set; }
        public double FirstOrderFilterFactor { get; set; }
        public int FilterTime { get; set; }
    }
    /// <summary>
    /// Two parallel member sets, prefixed S1 and S2, each with an online flag, a serial text, a
    /// version, a range text and numeric range bounds.
    /// </summary>
    public class NngGasSourcePMs
    {
        public bool S1Online { get; set; }
        public string S1SN { get; set; }
        public string S1Version { get; set; }
        public string S1RangeText { get; set; }
        public bool S2Online { get; set; }
        public string S2SN { get; set; }
        public string S2Version { get; set; }
        public string S2RangeText { get; set; }
        public double S1RangeLrv { get; set; }
        public double S1RangeUrv { get; set; }
        public double S2RangeLrv { get; set; }
        public double S2RangeUrv { get; set; }
    }
    public class NngIPMLIPMH
    {
        public bool IPML_IsOnline { get; set; }
        public bool IPMH_IsOnline { get; set; }
        /// <summary>
        /// The IPML and IPMH sides each carry a maximum value in two members, one suffixed _KPa and
        /// one with no unit in its name.
        /// </summary>
        public double IPML_MaxAbsValue_KPa { get; set; }
        public double IPMH_MaxAbsValue { get; set; }
        public double IPMH_MaxAbsValue_KPa { get; set; }
        public double IPML_MaxAbsValue { get; set; }
    }
    public class NngMeasureSetupInfoModule
    {
        public BoardPMType PMType { get; set; }
        public string RangeId { get; set; }
        public bool Selected { get; set; }
        public string UnitTex { get; set; }
        public int PUnitId { get; set; }
        public double ModuleLRV { get; set; }
        public double ModuleURV { get; set; }
        public double OranLRV { get; set; }
        public double OranURV { get; set; }
    }
    public class NngModelFilterInfo
    {
        public string RangeId { get; set; }
        public BoardPMType BoardPMType { get; set; }
        public NngFilter Filter { get; set; } = new NngFilter();
    }
    public class NngModuleCalPointList
    {
        public string UnitText { get; set; }
        public double Low { get; set; }
        public double High { get; set; }
        /// <summary>
        /// Points are strings while Low and High are doubles, so this class does not reject a point
        /// outside Low to High.
        /// </summary>
        public List<string> PointList { get; set; } = new List<string>();
        public bool IsOK { get; set; }
    }
    public class NngModuleInfo
    {
        public bool IsOnline { get; set; }
        public NngMeasureSetupInfo MeasureSetupInfo { get; set; } = new NngMeasureSetupInfo();
        public List<NngModuleRange> Ranges { get; set; } = new List<NngModuleRange>();
        public string SN { get; set; }
        public PressureType PressureType { get; set; }
        public string Version { get; set; }
        public bool IsMultirange { get; set; }
        public int ModuleIndex { get; set; }
        public PressureType InnerPressureType { get; set; }
        public bool IsStabled { get; set; }
        /// <summary>
        /// PressurValue holds the number and PressurValueText holds a separate string form; each is
        /// set independently of the other.
        /// </summary>
        public double PressurValue { get; set; }
        public string PressurValueText { get; set; }
        public string RangeText { get; set; }
        public double URV { get; set; }
        public double LRV { get; set; }
        public int PUnitId { get; set; }
        /// <summary>
        /// Starts at -1 instead of 0, the default of every other int here, so an instance built
        /// without setting it carries -1.
        /// </summary>
        public int RangeSelectLogicalId { get; set; } = -1;
    }
    public class NngModuleInfoList
    {
        public List<NngModuleInfo> PMs { get; set; } = new List<NngModuleInfo>();
    }
    public class NngModuleRange
    {
        public string RangeText { get; set; }
        public string Accuracy { get; set; }
    }
    public class NngModuleRangePara
    {
        public int ModuleIndex { get; set; }
        public bool IsAutoRange { get; set; }
        public int SelectRangeLogicalId { get; set; }
    }
    public class NngSetResolution
    {
        public string RangeId { get; set; }
        public int Resolution { get; set; }
    }
    public class NngUnit
    {
        /// <summary>
        /// IsCustomized, Enable and IsConfig are three independent flags, and CommunicationName is
        /// a second name kept beside Name.
        /// </summary>
        public bool IsCustomized { get; set; }
        public bool Enable { get; set; }
        public string CommunicationName { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsConfig { get; set; }
    }
    public class NngUnits
    {
        public List<NngUnit> Units { get; set; } = new List<NngUnit>();
        /// <summary>
        /// SelectedUnitId is a plain int, and nothing here requires it to match the Id of an entry
        /// in Units.
        /// </summary>
        public int SelectedUnitId { get; set; }
    }
    public class NngWritePoint
    {
        public int ModuleIndex { get; set; }
        public CalibrationRole Role { get; set; }
        /// <summary>
        /// Nothing checks that PointIndex lies below PointsCount; an index of 5 with a count of 5
        /// is kept as given.
        /// </summary>
        public int PointIndex { get; set; }
        public int PointsCount { get; set; }
        public string RefValue { get; set; }
        public string CalValue { get; set; }
        public bool IsMultiRange { get; set; }
    }
}
