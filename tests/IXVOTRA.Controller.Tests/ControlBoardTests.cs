/*
 * Feeds a TestBoard timed frames of status and pressure, then checks when it declares stability,
 * when a vent is turned into a measure command and how often auto-zero runs. Each test sets the
 * stability configuration first, then sends frames in order, because each assertion depends on the
 * frames sent before it.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.Controller.Tests;

/// <summary>Stability, vent-to-measure and auto-zero rules on a sequence of live-data frames (10 a second).</summary>
public class ControlBoardTests
{
    /// <summary>
    /// Sends count frames 100 ms apart, alternating p+noise and p−noise, so with the default noise
    /// the readings spread by 0.02 kPa, inside the 0.05 passed to SetControlStabilityConfig.
    /// </summary>
    static void Frames(TestBoard board, ControllerRunningStatus status, double p_kPa, int count, double noise = 0.01)
    {
        for (int i = 0; i < count; i++)
        {
            board.Frame(status, p_kPa + (i % 2 == 0 ? noise : -noise));
            Thread.Sleep(100);
        }
    }

    [Fact]
    public void StabilityHoldsOnlyWhileTheReadingsStayInTheBandForTheWholeTime()
    {
        var board = new TestBoard();
        board.SetControlStabilityConfig(0.05, 1);

        // Three frames span only about 0.3 s, so stability is not yet declared; thirteen frames in
        // all reach it.
        Frames(board, ControllerRunningStatus.Control, 100, 3);
        Assert.False(board.IsControllingStabled);
        Frames(board, ControllerRunningStatus.Control, 100, 10);
        Assert.True(board.IsControllingStabled);
        // Frames in the Control status leave the venting stability unset.
        Assert.False(board.IsVentingStabled);

        // One reading 0.2 kPa away leaves the band and clears stability at once.
        board.Frame(ControllerRunningStatus.Control, 100.2);
        Assert.False(board.IsControllingStabled);
    }

    [Fact]
    public void OnlyACommandedStableVentTurnsToMeasureAfterTheDwell()
    {
        var board = new TestBoard { VentConvertMeasure_Enable = true, VentConvertMeasure_DwellSeconds = 0 };
        board.SetControlStabilityConfig(0.05, 1);

        // A purge step of a board task (the board vents without SetVent) stays a vent.
        Frames(board, ControllerRunningStatus.Vent, 0, 14);
        Assert.DoesNotContain("Measure", board.Sent);

        // The readings are already stable when the vent is commanded, so with a zero dwell a few
        // more frames are enough to send Measure.
        board.SetVent(new VentSettings());
        Frames(board, ControllerRunningStatus.Vent, 0, 3);
        Assert.Contains("Measure", board.Sent);
    }

    [Fact]
    public void AutoZeroRunsOncePerStableVentNearZero()
    {
        var board = new TestBoard();
        board.SetControlStabilityConfig(0.05, 1);
        // Thirteen stable vent frames near zero take no zero while auto-zero is off.
        Frames(board, ControllerRunningStatus.Vent, 0.1, 13);
        Assert.Equal(0, board.AutoZeroExecutedCount);

        board.SetAutoZeroEnable(true);
        Frames(board, ControllerRunningStatus.Vent, 0.1, 3);
        Assert.Equal(1, board.AutoZeroExecutedCount);

        // A Measure frame ends the vent, so the next stable vent may take one more zero.
        board.Frame(ControllerRunningStatus.Measure, 0.1);
        Frames(board, ControllerRunningStatus.Vent, 0.1, 3);
        Assert.Equal(2, board.AutoZeroExecutedCount);

        // Beyond 5 % of the 700 kPa range no zero is taken.
        board.Frame(ControllerRunningStatus.Measure, 50);
        // 50 kPa is above 35 kPa, which is 5 % of 700.
        Frames(board, ControllerRunningStatus.Vent, 50, 13);
        Assert.Equal(2, board.AutoZeroExecutedCount);
    }
}
