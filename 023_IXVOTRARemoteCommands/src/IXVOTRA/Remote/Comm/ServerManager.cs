/*
 * Keeps one set of static command servers (UDP and TCP on port 8000, a serial server on COM1, a
 * GPIB server and a BLE server) that share the current protocol. A separate UDP/TCP pair on port
 * 8008 uses the long-term protocol instead. Initialize starts the network and serial servers from
 * the last saved serial settings, then subscribes to RS232, GPIB and Bluetooth events so those
 * servers are started, stopped or reconfigured as hardware changes. SetProtocol and
 * SetLongTermInstruction store a protocol and push it to servers that already exist, and servers
 * created later read it from the stored field. SerialSendCommand opens its own COM1 port to send a
 * command and collect the reply.
 */
using System.IO.Ports;
using IXVOTRA.CloudClient;
using IXVOTRA.Communication.BLE;
using IXVOTRA.NngClient;
using IXVOTRA.Platform;
using Obdalio.Comm.Server;
using Obdalio.Log;
using Obdalio.Windows.Devices.Bluetooths;

namespace IXVOTRA.Remote.Comm
{
    public static class ServerManager
    {
        /// <summary>
        /// Makes a second Initialize call do nothing until Uninitialize clears the flag.
        /// </summary>
        private static bool _Initialzed = false;
        private static XUdpServer s_UdpServer_LongTermInstruction = null;
        private static XTcpServer s_TcpServer_LongTermInstruction = null;
        public static XUdpServer s_UdpServer = null;
        public static XTcpServer s_TcpServer = null;
        public static XSerialServer s_SerialServer = null;
        private static GPIBDeviceServer s_GPIBDeviceServer = null;
        private static BLEServer s_BleServer = null;

        /// <summary>
        /// Handed to each server as it is created; it stays null until SetProtocol runs, so servers
        /// created before that start with a null protocol.
        /// </summary>
        private static IProtocol s_CurrentProtocol = null;
        /// <summary>
        /// Plays the same role for the port-8008 pair and is set through SetLongTermInstruction.
        /// </summary>
        private static IProtocol s_LongTermProtocol = null;

        public static void Initialize()
        {
            if (_Initialzed)
            {

            }
            else
            {

                InitializeNetSocket();
                InitializeLongTermNetSocket();

                (int baudRate, int databits, StopBits stopBits, Parity parity) = TempConfigMgr.ReadLastSerialportCfg();
                // Passing false reopens the port with the stored settings without writing them
                // back to the config.
                InitializeSerialport(baudRate, databits, stopBits, parity, false);
                // Each handler is removed before it is added so it stays subscribed exactly once,
                // even if it was already attached.
                API.CommunicationAPI.UpdateRS232Event -= InitializeSerialport;
                API.CommunicationAPI.UpdateRS232Event += InitializeSerialport;
                API.CommunicationAPI.GPIBInserted -= CommunicationAPI_GPIBInserted;
                API.CommunicationAPI.GPIBInserted += CommunicationAPI_GPIBInserted;
                API.CommunicationAPI.GPIBRemoved -= CommunicationAPI_GPIBRemoved;
                API.CommunicationAPI.GPIBRemoved += CommunicationAPI_GPIBRemoved;
                API.CommunicationAPI.GPIBChanged -= CommunicationAPI_GPIBChanged;
                API.CommunicationAPI.GPIBChanged += CommunicationAPI_GPIBChanged;
                Bluetooth.OnAdapterOnlineStatusChanged -= Bluetooth_OnAdapterOnlineStatusChanged;
                Bluetooth.OnAdapterOnlineStatusChanged += Bluetooth_OnAdapterOnlineStatusChanged;
                Bluetooth.OnRadioStateChanged -= Bluetooth_OnRadioStateChanged;
                Bluetooth.OnRadioStateChanged += Bluetooth_OnRadioStateChanged;
                // Starts BLE now; later adapter and radio events start or stop it again.
                InitializeBluetoothServer();
                _Initialzed = true;
            }



        }

        /// <summary>
        /// Starts only the port-8008 UDP and TCP servers, using whatever protocol
        /// SetLongTermInstruction last stored.
        /// </summary>
        public static void InitializeLongTerm()
        {
            InitializeLongTermNetSocket();
        }

        /// <summary>
        /// A Port change re-initializes the GPIB server on the new port and address. An Address
        /// change only updates an existing server and does nothing if none exists. Other change
        /// types are ignored.
        /// </summary>
        private static void CommunicationAPI_GPIBChanged(Common.Enum.GPIBChangedType type, NngComm.BusinessModel.NngGPIBInfo obj)
        {
            switch (type)
            {
                case Common.Enum.GPIBChangedType.Port:
                    InitializeGPIBServer(obj.PortName, obj.Address);
                    break;
                case Common.Enum.GPIBChangedType.Address:
                    s_GPIBDeviceServer?.SetAddress(obj.Address);
                    break;
            }
        }

