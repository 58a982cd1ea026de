/*
 * Runs a Telveria pressure module against a simulated gas board. `Module` sends the module's ASCII
 * commands through a CPPI proxy dispatcher (client, 1, 100) to address 0x81. `Replies` supplies
 * the canned answers for the version, type and range queries. `BoardPeer.Module` takes those
 * answers along with a list that the tests read as the commands the module wrote. Each test calls
 * `Initialize` first and then checks either what the module parsed (category, version, id, range,
 * accuracy, items) or which write commands reached the board.
 */
using Obdalio.Business;
using Obdalio.Business.Pressure;
using Obdalio.Business.PressureModule;
using Obdalio.Core;
using Obdalio.Protocols.Ascii;

namespace IXVOTRA.Business.Tests;

/// <summary>
/// A module behind the gas board's proxy (address 0x81, proxy code 100), as 014 joins it.
/// </summary>
public class PressureModuleTests
{
    static TelveriaPressureModule Module(BoardPeer board)
    {
        var pm = new TelveriaPressureModule("IPMH", true, new PressureModuleOption(AutoRangeType.Disabled));
        pm.SetCommParams(new PMCommParams(new AsciiWithCppiProxyDispatcher(board.Client, 1, 100), 0x81, true));
        return pm;
    }

    /// <summary>
    /// Keys are the exact query strings the module sends and values are the replies. Tests add keys
    /// for optional queries such as `R:MRMD::`, `R:OMRSUM` or `R:RANGE:n`, and the error test maps
    /// `R:OVER::` to null.
    /// </summary>
    static Dictionary<string, string?> Replies(string version, string range) => new()
    {
        ["R:OVER::"] = version,
        ["R:OTYPE::"] = "SN0001",
        ["R:ORAN::"] = range,
    };

    [Fact]
    public void AModuleInitialisesThenReadsAndZeros()
    {
        var received = new List<string>();
        var replies = Replies("DPS 2:1:0", "0KPA:700KPA:G:3");
        replies["R:MRMD::"] = "0.35:KPA";
        using var board = BoardPeer.Module(replies, received);
        var pm = Module(board);

        Assert.True(pm.Initialize());
        Assert.Equal((TelveriaPressureModelCategory.DPS, 2), (pm.Feature.Category, pm.SWVersion.Major));
        // The id is the `R:OTYPE::` reply prefixed with `PM@`, and the range text comes from the
        // `0KPA:700KPA:G:3` reply.
        Assert.Equal(("PM@SN0001", "0~700 kPa", "0.05%FS"), (pm.Id, pm.Channel.Range.RangeText, pm.Channel.Range.Accuracy.ToString()));

        Assert.True(pm.PMCommands.ReadPV(out var pv, out var unit));
        // `ReadPV` returns the unit only as the module's name for it, so it is mapped to a
        // `PressureUnit` before being fed in with the pressure type read from ORAN. The `R:MRMD::`
        // reply `0.35:KPA` becomes a PV of 0.35.
        pm.Channel.SetProcessValues(pm.Channel.ORANPType, (PressureUnit)TelveriaPressureModuleUnitMap.GetUnitByCommandsPUnitName(unit), pv[0]);
        Assert.Equal(0.35, pm.Channel.VarMgr.Ref.PV.Value, 6);
        // A PV of 0.35 is 0.05 % of the 700 kPa span, well inside the zeroing window, so `Zero`
        // succeeds and writes `W:OZERO::`.
        Assert.True(pm.Channel.Zero(0));
        Assert.Contains("W:OZERO::", received);

        // Beyond 5 % of the range from zero the module is not zeroed.
        pm.Channel.SetProcessValues(PressureType.G, PressureUnit.kPa, 100);
        // 100 kPa is about 14 % of 700, so `Zero` refuses, and `Assert.Single` confirms that no
        // second `W:OZERO::` was written.
        Assert.False(pm.Channel.Zero(0));
        Assert.Single(received, "W:OZERO::");
    }

