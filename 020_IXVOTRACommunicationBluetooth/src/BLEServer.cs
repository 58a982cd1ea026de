/*
 * Connects a USB Bluetooth adapter's GATT server to a pluggable protocol handler. The constructor
 * subscribes to USB insert and remove events, takes any adapter already attached, and builds an
 * XBleClient whose sends are routed back into SendResponse. Start begins advertising and hooks the
 * read and write characteristic handlers. Bytes written by a central pile up in _ReceivedBuffer
 * and go to Protocol.OnReceive, whose requests are passed to the dispatcher. Replies are notified
 * to the first subscribed client, or queued in _ReadBuffer under syncObj until a read request
 * drains them.
 */
using IXVOTRA.Platform;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Windows.Foundation;
using Windows.Storage.Streams;
using Obdalio.Comm.Client;
using Obdalio.OS.USB;
using Obdalio.Windows.Devices.Bluetooth;
using Obdalio.Windows.Devices.Bluetooth.Gatt;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Obdalio.Comm.Server;

namespace IXVOTRA.Communication.Bluetooth
{
    public class BLEServer
    {
        /// <summary>
        /// Parses incoming bytes; while it is null, written data still accumulates in
        /// _ReceivedBuffer but is never handed on.
        /// </summary>
        public IProtocol? Protocol { get; set; }
        public GATTServer? GattServer { get; private set; } = null;
        public UsbBluetoothDevice? BluetoothDevice { get; private set; } = null;

        /// <summary>
        /// Returns an empty string when no adapter is present; Client copies this value once in the
        /// constructor and does not follow later adapter changes.
        /// </summary>
        public string LocalName
        {
            get
            {
                if (BluetoothDevice != null)
                    return BluetoothDevice.LocalName;
                return string.Empty;
            }
        }

        /// <summary>
        /// Holds reply bytes produced while no client was subscribed; every access takes syncObj.
        /// </summary>
        List<byte> _ReadBuffer = new List<byte>();
        private XBleClient Client { get; set; }

        public event Action<bool>? OnBluetoothDeviceOnlineStatusChanged = null;

        object syncObj = new object();

        public BLEServer(IProtocol protocol)
        {
            Protocol = protocol;
            // Removing before adding keeps a handler from being attached twice to the shared
            // watcher instance.
            UsbDeviceWatcher.Instance.OnUsbDeviceInserted -= UsbWatcher_OnUsbDeviceInserted;
            UsbDeviceWatcher.Instance.OnUsbDeviceInserted += UsbWatcher_OnUsbDeviceInserted;
            UsbDeviceWatcher.Instance.OnUsbDeviceRemoved -= UsbWatcher_OnUsbDeviceRemoved;
            UsbDeviceWatcher.Instance.OnUsbDeviceRemoved += UsbWatcher_OnUsbDeviceRemoved;

            // May be null here, in which case a later insertion event supplies the adapter.
            BluetoothDevice = UsbBluetoothDevice.GetAttachedBluetoothDeviceByDescr();
            // Passing SendResponse as the send callback makes protocol replies written to Client
            // go out over GATT.
            Client = new XBleClient(LocalName, SendResponse);
            // Must precede InitializeGattServer, which checks IsAssemblyLoaded before creating the
            // server.
            PlatformManager.LoadExternalAssemblies();
            InitializeGattServer();
        }

        /// <summary>
        /// The server is created at most once; on re-insertion the adapter is renamed again but the
        /// existing GattServer is kept.
        /// </summary>
        private void InitializeGattServer()
        {
            if (BluetoothDevice != null)
            {
                BluetoothDevice.SetLoacalName("ConST860-001");   
            }

            // Stays false when there is no default adapter.
            bool isPeripheralRoleSupported = false;
            if (Obdalio.Windows.Devices.Bluetooth.Bluetooth.DefaultAdpater != null)
                isPeripheralRoleSupported = Obdalio.Windows.Devices.Bluetooth.Bluetooth.DefaultAdpater.IsPeripheralRoleSupported;

            if (PlatformManager.IsAssemblyLoaded("Microsoft.Windows.SDK.NET"))
            {
                if (GattServer == null)
                {
                    GattServer = new GATTServer(isPeripheralRoleSupported);
                    GattServer.Initialize();
                }
            }
        }

