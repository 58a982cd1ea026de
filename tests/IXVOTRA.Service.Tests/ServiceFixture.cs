/*
 * Starts the service once for all test classes in the Service collection. It points every config
 * path and message endpoint at a fresh temporary folder and in-process addresses, then starts the
 * board server and electrical simulator and writes their links into the board settings. Next it
 * builds and initializes a gas controller and runs the service manager's setup steps. Afterward,
 * Call and Ok send requests over one shared Req socket, Subscribe listens on a publisher, and
 * Until polls a condition.
 */
using System.Net;
using System.Net.Sockets;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Gas;
using IXVOTRA.BLL.Electrical;
using IXVOTRA.BLL.NngService;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.BoardSimulator;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using Obdalio.Core;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Protocols;
using Obdalio.Message.NNG.Serialization;

namespace IXVOTRA.Service.Tests;

/// <summary>
/// The service as 012 starts it: a gas controller on the board simulator (and an electrical module on its
/// simulator), then ServiceManager's config loaders and NNG services, on endpoints of the test's own.
/// Requests go through a Req socket to RepService, as the clients send them.
/// </summary>
public sealed class ServiceFixture : IDisposable
{
    public BaseController Controller { get; }
    public string ElectricalLink { get; }
    readonly BoardServer _Board;
    readonly ElectricalSimulator.ElectricalSimulator _Electrical;
    readonly Req _Req = new Req();

    public ServiceFixture()
    {
        // A new GUID folder per fixture keeps configuration files left by earlier runs out of the
        // service's view.
        var root = Path.Combine(Path.GetTempPath(), "ixvotra-service-" + Guid.NewGuid().ToString("N"));
        ConfigDefine.ConfigPath = root;
        ConfigDefine.ConfigPath_Current = Path.Combine(root, "Current");
        ConfigDefine.ConfigPath_Current_Mfr = Path.Combine(ConfigDefine.ConfigPath_Current, "Mfr");
        ConfigDefine.ConfigPath_Current_User_Default = Path.Combine(ConfigDefine.ConfigPath_Current, "User", "Default");
        ConfigDefine.ConfigPath_Current_User_Custom = Path.Combine(ConfigDefine.ConfigPath_Current, "User", "Custom");
        ConfigDefine.ConfigPath_Backup = Path.Combine(root, "Backup");
        ConfigDefine.ConfigPath_Last = Path.Combine(root, "Last");
        string ipc = "ipc://" + Path.Combine(root, "pipe") + "/";
        ConfigDefine.RepIpcURI = ipc + "rep";
        // Request and reply share one inproc address, as each publisher does with its subscriber,
        // so clients and service meet inside this process. The ipc addresses only point into the
        // temporary folder.
        ConfigDefine.RepTcpURI = ConfigDefine.ReqTcpURI = "inproc://test-rep";
        ConfigDefine.ModulePubIpcURI = ipc + "live";
        ConfigDefine.ModulePubTcpURI = ConfigDefine.ModuleSubTcpURI = "inproc://test-live";
        ConfigDefine.SystemPubIpcURI = ipc + "system";
        ConfigDefine.SystemPubTcpURI = ConfigDefine.SystemSubTcpURI = "inproc://test-system";
        ConfigDefine.ScPubIpcURI = ipc + "sc";
        ConfigDefine.ScPubTcpURI = ConfigDefine.ScSubTcpURI = "inproc://test-sc";

        _Board = new BoardServer(new BoardSimulator.BoardSimulator(false), 0);
        // Binding to port 0 lets the system choose a free port. The listener is then stopped and
        // that port handed to the electrical simulator.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        _Electrical = new ElectricalSimulator.ElectricalSimulator(port);
        _Electrical.Start();
        ElectricalLink = $"tcp://127.0.0.1:{port}";
        var file = ConfigManager.GetFilePath(ConfigFileName.SystemBoard, ConfigDefine.ConfigPath_Current_Mfr);
        var settings = new Dictionary<string, SettingCollections>();
        // Both link settings are written as manufacturer board settings before the version query
        // and controller setup below. This way, those steps find the simulators' addresses.
        ConfigManager.SetSetting(settings, ConfigFileName.SystemBoard.ToString(), ControlBoard.BoardLinkSettingKey, $"tcp://127.0.0.1:{_Board.Port}", new Lazy<string>(() => file), true);
        ConfigManager.SetSetting(settings, ConfigFileName.SystemBoard.ToString(), ElectricalManager.LinksSettingKey, ElectricalLink, new Lazy<string>(() => file), true);

        // The firmware and hardware versions reported over the board link are needed to construct
        // the controller.
        Assert.True(ControlBoard.GetVersions(out var firmware, out var hardware, out _, out _));
        Controller = new GasController(firmware, hardware);
        Assert.True(Controller.Initialize(ModuleConfigHelper.PressureModuleConfigLoading));
        // Waits up to the default 15 s for the controlling module to come online before the
        // services start.
        Assert.True(Until(() => Controller.Board.ControllingModule.IsOnline));
        ServiceManager.InitializeController(Controller, () => new SystemInfo());
        ServiceManager.InitializeConfig();
        ServiceManager.InitializeNngService();
        ServiceManager.InitializeExtendInterfaceConfig();
        // A return of 0 means the dial succeeded, the same check every send and receive here
        // makes.
        Assert.Equal(0, _Req.ReqDial(ConfigDefine.ReqTcpURI));
        // The factory setting of the control range (the simulator's board reports none).
        Assert.True(Ok(MethodName.SetSystemControlPressureRange, new NngSystemControlPressureRange
        {
            ControlPressureLower = -95, ControlPressureUpper = 2000, ControlPressureUnitId = PressureUnit.kPa.Id, ControlPressurePType = PressureType.G
        }));
    }

