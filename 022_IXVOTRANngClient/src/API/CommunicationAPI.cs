/*
 * Keeps the latest Ethernet, Wi-Fi, Bluetooth and GPIB states that the system subscription pushes
 * in through the internal ...Received methods, and re-raises them as public events for the UI.
 * Settings are read and written through ReqClient.SendAndReceive. Setters return the boolean
 * decoded from the reply. Getters return the deserialized model, or null when no reply comes back.
 * GetGPIBInfo instead answers from the cached topic value, so it is null until the first GPIB
 * topic arrives. Each cached property is written before its event fires, so handlers that read it
 * see the new value.
 */
using System;
using System.IO.Ports;
using System.Linq;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter.Config.Communication.Remote;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.SysData;
using Obdalio.Message.NNG.Serialization;

namespace IXVOTRA.NngClient.API
{
    /// <summary>
    /// Communication settings (RS232, Ethernet, Wi-Fi, Bluetooth, GPIB, cloud, remote protocols).
    /// Adapter states arrive as system topics and are kept here; settings go through requests.
    /// </summary>
    public static class CommunicationAPI
    {
        public static event Action<NngEthernets> NngEthernetsReceived;
        public static event Action<NngWifi> WifiReceivedChanged;
        public static event Action<GPIBChangedType, NngGPIBInfo> GPIBChanged;
        public static event Action<NngGPIBInfo> GPIBInserted;
        public static event Action GPIBRemoved;
        /// <summary>
        /// Arguments are baud rate, data bits, stop bits, parity and a flag that RS232Received
        /// always passes as true.
        /// </summary>
        public static event Action<int, int, StopBits, Parity, bool> UpdateRS232Event;
        /// <summary>The service switched the remote command set (its name and DLL).</summary>
        public static event Action<NngCommunicationProtocolInfo> UpdateProtocol;

        public static NngEthernets NngEthernets { get; private set; }
        public static NngWifi Wifi { get; private set; }
        public static NngBluetooth NngBluetooth { get; internal set; }
        /// <summary>
        /// Only GPIBReceived writes this, and its previous value decides which GPIB event fires.
        /// </summary>
        private static NngGPIBInfo _GPIBInfo;

        /// <summary>
        /// False before either topic has arrived, because a null-conditional result compared with
        /// true gives false.
        /// </summary>
        public static bool IsEthernetOrWifiConnect =>
            NngEthernets?.Enthernets.Any(o => o.IPEnabled) == true || (Wifi?.WlanIsTurnOn == true && Wifi.IsConnected);

        internal static void EthernetsReceived(NngEthernets ethernets)
        {
            NngEthernets = ethernets;
            NngEthernetsReceived?.Invoke(ethernets);
        }

        internal static void WifiReceived(NngWifi wifi)
        {
            Wifi = wifi;
            WifiReceivedChanged?.Invoke(wifi);
        }

        /// <summary>
        /// A GPIB adapter is present while the info names a port; a change of port or address
        /// is reported as such.
        /// </summary>
        internal static void GPIBReceived(NngGPIBInfo info)
        {
            // Example: old port "COM3" address 5, new port "COM3" address 7; had and has are true,
            // ports match, addresses differ, so GPIBChanged(Address) fires. A port change wins
            // when both differ, and identical info raises nothing. A null info counts as no port,
            // so it raises GPIBRemoved if a port was known.
            var old = _GPIBInfo;
            _GPIBInfo = info;
            bool had = !string.IsNullOrEmpty(old?.PortName), has = !string.IsNullOrEmpty(info?.PortName);
            if (!had && has)
                GPIBInserted?.Invoke(info);
            else if (had && !has)
                GPIBRemoved?.Invoke();
            else if (has && old.PortName != info.PortName)
                GPIBChanged?.Invoke(GPIBChangedType.Port, info);
            else if (has && old.Address != info.Address)
                GPIBChanged?.Invoke(GPIBChangedType.Address, info);
        }