        /// <summary>
        /// Only the adapter currently in use counts; listeners hear it is offline before
        /// advertising stops.
        /// </summary>
        private void UsbWatcher_OnUsbDeviceRemoved(object? sender, UsbDeviceWatcher.UsbDeviceStatusChangedEventArgs e)
        {
            if (BluetoothDevice != null && BluetoothDevice.DeviceId == e.DeviceID)
            {
                BluetoothDevice = null;
                TriggerOnBluetoothDeviceOnlineStatusChanged(false);
                Stop();
            }
        }

        /// <summary>
        /// Any inserted device that resolves to a Bluetooth adapter replaces the current one, then
        /// initialization and Start run again.
        /// </summary>
        private void UsbWatcher_OnUsbDeviceInserted(object? sender, UsbDeviceWatcher.UsbDeviceStatusChangedEventArgs e)
        {
            var bluetoothDevice = UsbBluetoothDevice.GetAttachedBluetoothDeviceByDeviceID(e.DeviceID);
            if (bluetoothDevice != null)
            {
                BluetoothDevice = bluetoothDevice;
                TriggerOnBluetoothDeviceOnlineStatusChanged(true);
                InitializeGattServer();
                this.Start();
            }
        }

        private void TriggerOnBluetoothDeviceOnlineStatusChanged(bool isOnline)
        {
            if (OnBluetoothDeviceOnlineStatusChanged != null)
            {
                OnBluetoothDeviceOnlineStatusChanged(isOnline);
            }
        }

        /// <summary>
        /// Does nothing without a server or while already advertising; the -= before += also
        /// prevents duplicate handlers.
        /// </summary>
        public void Start()
        {
            if (GattServer != null && !GattServer.IsStartAdvertising)
            {
                // BitConverter uses machine byte order, so on a little-endian machine the
                // advertised bytes are 0x34, 0x12.
                UInt16 port = 0x1234;
                byte[] portBytes = BitConverter.GetBytes(port);
                GattServer.StartAdvertising(portBytes);

                if (GattServer.ReadCharacteristic != null)
                {
                    GattServer.ReadCharacteristic.ReadRequested -= ReadCharacteristic_ReadRequested;
                    GattServer.ReadCharacteristic.ReadRequested += ReadCharacteristic_ReadRequested;
                }

                if (GattServer.WriteCharacteristic != null)
                {
                    GattServer.WriteCharacteristic.WriteRequested -= WriteCharacteristic_WriteRequested;
                    GattServer.WriteCharacteristic.WriteRequested += WriteCharacteristic_WriteRequested;
                }
            }
        }

        /// <summary>
        /// Handlers stay attached, so a later Start reuses them.
        /// </summary>
        public void Stop()
        {
            if (GattServer != null && GattServer.IsStartAdvertising)
                GattServer.StopAdvertising();
        }

        /// <summary>
        /// Requests whose range overruns the buffer are dropped silently: with a 10-byte buffer,
        /// offset 4 and length 6 pass, length 7 does not.
        /// </summary>
        public void SendResponse(byte[] buffer, int offset, int length)
        {
            if (GattServer.ReadCharacteristic is GattLocalCharacteristic sender && buffer.Length >= (offset+length))
            {
                Span<byte> data = buffer.AsSpan(offset, length);

                // Only the first subscriber is notified, and the notification task is not awaited.
                if (sender.SubscribedClients.Count > 0)
                {
                    GattSubscribedClient subscribedClient = sender.SubscribedClients[0];
                    UInt16 maxNotificationSize = subscribedClient.Session.MaxPduSize;

                    var notifyDataWriter = new DataWriter();
                    notifyDataWriter.WriteBytes(data.ToArray());
                    sender.NotifyValueAsync(notifyDataWriter.DetachBuffer());
                }
                else
                {
                    // ToArray copies the slice, so later changes to the caller's buffer do not
                    // alter the queue.
                    var queued = data.ToArray();
                    lock (syncObj)
                    {
                        _ReadBuffer.AddRange(queued);
                    }
                }
            }
        }

