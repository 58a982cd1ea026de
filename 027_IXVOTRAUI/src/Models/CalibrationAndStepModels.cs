/*
 * Plain data holders that the calibration, electrical, auto-step and upgrade screens fill and pass
 * between them, plus static helpers for time text, debouncing and pressure-type captions. The
 * calibration types nest: an AutoCalibrationModel carries the standard module and the detected
 * modules. For each detected module it holds an AutoCalibrationEditPoints list of points to
 * calibrate, while AutoCalibrationSavePoints holds the MultipointCalInfo rows that come out of a
 * run. Only MultipointCalInfo and AutoStepModel derive from ObservableObject, and of the two only
 * MultipointCalInfo routes its setters through SetProperty.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.Common.Enum;
using Obdalio.Core;

namespace IXVOTRA.UI
{
    /// <summary>A calibration point row: standard value, reading and stability.</summary>
    public class MultipointCalInfo : ObservableObject
    {
        /// <summary>
        /// These backing fields let each setter go through SetProperty, which stores the value and
        /// raises PropertyChanged only when it differs from the current one; ID is a plain property
        /// and does not notify.
        /// </summary>
        private string _RealCalValue, _CorrectionRefValue, _StandardCalValue, _CalibrationPoint;
        private bool _IsActive, _IsStable;
        public int ID { get; set; }
        public string CalibrationPoint { get => _CalibrationPoint; set => SetProperty(ref _CalibrationPoint, value); }
        public string StandardCalValue { get => _StandardCalValue; set => SetProperty(ref _StandardCalValue, value); }
        public string CorrectionRefValue { get => _CorrectionRefValue; set => SetProperty(ref _CorrectionRefValue, value); }
        public string RealCalValue { get => _RealCalValue; set => SetProperty(ref _RealCalValue, value); }
        public bool IsActive { get => _IsActive; set => SetProperty(ref _IsActive, value); }
        public bool IsStable { get => _IsStable; set => SetProperty(ref _IsStable, value); }
    }

    public class CalEditPoint
    {
        public int ID { get; set; }
        public string Value { get; set; }
    }

    /// <summary>The points to calibrate of one detected module.</summary>
    public class AutoCalibrationEditPoints
    {
        /// <summary>
        /// ID is text here, while the save-side ModuleIndex and the row IDs are integers.
        /// </summary>
        public string ID { get; set; }
        public BoardPMType CalModuleType { get; set; }
        public string RangeText { get; set; }
        public string RangeText1 { get; set; }
        public string RangeText2 { get; set; }
        public string Unit { get; set; }
        public double Lrv { get; set; }
        public double Urv { get; set; }
        /// <summary>
        /// EditPoints starts as an empty collection, so points can be added to a new instance
        /// without a null check.
        /// </summary>
        public ObservableCollection<CalEditPoint> EditPoints { get; set; } = new ObservableCollection<CalEditPoint>();
    }

    /// <summary>The calibrated points of one module, ready to submit and record.</summary>
    public class AutoCalibrationSavePoints
    {
        public string ID { get; set; }
        public BoardPMType CalModuleType { get; set; }
        public int ModuleIndex { get; set; }
        public bool IsMultiRange { get; set; }
        public string RangeText { get; set; }
        public string RangeText1 { get; set; }
        public string RangeText2 { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Starts empty, so rows can be added straight away; each row notifies its own changes, and
        /// the collection notifies adds and removes.
        /// </summary>
        public ObservableCollection<MultipointCalInfo> MultipointCalInfos { get; set; } = new ObservableCollection<MultipointCalInfo>();
    }

    /// <summary>What the automatic calibration screens hand on to each other.</summary>
    public class AutoCalibrationModel
    {
        public CalibrationRole Role { get; set; }
        public ViewModels.SysCalibrationModuleInfo StandardCalPM { get; set; }
        /// <summary>
        /// Both lists start empty, so a model built with an object initializer can be filled with
        /// Add at once.
        /// </summary>
        public List<ViewModels.SysCalibrationModuleInfo> DetectedCalPMs { get; set; } = new List<ViewModels.SysCalibrationModuleInfo>();
        public List<AutoCalibrationEditPoints> DetectedCalPMPoints { get; set; } = new List<AutoCalibrationEditPoints>();
        public HeightCorrection HeightCorrection { get; set; }
        public string TimeoutInterval { get; set; }
    }

    /// <summary>Electrical module picked for calibration.</summary>
    public class ElectricalModuleInfo
    {
        public string ModuleId { get; set; }
        public ElectricalCategory Category { get; set; }
        public ElectricalCalibrationChannelType ChannelType { get; set; }
        public string ValueUnitText { get; set; }
    }

    public class ElectricalItem
    {
        public string Title { get; set; }
        public ElectricalCategory Category { get; set; }
        public string RangeText { get; set; }
    }

    /// <summary>Auto-step settings as the auto-step screen shows them.</summary>
    public class AutoStepModel : ObservableObject
    {
        /// <summary>
        /// The step mode sits in a nested holder that is created with the model, so StepModeInfo is
        /// not null on a new instance.
        /// </summary>
        public class StepModeHolder { public StepMode StepMode { get; set; } }

        public AutoStepRunningStatus CurrentFinishRunningStatus { get; set; }
        public StepTripMode CurrentTripMode { get; set; }
        public StepModeHolder StepModeInfo { get; set; } = new StepModeHolder();
        public Framework.KeyboardUnitRange Range { get; set; } = new Framework.KeyboardUnitRange();
        /// <summary>
        /// Each numeric setting has a matching ...Text property; nothing in this class keeps a
        /// number and its text in step, and neither notifies when set.
        /// </summary>
        public int CycleCount { get; set; }
        public string CycleCountText { get; set; }
        public int CycleInterval { get; set; }
        public string CycleIntervalText { get; set; }
        public int DwellTime { get; set; }
        public string DwellTimeText { get; set; }
        public double PercentageValue { get; set; }
        public string PercentageValueText { get; set; }
        public double StepValue { get; set; }
        public string StepValueText { get; set; }
        public int PointCount { get; set; }
        public ObservableCollection<StepPointInformation> PointList { get; set; } = new ObservableCollection<StepPointInformation>();
        public string PointListText { get; set; }
    }

    public class StepPointInformation
    {
        public string PointIndex { get; set; }
        public string PointValue { get; set; }
    }

    /// <summary>An upgrade package found on the USB disk.</summary>
    public class SelectUpgradeFileListItem
    {
        public string Name { get; set; }
        public string FullPath { get; set; }
    }

    /// <summary>The touch tablets WPF sees.</summary>
    public class TouchTabletCollection
    {
        /// <summary>
        /// Reads Tablet.TabletDevices on every access, so the count reflects the devices WPF knows
        /// at that moment rather than when the object was made.
        /// </summary>
        public int Count => System.Windows.Input.Tablet.TabletDevices.Count;
    }

    public static class DateTimeHelper
    {
        /// <summary>
        /// Writes fourteen digits after converting to local time, from year down to seconds with no
        /// separators, so names made this way sort by time as plain strings; a DateTime of kind
        /// Unspecified is treated by ToLocalTime as UTC and shifted.
        /// </summary>
        public static string Format_Local_FileName(DateTime time) => time.ToLocalTime().ToString("yyyyMMddHHmmss");

        /// <summary>
        /// new DateTime(ticks) has kind Unspecified, so ToLocalTime treats the ticks as UTC and
        /// shifts them; ticks outside the DateTime range throw, and in a custom format "/" and ":"
        /// become the current culture's separators.
        /// </summary>
        public static string Format_Local_WithoutSecond(long ticks) => new DateTime(ticks).ToLocalTime().ToString("yyyy/MM/dd HH:mm");
    }

    /// <summary>Runs an action once after calls have stopped for the given milliseconds.</summary>
    public static class DebouncerHelper
    {
        /// <summary>
        /// One timer is shared by every caller, so a Debounce call with any action cancels whatever
        /// action is still pending from an earlier call.
        /// </summary>
        private static System.Threading.Timer _Timer;

        public static void Debounce(Action action, int milliseconds)
        {
            // Each call drops the pending timer and starts a one-shot timer, with period Infinite,
            // so the run moves back by the full delay. For example, calls at 0, 100 and 250 ms
            // with 300 ms run the last action once at about 550 ms, on a thread-pool thread.
            _Timer?.Dispose();
            _Timer = new System.Threading.Timer(_ => action(), null, milliseconds, Timeout.Infinite);
        }
    }

    public static class ApplicationLanguageHelper
    {
        /// <summary>
        /// The key is "LAN_" followed by the enum member name; for example, PressureType.G looks up
        /// "LAN_G".
        /// </summary>
        public static string GetPTypeLanguage(PressureType pType) => Configuration.LanguageHelper.LanguageResource["LAN_" + pType];
    }
}

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>The range picked for an auto-step run.</summary>
    public class StepRangeInfo
    {
        public int RangeIndex { get; set; }
        public string RangeText { get; set; }
        public BoardPMType PMType { get; set; }
    }
}