    public void Dispose()
    {
        _Req.Close();
        _Electrical.Stop();
        _Board.Dispose();
    }

    /// <summary>One request as the clients send it, the reply decoded as T.</summary>
    public T Call<T>(MethodName method, object model = null) where T : class, new()
    {
        // The lock pairs each send with its own receive when tests use the one socket from several
        // threads.
        lock (_Req)
        {
            // A null model is sent as an empty object, so requests without parameters still carry
            // a body.
            Assert.Equal(0, _Req.ReqSend(method.ToString(), model ?? new object(), SerializeType.Json));
            Assert.Equal(0, _Req.RepRecv(out NngCommMsg reply));
            return reply.GetNngModel<T>();
        }
    }

    public bool Ok(MethodName method, object model = null) => Call<NngBooleanModel>(method, model).BooleanValue;

    /// <summary>
    /// Holds every subscriber for the rest of the run, so none is dropped while a test still waits
    /// on it.
    /// </summary>
    static readonly List<Sub> s_Subs = new List<Sub>();

    /// <summary>Subscribes to one topic of a publisher; the function waits for the first message (null after 5 s).</summary>
    public static Func<NngPubSubCommMsg> Subscribe(string uri, Topic topic)
    {
        var sub = new Sub();
        var received = new TaskCompletionSource<NngPubSubCommMsg>();
        Assert.Equal(0, sub.SubDial(uri));
        sub.Subscribe(topic.ToString(), m => received.TrySetResult(m));
        sub.StartReceive();
        lock (s_Subs)
            s_Subs.Add(sub);
        // The pause gives the subscription time to connect, so a message published right after
        // Subscribe returns is not missed.
        Thread.Sleep(200);
        return () => received.Task.Wait(5000) ? received.Task.Result : null;
    }

    /// <summary>
    /// Polls every 100 ms until the condition holds or the timeout, 15 s by default, runs out. A
    /// condition that throws ends the wait with that exception.
    /// </summary>
    public static bool Until(Func<bool> condition, int timeoutMilliseconds = 15000)
    {
        for (var end = DateTime.Now.AddMilliseconds(timeoutMilliseconds); DateTime.Now < end; Thread.Sleep(100))
        {
            if (condition())
                return true;
        }
        return false;
    }
}

[CollectionDefinition("Service")]
public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
