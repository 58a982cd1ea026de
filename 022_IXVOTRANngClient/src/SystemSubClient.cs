/*
 * Owns one subscriber socket, created once through the lazy Entity, which dials the service's
 * system publish address and routes each system topic to a handler. ClientBase drives the calls
 * through Connect and Initialize. Initialize subscribes every topic before it starts reception.
 * Some handlers store the decoded model in NngSystemData and then tell SystemAPI to refresh.
 * Others pass the model straight to SystemAPI, ModuleAPI or CommunicationAPI.
 */
using System;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Protocols;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngClient.NngData;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngComm.BusinessModel.Remote;
using IXVOTRA.NngComm.BusinessModel.SysData;

namespace IXVOTRA.NngClient
{
    /// <summary>
    /// Subscribes to the service's system topics and hands each one to the API that raises it.
    /// </summary>
    internal class SystemSubClient : ClientBase
    {
        /// <summary>
        /// Static, yet assigned in the private constructor, so it exists only after Entity is first
        /// read.
        /// </summary>
        private static Sub _Instance;

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once even when several threads
        /// read Entity together.
        /// </summary>
        private static readonly Lazy<SystemSubClient> _Entity = new Lazy<SystemSubClient>(() => new SystemSubClient());
        internal static SystemSubClient Entity => _Entity.Value;

        private SystemSubClient()
        {
            _Instance = new Sub();
        }

        protected override bool Connect()
        {
            // Only a zero return from SubDial counts as connected; any other value is failure.
            return _Instance.SubDial(ConfigDefine.SystemSubTcpURI) == 0;
        }

        protected override void Initialize()
        {
            RegisterMessageHandler();

            _Instance.StartReceive();
        }

        /// <summary>
        /// The subscription key is the enum member's name from ToString, so it matches only
        /// messages published under that name.
        /// </summary>
        private static void RegisterMessageHandler(Topic topic, Action<NngPubSubCommMsg> handler)
        {
            _Instance.Subscribe(topic.ToString(), handler);
        }

        private static void RegisterMessageHandler()
        {
            RegisterMessageHandler(Topic.UsbStorageInserted, m => SystemAPI.UDiskInsertedHandle(m.GetNngModel<NngUDisksInserted>()));
            RegisterMessageHandler(Topic.UsbStorageRemoved, m => SystemAPI.UDiskDeletedHandle(m.GetNngModel<NngUDisksDelete>()));
            RegisterMessageHandler(Topic.SystemDateTime, m =>
            {
                // The model is stored before the refresh call, so SystemAPI reads the new value
                // when notified.
                NngSystemData.NngDateTimeInfo = m.GetNngModel<NngDateTimeInfo>();
                SystemAPI.SystemTimeRefresh();
            });
            RegisterMessageHandler(Topic.LiveDiagnosis, m =>
            {
                // Same store-then-notify order as the date-time topic.
                NngSystemData.LiveDiagnosisCollections = m.GetNngModel<NngDiagnosisCollections>();
                SystemAPI.LiveDiagnosisCollectionsRefresh();
            });
            RegisterMessageHandler(Topic.UpdateLanguage, m => SystemAPI.UpdateLanguage(m.GetNngModel<NngLanguage>()));
            RegisterMessageHandler(Topic.UpdateHomeScreen, m => SystemAPI.UpdateHomeScreen(m.GetNngModel<NngBooleanModel>()));
            RegisterMessageHandler(Topic.UpdateLockScreen, m => SystemAPI.UpdateLockScreen(m.GetNngModel<NngBooleanModel>()));
            // Only the model's ByteValue is passed on.
            RegisterMessageHandler(Topic.ProcessDiagnosticUIOpen, m => SystemAPI.ProcessDiagnosticUIOpenHandler(m.GetNngModel<NngByteModel>().ByteValue));
            RegisterMessageHandler(Topic.ProcessDiagnosticUIClose, m => SystemAPI.ProcessDiagnosticUICloseHandler());
            RegisterMessageHandler(Topic.ProcessDiagnosticUIStartOrStop, m => SystemAPI.ProcessDiagnosticUIStartOrStopHandler());
            RegisterMessageHandler(Topic.SCPIProcessUIStart, m =>
            {
                // Start and stop both pass the item together with its role, decoded from the same
                // model type.
                var item = m.GetNngModel<NngSCPIProcessItem>();
                SystemAPI.SCPIProcessUIStartHandler(item.Item, item.Role);
            });
            RegisterMessageHandler(Topic.SCPIProcessUIStop, m =>
            {
                var item = m.GetNngModel<NngSCPIProcessItem>();
                SystemAPI.SCPIProcessUIStopHandler(item.Item, item.Role);
            });
            RegisterMessageHandler(Topic.OpenCloudserviceVerifyWindow, m => SystemAPI.OpenCloudServiceVirifyWindowHandler(m.GetNngModel<NngStringModel>().StringValue));
            RegisterMessageHandler(Topic.ShutdownCloudserviceVerifyWindow, m => SystemAPI.ShutdownCloudServiceVirifyWindowHandler());
            RegisterMessageHandler(Topic.PressureCustomUnitChanged, m => ModuleAPI.RegisterPressureCustomUnits(m.GetNngModel<NngCustomPressureUnitList>()));
            RegisterMessageHandler(Topic.Ethernet, m => CommunicationAPI.EthernetsReceived(m.GetNngModel<NngEthernets>()));
            RegisterMessageHandler(Topic.Wifi, m => CommunicationAPI.WifiReceived(m.GetNngModel<NngWifi>()));
            // Bluetooth has no handler or event; the topic only replaces the cached value through
            // the internal setter.
            RegisterMessageHandler(Topic.Bluetooth, m => CommunicationAPI.NngBluetooth = m.GetNngModel<NngBluetooth>());
            RegisterMessageHandler(Topic.GPIB, m => CommunicationAPI.GPIBReceived(m.GetNngModel<NngGPIBInfo>()));
            RegisterMessageHandler(Topic.RS232, m => CommunicationAPI.RS232Received(m.GetNngModel<NngRS232>()));
            RegisterMessageHandler(Topic.UpdateProtocol, m => CommunicationAPI.ProtocolReceived(m.GetNngModel<NngCommunicationProtocolInfo>()));
        }
    }
}
