/*
 * Starts one board simulator server for the whole class, points every configuration folder at a
 * fresh temporary directory and writes the SystemBoard link setting to the server's port, so
 * ControlBoard reaches the simulator. Connect swaps a gas or liquid simulator into that shared
 * server, checks the versions and category read over the link, builds the matching controller and
 * waits for its controlling module to come online. The tests poll through Until and call
 * UnInitialize in finally. Server.Board and IsLinkLost are shared static state, so the tests rely
 * on the assembly-wide setting that turns off parallel runs.
 */
using System.Reflection;
using IXVOTRA.BLL;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Gas;
using IXVOTRA.BLL.Controller.Liquid;
using IXVOTRA.BoardSimulator;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using Obdalio.Core;

namespace IXVOTRA.Boards.Tests;

/// <summary>
/// Gas and liquid controllers against the board simulator, joined as the service joins them: versions and
/// category over the board link named by the SystemBoard setting (tcp://127.0.0.1:PORT), Initialize, then
/// control, vent and the link watch.
/// </summary>
public class ControllerTests
{
    /// <summary>
    /// Set once, when the class is first used, before any test runs, so the configuration paths are
    /// in place before anything reads them.
    /// </summary>
    static readonly BoardServer s_Server = StartServer();

    static BoardServer StartServer()
    {
        // The GUID in "N" form makes a new root for each run, so settings files left by an earlier
        // run are not read.
        var root = Path.Combine(Path.GetTempPath(), "ixvotra-boards-" + Guid.NewGuid().ToString("N"));
        ConfigDefine.ConfigPath = root;
        ConfigDefine.ConfigPath_Current = Path.Combine(root, "Current");
        ConfigDefine.ConfigPath_Current_Mfr = Path.Combine(ConfigDefine.ConfigPath_Current, "Mfr");
        ConfigDefine.ConfigPath_Current_User_Default = Path.Combine(ConfigDefine.ConfigPath_Current, "User", "Default");
        ConfigDefine.ConfigPath_Current_User_Custom = Path.Combine(ConfigDefine.ConfigPath_Current, "User", "Custom");
        ConfigDefine.DataFilePath_Map[DataFileName.Accumulator] = root;
        // The port passed is 0, and the port actually in use is read back from server.Port for the
        // link setting below.
        var server = new BoardServer(new BoardSimulator.BoardSimulator(false), 0);
        var file = ConfigManager.GetFilePath(ConfigFileName.SystemBoard, ConfigDefine.ConfigPath_Current_Mfr);
        // Writes the link address into the SystemBoard file of the Mfr folder; the Lazy only
        // supplies that file's path.
        ConfigManager.SetSetting(new Dictionary<string, SettingCollections>(), ConfigFileName.SystemBoard.ToString(),
            ControlBoard.BoardLinkSettingKey, $"tcp://127.0.0.1:{server.Port}", new Lazy<string>(() => file), true);
        return server;
    }

    static BaseController Connect(bool isLiquid)
    {
        // Replacing the simulated board here decides which category the version read below
        // reports.
        s_Server.Board = new BoardSimulator.BoardSimulator(isLiquid);
        s_Server.IsLinkLost = false;
        Assert.True(ControlBoard.GetVersions(out var firmware, out var hardware, out _, out _));
        // A firmware category that contains IXVOTRA-HPL marks a liquid board; any other category
        // is taken as gas.
        Assert.Equal(isLiquid, firmware.Category.Contains("IXVOTRA-HPL"));
        BaseController controller = isLiquid ? new LiquidController(firmware, hardware) : new GasController(firmware, hardware);
        Assert.True(controller.Initialize(null));
        // Control is only tried after the controlling module reports online, with up to 15 s
        // allowed for it.
        Assert.True(Until(() => controller.Board.ControllingModule.IsOnline));
        return controller;
    }

    static bool Until(Func<bool> condition, int timeoutMilliseconds = 15000)
    {
        // The condition is checked before each 100 ms sleep, so the default 15000 ms gives about
        // 150 checks; a true result returns at once, and reaching the deadline returns false.
        for (var end = DateTime.Now.AddMilliseconds(timeoutMilliseconds); DateTime.Now < end; Thread.Sleep(100))
        {
            if (condition())
                return true;
        }
        return false;
    }

    static void ControlThenVent(BaseController controller, double target_kPa)
    {
        try
        {
            Assert.Equal(XResult.Success, controller.SetControl(PressureType.Gauge, target_kPa, PressureUnit.kPa));
            // The pressure must settle within 1 kPa of the target, so a gas target of 500 accepts
            // 499.1 to 500.9 kPa.
            Assert.True(Until(() => controller.Status == ControllerRunningStatus.Control && Math.Abs(controller.Board.FinalPressure_kPa - target_kPa) < 1));
            Assert.True(controller.SetVent());
            // Venting counts as done once the final pressure is within 1 kPa of zero.
            Assert.True(Until(() => controller.Status == ControllerRunningStatus.Vent && Math.Abs(controller.Board.FinalPressure_kPa) < 1));
            Assert.True(controller.SetMeasure(true));
            Assert.True(Until(() => controller.Status == ControllerRunningStatus.Measure));
        }
        finally
        {
            // Runs even when an assertion fails, so a controller is not left initialized against
            // the shared server.
            controller.UnInitialize();
        }
    }

    [Fact]
    public void AGasControllerReachesTheSetpointAndVents() => ControlThenVent(Connect(false), 500);

    [Fact]
    public void ALiquidControllerReachesTheSetpointAndVents() => ControlThenVent(Connect(true), 5000);

    /// <summary>
    /// A lost link drops the board below Connected, so 012's status handler (as its connection watcher
    /// subscribes it) signals the check that takes the board back.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ALostLinkMakesTheWatcherCheckAgain(bool isLiquid)
    {
        var flags = BindingFlags.NonPublic | BindingFlags.Static;
        // The handler and event are private statics found by name; if either name does not match a
        // ControllerManager member, CreateDelegate or GetValue throws before the test starts.
        var handler = (Action<ControlBoard, BoardConnectionStatus>)Delegate.CreateDelegate(typeof(Action<ControlBoard, BoardConnectionStatus>),
            typeof(ControllerManager).GetMethod("ControlBoard_OnControlBoardConnectionStatusChanged", flags));
        var recheck = (ManualResetEvent)typeof(ControllerManager).GetField("s_CtrolBoardReconnectionEvent", flags).GetValue(null);
        var controller = Connect(isLiquid);
        // Subscribed only after Connect, so status changes made while connecting cannot set the
        // event.
        ControlBoard.OnControlBoardConnectionStatusChanged += handler;
        try
        {
            Assert.True(controller.Board.ConnectionStatus >= BoardConnectionStatus.Connected);
            // Clearing the event first means only the link loss below can make the check pass.
            recheck.Reset();
            s_Server.IsLinkLost = true;
            Assert.True(Until(() => controller.Board.ConnectionStatus == BoardConnectionStatus.ConnectionBreak));
            // A timeout of 0 reads the event without waiting; the Until above has already waited
            // for ConnectionBreak.
            Assert.True(recheck.WaitOne(0));
        }
        finally
        {
            ControlBoard.OnControlBoardConnectionStatusChanged -= handler;
            // Restores the link for later tests on the same server, even after a failure.
            s_Server.IsLinkLost = false;
            controller.UnInitialize();
        }
    }
}
