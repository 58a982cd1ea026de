/*
 * Publishes system events through one Pub socket owned by a lazily created singleton, which Listen
 * binds to in-process, IPC and TCP endpoints. Initialize starts a clock topic sent once a second.
 * Each static method sends one model under a topic named by Topic.ToString(), as JSON unless a
 * caller asks otherwise. The senders read _Instance directly, so Entity must have been touched
 * first, since only its constructor assigns the socket.
 */
using System;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Remote;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngComm.BusinessModel.SysData;
using Obdalio.Message.NNG.Protocols;
using Obdalio.Message.NNG.Serialization;

namespace IXVOTRA.BLL.NngService;

/// <summary>
/// Publishes system events (language, screens, protocol, GPIB, diagnostics and SCPI pages, cloud
/// verification window, custom units, the clock) on the SystemPub endpoints, one topic per method.
/// </summary>
internal class SystemPubService : ServiceBase
{
    /// <summary>
    /// Lazy's default mode is thread-safe, so concurrent first accesses still build a single
    /// instance.
    /// </summary>
    private static readonly Lazy<SystemPubService> _Entity = new Lazy<SystemPubService>(() => new SystemPubService());

    /// <summary>
    /// Static so the static senders can reach the socket created by the private constructor.
    /// </summary>
    private static Pub _Instance;

    internal static SystemPubService Entity => _Entity.Value;

    private SystemPubService()
    {
        _Instance = new Pub();
    }

    protected override void Listen()
    {
        _Instance.PubListen(ConfigDefine.SystemPubInprocURI);
        _Instance.PubListen(ConfigDefine.SystemPubIpcURI);
        _Instance.PubListen(ConfigDefine.SystemPubTcpURI);
    }

    /// <summary>
    /// Held in a static field so the timer stays referenced and keeps firing.
    /// </summary>
    private static Timer s_DateTimeTimer;

    /// <summary>
    /// The clients keep the clock from this topic (status bar, SYSTem:DATE?/TIME?); it is sent each second.
    /// </summary>
    protected override void Initialize()
    {
        // Due time 0 sends the first tick at once, then every 1000 ms; TimeFormat is read on each
        // tick, so a changed format shows within a second.
        s_DateTimeTimer = new Timer(_ => Send(Topic.SystemDateTime, new NngDateTimeInfo { DateTimeNow = DateTime.Now, TimeFormat = UserConfigManager.GetPersonalizationConfig().TimeFormat }), null, 0, 1000);
    }

    private static int Send<T>(Topic topic, T model, SerializeType serializeType = SerializeType.Json)
    {
        // Returns PubSend's int result, which the senders below discard.
        return _Instance.PubSend(topic.ToString(), model, serializeType);
    }

    internal static void UpdateProtocol(NngCommunicationProtocolInfo info) => Send(Topic.UpdateProtocol, info);

    internal static void SystemPubGPIB() => Send(Topic.GPIB, new NngGPIBInfo { Address = UserConfigManager.GetGPIBConfig().Address });

    internal static void SetLanguage(NngLanguage language) => Send(Topic.UpdateLanguage, language);

    internal static void ProcessDiagnosticUIOpen(byte value) => Send(Topic.ProcessDiagnosticUIOpen, new NngByteModel(value));

    /// <summary>
    /// The topic alone carries the event; 0 is only a placeholder payload.
    /// </summary>
    internal static void ProcessDiagnosticUIClose() => Send(Topic.ProcessDiagnosticUIClose, 0);

    internal static void ProcessDiagnosticUIStartOrStop() => Send(Topic.ProcessDiagnosticUIStartOrStop, 0);

    internal static void SCPIProcessUIStart(NngSCPIProcessItem item) => Send(Topic.SCPIProcessUIStart, item);

    internal static void SCPIProcessUIStop(NngSCPIProcessItem item) => Send(Topic.SCPIProcessUIStop, item);

    internal static void UpdateHomeScreen(NngBooleanModel model) => Send(Topic.UpdateHomeScreen, model);

    internal static void UpdateLockScreen(NngBooleanModel model) => Send(Topic.UpdateLockScreen, model);

    internal static void PressureCustomUnitChanged(NngCustomPressureUnitList list) => Send(Topic.PressureCustomUnitChanged, list);

    internal static void PubCloudServiceOpenVerifyWindow(string value) => Send(Topic.OpenCloudserviceVerifyWindow, new NngStringModel(value));

    internal static void PubCloudServiceShutdownVerifyWindow() => Send(Topic.ShutdownCloudserviceVerifyWindow, 0);
}
