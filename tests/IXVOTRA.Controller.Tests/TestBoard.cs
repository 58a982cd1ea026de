/*
 * TestBoard fills ControlBoard's abstract members with fixed answers and routes the base's
 * commands back to itself. Tests drive the base's stability, vent and auto-zero logic through
 * Frame and read the commands it issued in Sent. TestController wraps one TestBoard so that
 * controller-level code, such as the digital outputs, can read its status. The daemon, link and
 * range members do no work and return fixed results.
 */
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.Common.Enum;
using Obdalio.Business;
using Obdalio.Business.Pressure;
using Obdalio.Business.PressureModule;
using Obdalio.Core;

namespace IXVOTRA.Controller.Tests;

/// <summary>
/// A board without a link: one online 0~700 kPa gauge module, commands recorded, and frames fed the way
/// the gas and liquid boards' running loops feed the base.
/// </summary>
internal sealed class TestBoard : ControlBoard, IControlCommands
{
    /// <summary>
    /// Holds one entry per command, in the order the base sends them: "Vent p rate", "Control p
    /// rate", "Measure" or "Exhaust".
    /// </summary>
    public readonly List<string> Sent = new();
    public readonly PressureFunctionalItem Item;
    /// <summary>
    /// Starts as a default feature; SetFeature replaces it with one built from the given versions.
    /// </summary>
    ControlBoardFeature _Feature = new();

    public TestBoard()
    {
        // The module is set online so the base has a usable internal module, and its item supplies
        // the 700 kPa range that auto-zero is judged against.
        var pm = new TelveriaPressureModule("IPMH", true);
        Item = new PressureFunctionalItem(Guid.NewGuid(), pm.Channel, new TPressureRange("r", PressureType.G, PressureUnit.kPa, 0, 700, 6));
        pm.Channel.SetFunctionalItems(new IFunctionalItem[] { Item });
        pm.Channel.InitializeProcessVariableManager();
        pm.Channel.InitializeProcessFunctionManager();
        pm.SetModuleStatus(ModuleStatus.Online);
        _InternalModules.Add(pm);
    }

    /// <summary>
    /// Sets the status, then the pressures, then updates the three stability trackers, and only
    /// then runs the base's stabilising and auto-zero steps, so those steps see this frame's
    /// values.
    /// </summary>
    public void Frame(ControllerRunningStatus status, double p_kPa)
    {
        Status_Original = status;
        // Every pressure stage gets the same value, so no filter, tare or height correction shifts
        // what the trackers see.
        FilteredPressure_kPa = FilteredPressure_kPa_G = TaredPressure_kPa = HeightCorrectedPressure_kPa = FinalPressure_kPa = p_kPa;
        // Controlling stability follows the final pressure, venting stability follows the filtered
        // gauge pressure, and the shared zero tracker follows the filtered pressure.
        ControllingStability.Execute(FinalPressure_kPa);
        VentingStability.Execute(FilteredPressure_kPa_G);
        ZeroSharedStability.SetValue(FilteredPressure_kPa);
        OnStabilizing();
        OnAutoZeroing();
    }

    /// <summary>
    /// Returning this makes every command the base issues land in the explicit interface methods
    /// below.
    /// </summary>
    public override IControlCommands ControlCommands => this;
    public override ControlBoardFeature Feature => _Feature;
    public override bool IsLiquidControl => false;
    /// <summary>
    /// There is no live data object; frames arrive only through Frame.
    /// </summary>
    public override ILiveData BoardLiveData => null;
    public override PressureType PressureType => PressureType.Gauge;
    public override PressureType PressureTypeFromControlSettingParams => PressureType.Gauge;
    public override RangeSelectionMode RangeSelectionMode { get; set; }
    public override TelveriaPressureModule ATMRefModule => null;
    /// <summary>
    /// Range queries report failure with zeros, and setting a range is refused.
    /// </summary>
    public override bool GetControllerPressureRange(out float l, out float u, out byte c) { l = u = 0; c = 0; return false; }
    public override bool SetControllerPressureRange(float l, float u, byte c) => false;
    public override bool Initialize() => true;
    public override bool UnInitialize() => true;
    public override void SetFeature(XVersion fw, XHardwareVersion hw) => _Feature = new ControlBoardFeature(fw, hw);
    public override bool SetControllingModuleRange(bool isAuto, PressureFunctionalItem item, VentSettings vs) => false;
    public override bool SetDeadBandSelfAdaptiveEnable(bool enable) => false;
    public override bool StartDaemon() => true;
    public override bool StopDaemon() => true;
    public override bool SuspendDaemon() => true;
    public override bool ResumeDaemon() => true;

    /// <summary>
    /// The raw command set is null, and the version queries give XVersion.Default with false.
    /// </summary>
    CppiCommands IControlCommands.Commands => null;
    bool IControlCommands.GetFirmwareVersion(out XVersion v) { v = XVersion.Default; return false; }
    bool IControlCommands.GetHardwareVersion(out XVersion v) { v = XVersion.Default; return false; }
    bool IControlCommands.GetLoaderFirmwareVersion(out XVersion v) { v = XVersion.Default; return false; }
    bool IControlCommands.GetFirmwareVersionEx(out XVersion v, out string crc, out string time) { v = XVersion.Default; crc = time = ""; return false; }
    /// <summary>
    /// The four running commands record their text and report success; the remaining settings
    /// report failure.
    /// </summary>
    bool IControlCommands.SetToVent(float p, float rate) { Sent.Add($"Vent {p} {rate}"); return true; }
    bool IControlCommands.SetToMeasure(bool save) { Sent.Add("Measure"); return true; }
    bool IControlCommands.SetToControl(float p, float rate) { Sent.Add($"Control {p} {rate}"); return true; }
    bool IControlCommands.SetToExhaust() { Sent.Add("Exhaust"); return true; }
    bool IControlCommands.SetZeroEnableForAbs(bool e, byte i) => false;
    bool IControlCommands.GetZeroOffsetForAbs(byte i, out float o) { o = 0; return false; }
    bool IControlCommands.SetExternalVentValveOpenedRatio(bool host, float ratio) => false;
    bool IControlCommands.SetFixedATMPV_kPa_Abs(float v) => false;
}

/// <summary>A controller over a TestBoard (its Initialize and SetControlOption are not under test).</summary>
internal sealed class TestController : BaseController
{
    /// <summary>
    /// The board is created along with the controller and exposed both as Board and as TestBoard
    /// for feeding frames.
    /// </summary>
    readonly TestBoard _Board = new();
    public TestController() : base(XVersion.Default, XHardwareVersion.Default) { }
    public override ControlBoard Board => _Board;
    public TestBoard TestBoard => _Board;
    public override bool Initialize(Action<PressureModule, ControlBoard> handle) => true;
    public override bool UnInitialize() => true;
    /// <summary>
    /// Only stores the option; nothing is sent to the board.
    /// </summary>
    public override bool SetControlOption(ControlOption option, bool forcedSendBoard = false) { ControlOption = option; return true; }
}