        private static void CommunicationAPI_GPIBRemoved()
        {
            UninitializeGPIBServer();
        }

        private static void CommunicationAPI_GPIBInserted(NngComm.BusinessModel.NngGPIBInfo obj)
        {
            InitializeGPIBServer(obj.PortName, obj.Address);
        }

        /// <summary>
        /// Stops the network and serial servers and detaches the RS232 handler. The GPIB and BLE
        /// servers and their event subscriptions are left as they are.
        /// </summary>
        public static void Uninitialize()
        {
            if (_Initialzed)
            {
                UninitializeNetSocket();
                UninitializeLongTermNetSocket();
                API.CommunicationAPI.UpdateRS232Event -= InitializeSerialport;
                UninitializeSerialport();
                _Initialzed = false;
            }
        }

        #region NetSocket
        /// <summary>
        /// Creates new instances on each call. Both listen on port 8000 and get the current
        /// protocol before Start, so it is in place when they begin running.
        /// </summary>
        public static void InitializeNetSocket()
        {
            LogHelper.Info("Local: Initialize NetSocket");
            s_UdpServer = new XUdpServer(null, 8000);
            s_UdpServer.Protocol = s_CurrentProtocol;
            s_UdpServer.Start();
            s_TcpServer = new XTcpServer(null, 8000);
            s_TcpServer.Protocol = s_CurrentProtocol;
            s_TcpServer.Start();
        }

        /// <summary>
        /// This pair uses s_LongTermProtocol rather than the current protocol.
        /// </summary>
        private static void InitializeLongTermNetSocket()
        {
            s_UdpServer_LongTermInstruction = new XUdpServer(null, 8008);
            s_UdpServer_LongTermInstruction.Protocol = s_LongTermProtocol;
            s_UdpServer_LongTermInstruction.Start();
            s_TcpServer_LongTermInstruction = new XTcpServer(null, 8008);
            s_TcpServer_LongTermInstruction.Protocol = s_LongTermProtocol;
            s_TcpServer_LongTermInstruction.Start();
        }

        /// <summary>
        /// Stops the servers but keeps the instances, so SetProtocol can still assign a protocol to
        /// them.
        /// </summary>
        public static void UninitializeNetSocket()
        {
            s_UdpServer?.Stop();
            s_TcpServer?.Stop();
        }

        public static void UninitializeLongTermNetSocket()
        {
            s_UdpServer_LongTermInstruction?.Stop();
            s_TcpServer_LongTermInstruction?.Stop();
        }
        #endregion

        #region SerialPort
        /// <summary>
        /// Serializes SerialSendCommand so only one command/reply exchange uses the forwarding port
        /// at a time.
        /// </summary>
        public static object lockSerialSend = new object();
        /// <summary>
        /// A second SerialPort on COM1, opened on first use by SerialSendCommand and closed by
        /// ForWardSPDispose.
        /// </summary>
        private static SerialPort _ForWardSP = null;
        /// <summary>
        /// Also serves as the UpdateRS232Event handler, so settings changed through the API reach
        /// the running serial server. With isSave true, the new settings are written so the next
        /// Initialize reads them back.
        /// </summary>
        public static void InitializeSerialport(int baudRate, int databits, StopBits stopBits, Parity parity, bool isSave = true)
        {
            // The first call opens COM1. Later calls only change the line settings on the port
            // that is already open, so it is not reopened until UninitializeSerialport runs.
            if (s_SerialServer == null)
            {
                s_SerialServer = new XSerialServer(null, "COM1", baudRate, databits, stopBits, parity);
                s_SerialServer.Protocol = s_CurrentProtocol;
                s_SerialServer.Start();
            }
            else
            {
                // The new settings are applied to the SerialPort underneath the running server.
                SerialPort serialPort = s_SerialServer.SerialClient.Client;
                serialPort.BaudRate = baudRate;
                serialPort.DataBits = databits;
                serialPort.StopBits = stopBits;
                serialPort.Parity = parity;
            }
            if (isSave)
                TempConfigMgr.WriteLastSerialportCfg(baudRate, databits, stopBits, parity);
        }

        /// <summary>
        /// Clearing the field makes the next InitializeSerialport create and start a fresh server.
        /// </summary>
        public static void UninitializeSerialport()
        {
            s_SerialServer?.Stop();
            s_SerialServer = null;
        }
        #endregion