    [Fact]
    public void AMultiRangeModuleGetsAnItemPerRange()
    {
        var received = new List<string>();
        var replies = Replies("DPS-EX 1:2:3", "-1BAR:7BAR:G:3");
        replies["R:OMRSUM"] = "2";
        replies["R:RANGE:1"] = "1:-1:2:BAR:G:100";
        replies["R:OMACCY:1"] = "1:0.05%FS+0.01%RD";
        replies["R:RANGE:2"] = "2:0:7:BAR:G:3";
        using var board = BoardPeer.Module(replies, received);
        var pm = Module(board);

        Assert.True(pm.Initialize());

        Assert.Equal(TelveriaPressureModelCategory.DPS_EX, pm.Feature.Category);
        Assert.True(pm.Channel.IsMultirange);
        Assert.Equal(new[] { "-1~2 bar", "0~7 bar" }, pm.Channel.FunctionalItems.Select(i => i.RangeText));
        var accuracy = Assert.IsType<TCompoundAccuracy>(pm.Channel.FunctionalItems[0].Range.Accuracy);
        // For range 1 (-1~2 bar, span 3) at a reading of 1.5, the compound accuracy adds 0.05 % of
        // full scale and 0.01 % of the reading: 3 × 0.0005 + 1.5 × 0.0001 = 0.00165 bar.
        Assert.Equal(3 * 0.0005 + 1.5 * 0.0001, accuracy.GetAccuracyAbsValue(pm.Channel.FunctionalItems[0].Range, 1.5), 12);
    }

    [Fact]
    public void AQuartzModuleIsSwitchedToAbsoluteWorkMode()
    {
        var received = new List<string>();
        var replies = Replies("CDP 3:1:0", "0KPA:200KPA:A:4");
        replies["R:OMODE::"] = "G";
        using var board = BoardPeer.Module(replies, received);

        Assert.True(Module(board).Initialize());
        // The `R:ORAN::` reply asks for an absolute (A) range but `R:OMODE::` reports G, so
        // initialisation writes `W:OMODE:A`.
        Assert.Contains("W:OMODE:A", received);
    }

    [Fact]
    public void AModuleAnsweringWithErrorsDoesNotInitialise()
    {
        var received = new List<string>();
        using var board = BoardPeer.Module(new() { ["R:OVER::"] = null }, received);

        Assert.False(Module(board).Initialize());
        // With no version answer, `Initialize` fails after exactly four commands have reached the
        // board.
        Assert.Equal(4, received.Count);
    }

    [Fact]
    public void AMultiRangeModuleIsReRangedFromBarToPsi()
    {
        var received = new List<string>();
        var replies = Replies("DPS-EX 1:2:3", "-1BAR:2BAR:G:3");
        replies["R:OMRSUM"] = "2";
        replies["R:RANGE:1"] = "1:-1:2:BAR:G:3";
        replies["R:RANGE:2"] = "2:0:7:BAR:G:125";
        using var board = BoardPeer.Module(replies, received);
        var pm = Module(board);
        Assert.True(pm.Initialize());
        // Clearing the log leaves only the commands sent by the re-range.
        received.Clear();

        Assert.True(TelveriaPressureModulePrimaryRangeMap.PrimaryRangeTransfer(pm, PressureUnit.psi));

        // The sequence is `OSRAN:0`, then the primary range, then each item range, then `OSRAN:1`.
        // The bar limits come out as whole psi values: -1~2 bar (about -14.5~29 psi) is written as
        // -15~30, and 0~7 bar (about 101.5 psi) as 0~100. The trailing G:3 and G:125 fields are
        // carried over.
        Assert.Equal(new[] { "W:OSRAN:0", "W:OCRAN:-15:30:PSI", "W:RANGE:1:-15:30:PSI:G:3", "W:RANGE:2:0:100:PSI:G:125", "W:OSRAN:1" }, received);
    }
}
