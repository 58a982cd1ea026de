/*
 * Plain data holders that the client fills for display. They cover named text readings grouped by
 * board table, the readouts shown beside the main value, gas-board valve states,
 * extension-interface outputs with their modes, and auto-step progress. None of them holds logic
 * beyond storage. ExtendInfo starts with an empty range list, so code can add ranges without a
 * null check. RunningState exposes the two step states the UI compares against as constants.
 */
using System.Collections.Generic;
using IXVOTRA.Common.Enum;
using Obdalio.Core.Switch;

namespace IXVOTRA.NngClient.Model
{
    /// <summary>
    /// One named reading of the board's live-data tables.
    /// </summary>
    public class KeyValue
    {
        /// <summary>
        /// Both key and value are text, so a numeric reading has to be formatted before it is
        /// stored.
        /// </summary>
        public string Key { get; set; }
        public string Value { get; set; }

        public KeyValue(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }

    /// <summary>
    /// The board's raw live data as text, grouped by table.
    /// </summary>
    public class BoardLiveData
    {
        /// <summary>
        /// Each list holds one table's readings; with no initializer, every list stays null until a
        /// caller assigns it.
        /// </summary>
        public List<KeyValue> BaseData { get; set; }
        public List<KeyValue> CalibrationData { get; set; }
        public List<KeyValue> CtrlInformationData { get; set; }
        public List<KeyValue> CurrentData { get; set; }
        public List<KeyValue> TemperatureData { get; set; }
        public List<KeyValue> VoltageData { get; set; }
    }

    /// <summary>
    /// One statistics, real-time or electrical readout shown beside the main value.
    /// </summary>
    public class ExtendInfo
    {
        public ExtendInfoType Type { get; set; }
        /// <summary>
        /// Value and RawValue are kept as separate doubles, while ValueText and UnitText carry the
        /// display strings.
        /// </summary>
        public double Value { get; set; }
        public double RawValue { get; set; }
        public string ValueText { get; set; }
        public string UnitText { get; set; }
        public bool IsAlarm { get; set; }
        public bool IsChecked { get; set; }
        public bool IsDefultChecked { get; set; }
        public bool IsOn { get; set; }
        public bool VisibleIcon { get; set; }
        public PressureSourceState PressureSourceState { get; set; }
        /// <summary>
        /// The open and close texts each carry their own decimal count, so the two switch points
        /// can be shown at different precisions.
        /// </summary>
        public string SwitchOpenValueText { get; set; }
        public int SwitchOpenValueDecimals { get; set; }
        public string SwitchCloseValueText { get; set; }
        public int SwitchCloseValueDecimals { get; set; }
        public int SwitchingValueType { get; set; }
        public double SwitchActionValue { get; set; }
        public SwitchStatus SwitchStatus { get; set; }
        public int ExectricalDecimals { get; set; }
        /// <summary>
        /// Starts empty, so ranges can be added right away; CurrentCategory and CurrentRangeText
        /// are separate fields beside this list.
        /// </summary>
        public List<ExectricalItem> ExectricalItems { get; set; } = new List<ExectricalItem>();
        public ElectricalCategory CurrentCategory { get; set; }
        public string CurrentRangeText { get; set; }
        public string ElectricalUsbDeviceID { get; set; }
    }

    /// <summary>
    /// One measuring range of an electrical module.
    /// </summary>
    public class ExectricalItem
    {
        /// <summary>
        /// Category and RangeText describe the range; Title is a separate display string.
        /// </summary>
        public ElectricalCategory Category { get; set; }
        public string RangeText { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// Gas board valves and pressures as shown on the purge and diagnosis pages.
    /// </summary>
    public class GasControlInfo
    {
        /// <summary>
        /// Pressures and pump state are held as ready-made strings, while VVent, V1 to V6 and IV
        /// are plain on/off booleans.
        /// </summary>
        public bool IsPumpAssemblySupport { get; set; }
        public string PMHText { get; set; }
        public string PMLText { get; set; }
        public string S1Text { get; set; }
        public string S2Text { get; set; }
        public string VInText { get; set; }
        public string VOutText { get; set; }
        public string VExtVentText { get; set; }
        public string PumpText { get; set; }
        public bool VVent { get; set; }
        public bool V1 { get; set; }
        public bool V2 { get; set; }
        public bool V3 { get; set; }
        public bool V4 { get; set; }
        public bool V5 { get; set; }
        public bool V6 { get; set; }
        public bool IV { get; set; }
    }

    /// <summary>
    /// Outputs and inputs of the extension interface, with the mode of each output.
    /// </summary>
    public class ExtendInterfaceStatus
    {
        /// <summary>
        /// Vent, DRV1, DRV2, DO1, DO2 and DO3 each have a matching ...Mode property; DC24V and
        /// Switch have none.
        /// </summary>
        public bool Vent { get; set; }
        public bool DRV1 { get; set; }
        public bool DRV2 { get; set; }
        public bool DO1 { get; set; }
        public bool DO2 { get; set; }
        public bool DO3 { get; set; }
        public bool DC24V { get; set; }
        public bool Switch { get; set; }
        public ExtendInterfaceOutputMode VentMode { get; set; }
        public ExtendInterfaceOutputMode DRV1Mode { get; set; }
        public ExtendInterfaceOutputMode DRV2Mode { get; set; }
        public ExtendInterfaceOutputMode DO1Mode { get; set; }
        public ExtendInterfaceOutputMode DO2Mode { get; set; }
        public ExtendInterfaceOutputMode DO3Mode { get; set; }
    }

    /// <summary>
    /// Progress of a running auto step.
    /// </summary>
    public class AutoStepInfo
    {
        public AutoStepRunningState RunningState { get; set; }
        /// <summary>
        /// Each index is paired with its count (points, cycles); NextPoint and PreviousPoint are
        /// text, not numbers.
        /// </summary>
        public int PointIndex { get; set; }
        public int PointCount { get; set; }
        public int CyclesIndex { get; set; }
        public int CyclesCount { get; set; }
        public bool IsUpProcess { get; set; }
        public string NextPoint { get; set; }
        public string PreviousPoint { get; set; }
    }

    /// <summary>
    /// The auto-step states the UI tests against.
    /// </summary>
    public static class RunningState
    {
        /// <summary>
        /// Being const of the enum type, these can serve as case labels. Here none stands for
        /// AutoStepRunningState.Unkown and stop for Stopped.
        /// </summary>
        public const AutoStepRunningState none = AutoStepRunningState.Unkown;
        public const AutoStepRunningState stop = AutoStepRunningState.Stopped;
    }
}
