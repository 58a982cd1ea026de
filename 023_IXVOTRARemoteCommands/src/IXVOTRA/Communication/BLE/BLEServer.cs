/*
 * Runs a BLE GATT peripheral that carries command traffic. Start creates and initializes the GATT
 * server once, then advertises and hooks the read and write characteristics. Writes accumulate in
 * _ReceivedBuffer and are handed to the protocol's OnReceive together with the byte count held
 * before the write. Replies come back through the XBleClient's SendResponse callback. They are
 * either notified to subscribers or queued in _ReadBuffer for the next read. After Stop, calling
 * Start again resumes advertising on the existing server.
 */
using System.Text;
using IXVOTRA.Communication.Bluetooth;
using Obdalio.Comm.Server;
using Obdalio.Windows.Devices.Bluetooths.Gatt;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;
using BT = Obdalio.Windows.Devices.Bluetooths.Bluetooth;

namespace IXVOTRA.Communication.BLE
{
    /// <summary>
    /// SCPI over BLE on the GATT server of Obdalio.Windows.Devices.Bluetooths: advertises the product id,
    /// the broadcast MAC and BroadFlag (the bind-verify flag); writes go to the protocol, replies go out
    /// as a notify to the first subscriber or wait for the next read (as the older BLEServer in 020).
    /// </summary>
    public class BLEServer
    {
        /// <summary>The test company id that 005 names for a closed network (also the older server's).</summary>
        const ushort CompanyId = 0xFFFE;

        /// <summary>
        /// Static, so one flag is shared by every instance and read at each Start.
        /// </summary>
        public static byte BroadFlag { get; set; }
        public IProtocol Protocol { get; set; }
        public GATTServer GattServer { get; private set; }
        public bool IsStartAdvertising => GattServer?.IsStartAdvertising == true;

        readonly XBleClient _Client;
        readonly List<byte> _ReadBuffer = new List<byte>();
        /// <summary>
        /// Keeps every byte written so far; the previous count tells OnReceive where the new data
        /// begins.
        /// </summary>
        readonly List<byte> _ReceivedBuffer = new List<byte>();

        public BLEServer(IProtocol protocol)
        {
            Protocol = protocol;
            // The client's identity string is empty; its only link back here is SendResponse.
            _Client = new XBleClient(string.Empty, SendResponse);
        }

        public void Start(string productId)
        {
            if (GattServer == null)
            {
                // Passes whether the default adapter supports the peripheral role; with no adapter
                // the value is false.
                GattServer = new GATTServer(BT.DefaultAdpater?.IsPeripheralRoleSupported == true);
                // Blocks until initialization completes so the characteristics exist before they
                // are hooked below.
                GattServer.Initialize().Wait();
            }
            // A null product id advertises an empty payload.
            GattServer.StartAdvertising(CompanyId, Encoding.ASCII.GetBytes(productId ?? string.Empty), BT.BroadcastMACAddress, BroadFlag);
            if (GattServer.ReadCharacteristic != null)
            {
                // Removing before adding keeps a single handler when Start runs more than once.
                GattServer.ReadCharacteristic.ReadRequested -= ReadRequested;
                GattServer.ReadCharacteristic.ReadRequested += ReadRequested;
            }
            if (GattServer.WriteCharacteristic != null)
            {
                GattServer.WriteCharacteristic.WriteRequested -= WriteRequested;
                GattServer.WriteCharacteristic.WriteRequested += WriteRequested;
            }
        }

        public void Stop() => GattServer?.StopAdvertising();

        void SendResponse(byte[] buffer, int offset, int length)
        {
            // A slice past the buffer's end is dropped. Example: length 10, offset 4, count 8
            // needs 12 bytes, so nothing is sent.
            if (GattServer?.ReadCharacteristic is GattLocalCharacteristic sender && buffer.Length >= offset + length)
            {
                var data = new byte[length];
                Array.Copy(buffer, offset, data, 0, length);
                // With any subscriber the slice is notified at once; only when none are subscribed
                // is it queued for a read.
                if (sender.SubscribedClients.Count > 0)
                {
                    var writer = new DataWriter();
                    writer.WriteBytes(data);
                    sender.NotifyValueAsync(writer.DetachBuffer());
                }
                else
                    lock (_ReadBuffer) _ReadBuffer.AddRange(data);
            }
        }

        async void ReadRequested(GattLocalCharacteristic sender, GattReadRequestedEventArgs args)
        {
            // The deferral keeps the request open across the await.
            using (args.GetDeferral())
            {
                var request = await args.GetRequestAsync();
                // Responds only when bytes are queued; the whole queue goes out as one value and
                // is cleared under the same lock SendResponse takes.
                if (request != null)
                lock (_ReadBuffer)
                if (_ReadBuffer.Count > 0)
                {
                    var writer = new DataWriter();
                    writer.WriteBytes(_ReadBuffer.ToArray());
                    request.RespondWithValue(writer.DetachBuffer());
                    _ReadBuffer.Clear();
                }
            }
        }

        async void WriteRequested(GattLocalCharacteristic sender, GattWriteRequestedEventArgs args)
        {
            using (args.GetDeferral())
            {
                var request = await args.GetRequestAsync();
                if (request == null) return;
                byte[] data = new byte[request.Value.Length];
                using (var reader = DataReader.FromBuffer(request.Value))
                    reader.ReadBytes(data);
                if (data.Length > 0 && Protocol is IProtocol p)
                {
                    int prevCnt = _ReceivedBuffer.Count;
                    _ReceivedBuffer.AddRange(data);
                    // When the protocol has no Dispatcher, the ?. skips the whole call, OnReceive
                    // included, though the bytes stay buffered.
                    p.Dispatcher?.Invoke(p.OnReceive(_Client, _ReceivedBuffer, prevCnt));
                }
                // Only write-with-response requests get an acknowledgement.
                if (request.Option == GattWriteOption.WriteWithResponse)
                    request.Respond();
            }
        }
    }
}
