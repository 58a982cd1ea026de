/*
 * Declares the data for auto-step runs, electrical readings, error-calculation ranges, switch
 * tests and unit conversion. The classes hold no logic. Every list property starts empty and every
 * nested object starts as a new instance, so a freshly created message has none of them null,
 * while string properties start null and numbers and enums start at their zero value.
 */
using IXVOTRA.Common.Enum;
using Obdalio.Core;
using IXVOTRA.NngComm.BusinessModel.Controller;

// Message models: plain data that travels between the service (017) and its clients (022, 023, 027).
namespace IXVOTRA.NngComm.BusinessModel.APP
{
    /// <summary>
    /// The range bounds and the control-range bounds are separate pairs; nothing here checks that
    /// lower is below upper or ties PUnitName to PUnitId.
    /// </summary>
    public class NngAutoStepOption
    {
        public StepMode StepMode { get; set; }
        public TravelMode TravelMode { get; set; }
        public ControllerRunningStatus RunningStatusWhenFinished { get; set; }
        public int Cycles { get; set; }
        public int CyclesIntervalTimeSeconds { get; set; }
        public int DwellTimeSeconds { get; set; }
        public int PointCount { get; set; }
        public double PercentValue { get; set; }
        public double StepValue { get; set; }
        public string PUnitName { get; set; }
        public double RangeLower { get; set; }
        public double RangeUpper { get; set; }
        public RangeSelectionMode RangeSelectionMode { get; set; }
        public int SelectedRangeLogicalId { get; set; }
        public int Digits { get; set; }
        public int Decimals { get; set; }
        public int PUnitId { get; set; }
        public PressureType PType { get; set; }
        public double ControlRangeLower { get; set; }
        public double ControlRangeUpper { get; set; }
    }
    public class NngAutoStepPoint
    {
        public double PointValue { get; set; }
        /// <summary>
        /// IsEnable defaults to false, so a point created without setting it counts as disabled.
        /// </summary>
        public bool IsEnable { get; set; }
    }
    public class NngAutoStepPointCollections
    {
        public List<NngAutoStepPoint> Points { get; set; } = new List<NngAutoStepPoint>();
    }
    /// <summary>
    /// The indices and counts are plain ints with no range check, and NextPoint and PreviousPoint
    /// are text rather than numbers.
    /// </summary>
    public class NngAutoStepRunningInfo
    {
        public AutoStepRunningState RunningState { get; set; }
        public int PointIndex { get; set; }
        public int PointCount { get; set; }
        public int CyclesIndex { get; set; }
        public int CyclesCount { get; set; }
        public bool IsUpProcess { get; set; }
        public string NextPoint { get; set; }
        public string PreviousPoint { get; set; }
    }
    public class NngAutoStepSettting
    {
        /// <summary>
        /// Both parts are created with the object, so a setting has an option and an empty point
        /// list unless null is assigned.
        /// </summary>
        public NngAutoStepOption AutoStepOption { get; set; } = new NngAutoStepOption();
        public NngAutoStepPointCollections AutoStepPoints { get; set; } = new NngAutoStepPointCollections();
    }
    /// <summary>
    /// Its fields are a subset of NngAutoStepOption's: range selection, step mode and value, range
    /// bounds and unit id.
    /// </summary>
    public class NngCalculateAutoStepPointsParameter
    {
        public RangeSelectionMode RangeSelectionMode { get; set; }
        public int SelectedRangeLogicalId { get; set; }
        public StepMode StepMode { get; set; }
        public double StepValue { get; set; }
        public double RangeLower { get; set; }
        public double RangeUpper { get; set; }
        public int PUnitId { get; set; }
    }
    public class NngCalculateAutoStepPointsResult
    {
        /// <summary>
        /// IsSuccess defaults to false and StepPoints starts empty, so a result that is never
        /// filled in reads as a failure with no points.
        /// </summary>
        public bool IsSuccess { get; set; }
        public double RangeUpper { get; set; }
        public double RangeLower { get; set; }
        public double ControlRangeLower { get; set; }
        public double ControlRangeUpper { get; set; }
        public NngAutoStepPointCollections StepPoints { get; set; } = new NngAutoStepPointCollections();
    }
    /// <summary>
    /// Value and AdValue are separate doubles, and MeasureItems starts as an empty list.
    /// </summary>
    public class NngElectrical
    {
        public string UsbDeviceID { get; set; }
        public string SN { get; set; }
        public double Value { get; set; }
        public double AdValue { get; set; }
        public ElectricalCategory CurrentCategory { get; set; }
        public List<NngElectricalRange> MeasureItems { get; set; } = new List<NngElectricalRange>();
    }
    public class NngElectricalInfos
    {
        public List<NngElectrical> Electricals { get; set; } = new List<NngElectrical>();
        /// <summary>
        /// CurrentCategory and ElectricalUsbDeviceID appear here and on each NngElectrical; nothing
        /// in these classes keeps the two in step.
        /// </summary>
        public ElectricalCategory CurrentCategory { get; set; }
        public string ElectricalUsbDeviceID { get; set; }
        public int ExectricalDecimals { get; set; }
        public string ValueText { get; set; }
    }
    public class NngErrorCalculationPMCollections
    {
        public List<NngErrorCalculationPM> PMs { get; set; } = new List<NngErrorCalculationPM>();
    }
    public class NngErrorCalculationPMRange
    {
        public double LRV { get; set; }
        public double URV { get; set; }
        public int UnitId { get; set; }
        public double Span { get; set; }
        public string RangeText { get; set; }
        public int Decimals { get; set; }
        public double AccuracyValue { get; set; }
        public string AccuracyText { get; set; }
    }
    /// <summary>
    /// Holds the same four values as NngSwitchTestPara, but here the pressure bounds are double,
    /// while there they are float.
    /// </summary>
    public class NngPressureSwitchTestInfo
    {
        public byte state { get; set; }
        public byte mode { get; set; }
        public double pressureLower { get; set; }
        public double PressureUpper { get; set; }
    }
    public class NngPressureUnitConvert
    {
        /// <summary>
        /// RefUnit starts as a new item with UnitId 0, a null name and coefficient 0, and Units
        /// starts empty.
        /// </summary>
        public NngUnitConvertItem RefUnit { get; set; } = new NngUnitConvertItem();
        public List<NngUnitConvertItem> Units { get; set; } = new List<NngUnitConvertItem>();
    }
    public class NngSaveCustomAutoStepPoints
    {
        public PressureType PType { get; set; }
        public int UnitId { get; set; }
        /// <summary>
        /// The points are bare doubles with no enable flag, unlike NngAutoStepPoint.
        /// </summary>
        public List<double> AutoStepPoints { get; set; } = new List<double>();
    }
    public class NngSwitchTestPara
    {
        public byte State { get; set; }
        public byte Mode { get; set; }
        public float PressureLower { get; set; }
        public float PressureUpper { get; set; }
    }
    public class NngUnitConvertItem
    {
        public int UnitId { get; set; }
        public string UnitName { get; set; }
        public double Coefficient { get; set; }
    }
}
