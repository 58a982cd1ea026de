/*
 * Checks a digital output under two running modes. A status mode is switched by Execute from the
 * controller's running status. A manual mode is set through the shared ExtendInterfaceService and
 * keeps its level.
 */
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.BLL.ExtInterface.Modes;
using IXVOTRA.Common.Enum;
using Obdalio.Core.Switch;

namespace IXVOTRA.Controller.Tests;

public class ExtInterfaceTests
{
    [Fact]
    public void AStatusOutputFollowsTheControllerStatus()
    {
        var controller = new TestController();
        // In On mode with Control and Vent selected, the output is on while either status holds.
        var mode = new StatusRunningMode(SwitchStatus.On) { IsControllingStatusSelected = true, IsVentingStatusSelected = true };
        var io = new DOInterface(3, "DO1", mode);

        controller.TestBoard.Frame(ControllerRunningStatus.Control, 10);
        io.Execute(controller);
        Assert.True(io.IsOn);

        // Measure is not selected, so the output drops.
        controller.TestBoard.Frame(ControllerRunningStatus.Measure, 10);
        io.Execute(controller);
        Assert.False(io.IsOn);

        // Off inverts: the output is on while no selected status holds.
        io.SetRunningMode(new StatusRunningMode(SwitchStatus.Off) { IsVentingStatusSelected = true });
        // The board still reports Measure, so venting does not hold and the Off mode turns the
        // output on.
        io.Execute(controller);
        Assert.True(io.IsOn);
    }

    [Fact]
    public void AManualOutputTakesItsLevelAtOnceAndIgnoresTheController()
    {
        var controller = new TestController();
        controller.TestBoard.Frame(ControllerRunningStatus.Control, 10);
        Assert.True(ExtendInterfaceService.Instance.SetDORunningMode("DO2", new ManualRunningMode(SwitchStatus.On)));
        var io = ExtendInterfaceService.Instance.DOs["DO2"];
        Assert.True(io.IsOn);

        io.Execute(controller);
        Assert.True(io.IsOn);
        // An unknown output name is refused with false.
        Assert.False(ExtendInterfaceService.Instance.SetDORunningMode("DO9", new ManualRunningMode(SwitchStatus.On)));
    }
}