        /// <summary>
        /// The deferral is held until the response is sent; the whole queue goes out in one reply
        /// and is then cleared, and when the queue is empty no value is returned.
        /// </summary>
        private async void ReadCharacteristic_ReadRequested(
           GattLocalCharacteristic sender,
           GattReadRequestedEventArgs args)
        {
            using (var deferral = args.GetDeferral())
            {
                var request = await args.GetRequestAsync();
                if (request != null)
                {
                    // The lock covers the entire if block, including the clear after responding.
                    lock (syncObj)
                    if (this._ReadBuffer.Count > 0)
                    {
                        var data = this._ReadBuffer.ToArray();
                        var writer = new DataWriter();
                        writer.WriteBytes(data);
                        request.RespondWithValue(writer.DetachBuffer());
                        this._ReadBuffer.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the written value, logs it as UTF-8 with its offset, feeds it to the protocol,
        /// and acknowledges only writes that ask for a response.
        /// </summary>
        private async void WriteCharacteristic_WriteRequested(
           GattLocalCharacteristic sender,
           GattWriteRequestedEventArgs args)
        {
            using (var deferral = args.GetDeferral())
            {
                var request = await args.GetRequestAsync();
                if (request != null)
                {
                    byte[] data = new byte[request.Value.Length];
                    using (var reader = DataReader.FromBuffer(request.Value))
                    {
                        reader.ReadBytes(data);

                        Debug.WriteLine(request.Offset.ToString() + ": " + Encoding.UTF8.GetString(data));
                        OnDataReceived(data);
                    }

                    if (request.Option == GattWriteOption.WriteWithResponse)
                    {
                        request.Respond();
                    }
                }
            }
        }

        /// <summary>
        /// Grows across writes and nothing here removes bytes; with 5 bytes held and 3 arriving,
        /// OnReceive gets an 8-byte list with prevCnt 5.
        /// </summary>
        List<byte> _ReceivedBuffer = new List<byte>();
        private void OnDataReceived(byte[] rcvBytes)
        {
            if(rcvBytes != null && rcvBytes.Length > 0)
            {
                int prevCnt = _ReceivedBuffer.Count;

                _ReceivedBuffer.AddRange(rcvBytes);

                if (Protocol is IProtocol p)
                {
                    var requests = p.OnReceive(this.Client, this._ReceivedBuffer, prevCnt);
                    p.Dispatcher?.Invoke(requests);
                }
            }
            
        }
    }

    /// <summary>
    /// Presents the GATT link as an ICommClient: it always reports open and zero available, and its
    /// Receive methods return 0 because incoming data is pushed through OnDataReceived rather than
    /// read. All Send overloads end in the callback given at construction.
    /// </summary>
    public class XBleClient : ICommClient
    {
        public XBleClient(string localName, Action<byte[], int, int>? sendResponseFunc)
        {
            this.Name = localName;
            this.SendResponseFunc = sendResponseFunc;
        }

        #region ICommClient
        public Object Locker { get { return _Locker; } }

        public string Name { get; private set; } = String.Empty;
        public bool IsOpen => true;
        public int Available => 0;

        object _Locker = new Object();

        Action<byte[], int, int>? SendResponseFunc = null;

        public bool Connect() { return true; }
        public void DiscardInputBuffer() { }
        public void DiscardOutputBuffer() { }
        public void Disconnect() { }

        public int Receive(byte[] buffer) { return 0; }
        public int Receive(byte[] buffer, int size) { return 0; }
        public int Receive(byte[] buffer, int offset, int size) { return 0; }
        public int ReceiveByte() { return 0; }

        /// <summary>
        /// Without a callback, sends are discarded.
        /// </summary>
        void InternalSend(byte[] buffer, int offset, int length)
        {
            SendResponseFunc?.Invoke(buffer, offset, length);
        }
        public void Send(byte[] buffer)
        {
            InternalSend(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Sends the rest of the buffer: with a length of 10 and an offset of 3, it sends 7 bytes.
        /// </summary>
        public void Send(byte[] buffer, int offset)
        {
            InternalSend(buffer, offset, buffer.Length - offset);
        }

        public void Send(byte[] buffer, int offset, int size)
        {
            InternalSend(buffer, offset, size);
        }

        /// <summary>
        /// The string is encoded as UTF-8 before sending.
        /// </summary>
        public void Send(string str)
        {
            var sendBytes = Encoding.UTF8.GetBytes(str);
            Send(sendBytes);
        }
        #endregion
    }
}
