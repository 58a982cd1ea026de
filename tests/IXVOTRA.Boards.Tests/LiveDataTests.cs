using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.Common.Enum;
using CommonAbnormalState = IXVOTRA.Common.Protobuf.CommonAbnormalState;
using Obdalio.Core;

// The parse keeps the last sub-blocks in static state, as the board singletons do: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVOTRA.Boards.Tests;

/// <summary>
/// Live-data replies of the gas (CPPI 500) and liquid (CPPI 517) boards, parsed as the boards' polls parse them.
/// </summary>
public class LiveDataTests
{
    static IEnumerable<byte> F(params float[] values) => values.SelectMany(v => Enumerable.Reverse(BitConverter.GetBytes(v)));

    static byte[] Frame(params IEnumerable<byte>[] parts) => parts.SelectMany(p => p).ToArray();

    [Fact]
    public void AGasFrameParsesAndLaterFramesKeepTheSubBlocksTheyDoNotCarry()
    {
        // All: Control at 40 %, IPMH and the outer barometer online, absolute; vent valve and IV open, door open,
        // switch active; then calibration, voltage, temperature, current and exception blocks.
        var main = Frame(new byte[] { 6, 1, 40, 0, 0b0000_1001, 1 }, F(600, 500, 500, 0, 7000, -90, 0, 101.3f, 0, 0, 0),
            new byte[] { 0x81, 0, 1, 3 }, F(0, 0.5f));
        var all = Frame(main, F(1, 2, 3, 4, 5, 6), F(24, 12, 12, 7, 7, 7, 7, 7, 5, 3.3f), F(0, 30), F(3), new byte[] { 0, 2, 0, 0, 0, 1, 0, 0 });

        Assert.True(GasBoardLiveData.TryParse(all, out var live));
        Assert.Equal((ControllerRunningStatus.Control, (byte)40, PressureType.A, 600f, 500f, 101.3f),
            (live.CtrlStatus, live.CtrlExecutingProgress, live.CtrllingPressureType, live.Target, live.Pressure, live.BPMPressure_kPa_Abs));
        Assert.Equal(new[] { true, false }, live.IPMOnlineStatuses);
        Assert.True(live.BPMOuterOnline && !live.BPMInnerOnline && live.IsFrontDoorOpened && live.VVentState && live.IVState && !live.V1State);
        Assert.Equal((1, 0.5f, 2f), (live.SwitchTestSignalLevel, live.ExternalVentValveOpendRatio, live.CalibrationData.IPMLRaw_kPa));
        Assert.True(live.Exception.PMLState == CommonAbnormalState.Overpressure && live.Exception.NeedAutoTune && !live.Exception.PumpOverCurrent);

        var temperature = Frame(main, F(1200, 35));
        temperature[0] = (byte)GasBoardLiveDataType.Temperature;
        Assert.True(GasBoardLiveData.TryParse(temperature, out var next));
        Assert.Equal((35f, 2f, 3f), (next.TemperatureData.SensorValveTerminalTemperature, next.CalibrationData.IPMLRaw_kPa, next.CurrentData.PumpBlockingsCurrent));

        // A tail that does not fit the type is no frame.
        Assert.False(GasBoardLiveData.TryParse(temperature.Take(temperature.Length - 1).ToArray(), out _));
    }

    [Fact]
    public void ALiquidFrameParsesAndTheCalibrationBlockStaysForTheFramesAfter()
    {
        var main = Frame(new byte[] { 1, 2, 80, 0, 0b0100_1001 }, F(250), new byte[] { 0 }, F(250, 0, 4500, 0, 50, 250, 0, 0, 101.3f),
            new byte[] { 0, 0 }, F(0, 1), new byte[] { 0b0001_0011, 0 });
        Assert.True(LiquidBoardLiveData.TryParse(Frame(main, F(250, 0, 101.3f, 4500, 0)), out var live));
        Assert.Equal((ControllerRunningStatus.Vent, PressureType.G, 250f, 4500f), (live.CtrlStatus, live.CtrllingPressureType, live.Pressure, live.PumpSourcePressure));
        Assert.True(live.IPMHOnline && !live.IPMLOnline && live.HighBarmometerOnline && live.IsCtrlModuleAuto && !live.IsFrontDoorOpened);
        Assert.True(live.ExpanderByCtrlBoard && live.ExpanderValveRuningState && !live.IsBoardStopOutput);
        Assert.Equal(1, live.ExpanderErrorCode);

        // CtrlDataInfo with two samples; the calibration values of the frame before stay.
        var dataInfo = Frame(main, F(1, 2, 3), new byte[] { 5 }, F(0, 0, 0, 0, 0, 0), new byte[] { 2 }, F(7, 8));
        dataInfo[0] = (byte)LiquidBoardLiveDataType.CtrlDataInfo;
        Assert.True(LiquidBoardLiveData.TryParse(dataInfo, out var next));
        Assert.Equal((250f, (byte)2, (byte)5), (next.CalibrationData.IPMHRaw_kPa, next.CtrlDataInfos.DataCount, next.CtrlDataInfos.SwitchValve));
        Assert.Equal(new[] { 8f, 7f }, next.CtrlDataInfos.DataInfo);
    }
}