        #region GPIB
        /// <summary>
        /// The GPIB server object is created once and reused. Each call re-initializes it with the
        /// given port and address, reapplies the current protocol and starts it.
        /// </summary>
        public static void InitializeGPIBServer(string comPort, int address)
        {
            LogHelper.Debug("InitializeGPIBServer Start........");

            if (s_GPIBDeviceServer == null)
            {
                s_GPIBDeviceServer = new GPIBDeviceServer();
            }

            s_GPIBDeviceServer.Initialize(comPort, address);
            s_GPIBDeviceServer.Protocol = s_CurrentProtocol;
            s_GPIBDeviceServer.Start();
        }

        /// <summary>
        /// Stops the server without clearing the field, so a later insert reuses the same object.
        /// </summary>
        public static void UninitializeGPIBServer()
        {
            s_GPIBDeviceServer?.Stop();
        }
        #endregion
        #region Bluetooth

        /// <summary>
        /// When the adapter comes online, BLE advertising is set up; when it goes offline, the BLE
        /// server is stopped.
        /// </summary>
        [System.Runtime.Versioning.SupportedOSPlatform("Windows10.0.15086.0")]
        private static void Bluetooth_OnAdapterOnlineStatusChanged(Windows.Devices.Bluetooth.BluetoothAdapter adapter, bool isOnline)
        {
            if (isOnline)
            {
                LogHelper.Debug("isOnline=true");
                InitializeBluetoothServer();
            }
            else
            {
                LogHelper.Debug("isOnline=false");
                UninitializeBluetoothServer();
            }
        }