        internal static void RS232Received(NngRS232 rs232)
        {
            // Unpacks the model into the event's plain arguments, so subscribers need no NNG
            // types.
            UpdateRS232Event?.Invoke(rs232.BaudRate, rs232.DataBits, rs232.COMStopBits, rs232.COMParity, true);
        }

        internal static void ProtocolReceived(NngCommunicationProtocolInfo info)
        {
            UpdateProtocol?.Invoke(info);
        }

        /// <summary>
        /// The remote command set the service's protocol setting selects.
        /// </summary>
        public static NngCommunicationProtocolInfo GetCommunicationProtocolInfo()
        {
            return ReqClient.SendAndReceive(MethodName.GetCommunicationProtocolInfo)?.GetNngModel<NngCommunicationProtocolInfo>();
        }

        /// <summary>
        /// Selects the remote command set by its Instruction.config name; the service publishes UpdateProtocol.
        /// </summary>
        public static bool SetCommunicationProtocol(string name)
        {
            return ReqClient.AnalyzeBooleanMsg(ReqClient.SendAndReceive(MethodName.SetCommunicationProtocol, new NngStringModel(name)));
        }

        public static NngRS232 GetRS232()
        {
            return ReqClient.SendAndReceive(MethodName.GetRS232)?.GetNngModel<NngRS232>();
        }

        public static bool SetRS232(NngRS232 rs232)
        {
            return ReqClient.AnalyzeBooleanMsg(ReqClient.SendAndReceive(MethodName.SetRS232, rs232));
        }

        public static NngGPIBInfo GetGPIBInfo()
        {
            return _GPIBInfo;
        }

        public static bool SetGPIBInfo(int address)
        {
            // Only Address is filled in the sent model; the port name is left unset.
            return ReqClient.AnalyzeBooleanMsg(ReqClient.SendAndReceive(MethodName.SetGPIBInfo, new NngGPIBInfo { Address = address }));
        }

        public static bool SetWlanEthernet(NngSetEthernet ethernet)
        {
            return ReqClient.AnalyzeBooleanMsg(ReqClient.SendAndReceive(MethodName.SetWlanEth, ethernet));
        }

        public static bool SetBluetoothSwitch(bool isOn)
        {
            return ReqClient.AnalyzeBooleanMsg(ReqClient.SendAndReceive(MethodName.SetBluetoothSwitch, new NngBooleanModel(isOn)));
        }

        public static NngCloudService GetCloudService()
        {
            return ReqClient.SendAndReceive(MethodName.GetCloudService)?.GetNngModel<NngCloudService>();
        }

        public static bool SetCloudService(NngCloudService service)
        {
            return ReqClient.AnalyzeBooleanMsg(ReqClient.SendAndReceive(MethodName.SetCloudService, service));
        }

        /// <summary>
        /// name is the instruction set's name (PACE6000, CPC ...); the reply is read as that
        /// protocol's settings class.
        /// </summary>
        public static RemoteConfigBase GetRemoteProtocolConfig(string name)
        {
            // The service stores each protocol's settings under "RemoteProtocol_" plus the name,
            // e.g. "PACE6000" is requested as "RemoteProtocol_PACE6000".
            var msg = ReqClient.SendAndReceive(MethodName.GetRemoteProtocolConfig, new NngStringModel("RemoteProtocol_" + name));
            // Reading the reply as the base class first yields ProtocolType, which chooses the
            // concrete type.
            var config = msg?.GetNngModel<RemoteConfigBase>();
            // A null reply returns null. An unparsable ProtocolType returns the base object.
            // Otherwise the factory re-reads the same message as that protocol's subclass, falling
            // back to the base object if it gives null.
            if (config == null || !Enum.TryParse(config.ProtocolType, out RemoteProtocolEnum protocol))
                return config;
            return RemoteConfigFactory.GetInstanceFromNngMsg(protocol, msg) ?? config;
        }

        public static bool SetRemoteProtocolConfig(RemoteConfigBase config)
        {
            // Sent as JSON; the other requests here pass no serialize type.
            return ReqClient.AnalyzeBooleanMsg(ReqClient.SendAndReceive(MethodName.SetRemoteProtocolConfig, config, SerializeType.Json));
        }
    }
}