        /// <summary>
        /// Handles the radio being switched on or off the same way as the adapter status.
        /// </summary>
        [System.Runtime.Versioning.SupportedOSPlatform("Windows10.0.15086.0")]
        private static void Bluetooth_OnRadioStateChanged(Windows.Devices.Radios.Radio radio, bool isOn)
        {
            if (isOn)
            {
                LogHelper.Debug("isOnline=true");
                InitializeBluetoothServer();
            }
            else
            {
                LogHelper.Debug("isOnline=false");
                UninitializeBluetoothServer();
            }
        }
        /// <summary>
        /// The BLEServer is created once, even while Bluetooth is offline, so SetProtocol can reach
        /// it. Advertising starts only when the adapter is online, product info is returned and the
        /// radio is on.
        /// </summary>
        [System.Runtime.Versioning.SupportedOSPlatform("Windows10.0.15086.0")]
        public static void InitializeBluetoothServer()
        {
            LogHelper.Debug("InitializeBluetoothServer Start........");
            if (s_BleServer == null)
            {
                LogHelper.Debug("new BLEServer()");
                s_BleServer = new BLEServer(null);
                s_BleServer.Protocol = s_CurrentProtocol;
            }


            if (!Bluetooth.IsOnline) return;

            string bleName = string.Empty;
            string productId = "P25x";
            NngComm.BusinessModel.SysData.NngProductInfo info = API.SystemAPI.GetProductInfo();
            if (info != null)
            {
                productId = info.Host.ProductID;

                bleName = ConvertBLEName(info.Host.Model, info.Host.SN);

                if (Bluetooth.UsbBluetoothDevice != null && !string.IsNullOrEmpty(bleName))
                {
                    // The adapter is renamed only when its current local name differs, ignoring
                    // case.
                    if (!string.Equals(bleName, Bluetooth.UsbBluetoothDevice.LocalName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        Bluetooth.UsbBluetoothDevice.SetLoacalName(bleName);

                    }
                }
                if (Bluetooth.Radio != null && Bluetooth.Radio.State == Windows.Devices.Radios.RadioState.On)
                {
                    // A running advertisement is stopped first so Start advertises again with the
                    // current product ID.
                    if (s_BleServer.IsStartAdvertising)
                        s_BleServer.Stop();
                    s_BleServer?.Start(productId);
                }
            }
        }
        /// <summary>
        /// Keeps the last six characters of the trimmed model and the last four of the trimmed
        /// serial number. For example, model "ABCDEFGH" and sn "123456" give "CDEFGH3456". Null
        /// values count as empty, so two nulls give "", which skips the rename.
        /// </summary>
        private static string ConvertBLEName(string model, string sn)
        {
            model = model?.Trim() ?? string.Empty;
            sn = sn?.Trim() ?? string.Empty;
            if (model.Length > 6)
            {
                model = model.Substring(model.Length - 6, 6);
            }
            if (sn.Length > 4)
            {
                sn = sn.Substring(sn.Length - 4, 4);
            }
            return model + sn;
        }

        [System.Runtime.Versioning.SupportedOSPlatform("Windows10.0.15086.0")]
        public static void UninitializeBluetoothServer()
        {
            s_BleServer?.Stop();
        }
        #endregion

        /// <summary>
        /// Stores the protocol for servers created later and assigns it to every 8000-port, serial,
        /// GPIB and BLE server already created, including stopped ones; the port-8008 pair is not
        /// touched.
        /// </summary>
        public static void SetProtocol(IProtocol protocol)
        {
            s_CurrentProtocol = protocol;
            if (s_TcpServer != null)
                s_TcpServer.Protocol = protocol;

            if (s_UdpServer != null)
                s_UdpServer.Protocol = protocol;

            if (s_SerialServer != null)
                s_SerialServer.Protocol = protocol;

            if (s_GPIBDeviceServer != null)
                s_GPIBDeviceServer.Protocol = protocol;

            if (s_BleServer != null)
                s_BleServer.Protocol = protocol;
        }

        /// <summary>
        /// Does the same as SetProtocol, but only for the port-8008 UDP and TCP pair.
        /// </summary>
        public static void SetLongTermInstruction(IProtocol protocol)
        {
            s_LongTermProtocol = protocol;
            if (s_UdpServer_LongTermInstruction != null)
                s_UdpServer_LongTermInstruction.Protocol = protocol;

            if (s_TcpServer_LongTermInstruction != null)
                s_TcpServer_LongTermInstruction.Protocol = protocol;
        }



        #region ForWardIXVOTRAInfo
        /// <summary>
        /// Returns the text received until endMark appears, or until outtime milliseconds pass
        /// without new data. Returns an empty string if the port is not open or any exception
        /// occurs.
        /// </summary>
        public static string SerialSendCommand(string command, string endMark, int outtime)
        {
            try
            {
                lock (lockSerialSend)
                {
                    // The first call opens the port with the RS232 settings from the API and
                    // subscribes so later changes apply to it. If opening fails, the port is
                    // disposed and the exception reaches the outer catch, which returns empty; the
                    // next call tries again.
                    if (_ForWardSP == null)
                    {
                        var rs232 = API.CommunicationAPI.GetRS232();
                        var sp = new SerialPort("COM1", rs232.BaudRate, rs232.COMParity, rs232.DataBits, rs232.COMStopBits);
                        try
                        {
                            sp.Open();
                        }
                        catch
                        {
                            sp.Dispose();
                            throw;
                        }
                        _ForWardSP = sp;
                        API.CommunicationAPI.UpdateRS232Event -= FowWardSP_UpdateRS232Event;
                        API.CommunicationAPI.UpdateRS232Event += FowWardSP_UpdateRS232Event;
                    }
                    if (_ForWardSP?.IsOpen != true)
                    {
                        return string.Empty;
                    }
                    // The polling loop runs on a pool thread, but .Result blocks the caller while
                    // it still holds the lock.
                    return Task.Run(() =>
                    {
                        string recv = string.Empty;
                        // Discards stale input so the reply contains only data received after this
                        // write.
                        _ForWardSP.DiscardInBuffer();
                        _ForWardSP.Write(command);
                        long currTimes = Environment.TickCount64;
                        while (true)
                        {
                            // Polls every 20 ms. With outtime 500 and a reply arriving in two
                            // chunks 100 ms apart, the loop ends about 500 ms after the last chunk
                            // unless endMark was seen.
                            Thread.Sleep(20);
                            string chunk = _ForWardSP?.ReadExisting();
                            if (!string.IsNullOrEmpty(chunk))
                            {
                                // Each new chunk restarts the timeout, so outtime measures silence
                                // rather than total time.
                                currTimes = Environment.TickCount64;
                                recv += chunk ?? string.Empty;
                                // The whole accumulated text is searched, so an endMark split
                                // across two chunks is still found.
                                if (recv.Contains(endMark))
                                {
                                    break;
                                }
                            }
                            if (Environment.TickCount64 - currTimes > outtime)
                            {
                                break;
                            }
                        }
                        return recv;
                    }).Result ?? string.Empty;
                }


            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Detaches the settings handler and closes the forwarding port; the next SerialSendCommand
        /// opens it again.
        /// </summary>
        public static void ForWardSPDispose()
        {
            API.CommunicationAPI.UpdateRS232Event -= FowWardSP_UpdateRS232Event;
            if (_ForWardSP != null)
            {
                _ForWardSP?.Close();
                _ForWardSP?.Dispose();
                _ForWardSP = null;
            }
        }

        /// <summary>
        /// Applies new line settings to the forwarding port if it exists; isSave is ignored here.
        /// </summary>
        private static void FowWardSP_UpdateRS232Event(int baudRate, int databits, StopBits stopBits, Parity parity, bool isSave = true)
        {
            if (_ForWardSP != null)
            {
                _ForWardSP.BaudRate = baudRate;
                _ForWardSP.DataBits = databits;
                _ForWardSP.StopBits = stopBits;
                _ForWardSP.Parity = parity;
            }

        }
        #endregion
    }
}
