/*
 * Turns the PC into a Bluetooth LE peripheral: it builds one GATT service with read, write and
 * notify characteristics, then advertises manufacturer-specific data through a
 * BluetoothLEAdvertisementPublisher and the service itself through the GattServiceProvider.
 * Initialize must return true before StartAdvertising for the service to be advertised, because
 * StartServiceAdvertising skips when ServiceProvider is null, while the manufacturer data is still
 * published. IsStartAdvertising pairs start and stop calls, so repeated starts are ignored until
 * StopAdvertising runs. The event handlers only write debug output about advertisement status,
 * subscribers and PDU size.
 */
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using System.Globalization;
using System.Runtime.Versioning;
using Windows.Storage.Streams;

namespace Obdalio.Windows.Devices.Bluetooths.Gatt {
  /// <summary>
  /// 蓝牙低能耗广告
  /// https://github.com/Azure-Samples/Windows-universal-samples/tree/master/Samples/BluetoothGattServer/cs
  /// https://learn.microsoft.com/zh-cn/windows/uwp/devices-sensors/gatt-server
  /// </summary>
  [SupportedOSPlatform("windows10.0.15063.0")]
  public class GATTServer {
    /// <summary>
    /// Reads the publisher's live status on each access rather than a cached value.
    /// </summary>
    public BluetoothLEAdvertisementPublisherStatus PublisherStatus {
      get => Publisher.Status;
    }

    public BluetoothError Error { get; private set; }

    public GattServiceProvider? ServiceProvider { get; private set; }

    /// <summary>
    /// Passed as IsConnectable when service advertising starts, so false makes the service
    /// discoverable but not connectable.
    /// </summary>
    public bool IsPeripheralRoleSupport { get; private set; }

    public GattLocalCharacteristic? ReadCharacteristic { get; private set; }

    public GattLocalCharacteristic? WriteCharacteristic { get; private set; }

    public GattLocalCharacteristic? NotifyCharacteristic { get; private set; }

    /// <summary>
    /// One publisher is reused across start and stop cycles, and its manufacturer data is cleared
    /// and rebuilt on each start.
    /// </summary>
    public BluetoothLEAdvertisementPublisher Publisher { get; private set; } = new();

    public bool IsStartAdvertising { get; private set; } = false;

    public GATTServer(bool isPeripheralRoleSupport) {
      IsPeripheralRoleSupport = isPeripheralRoleSupport;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public async Task<bool> Initialize() {
      // Returns false as soon as the provider or any characteristic fails, and the characteristics
      // created before the failure stay assigned.
      return await InitServiceProviderAsync();
    }

    /// <summary>
    /// 开始广播
    /// </summary>
    public void StartAdvertising(ushort companyId, byte[]? productCodes, string? macAddress, byte flag) {
      // Payload layout is 4 product-code bytes, 6 MAC bytes and 1 flag byte, 11 bytes in all.
      List<byte> advData = new List<byte>();

      // A null product code becomes four zero bytes.
      productCodes ??= new byte[4];

      //复制productcode为4字节的byte数组
      if (productCodes.Length != 4) {
        // Shorter arrays are zero-padded and longer ones truncated, so {0x01, 0x02} becomes 01 02
        // 00 00 and a six-byte array keeps its first four bytes.
        byte[] temp = productCodes;
        productCodes = new byte[4];
        Array.Copy(temp, productCodes, Math.Min(temp.Length, productCodes.Length));
      }

      advData.AddRange(productCodes);

      // Colons and dashes are stripped before the hex parse, so "AA:BB:CC:DD:EE:FF" gives
      // 0xAABBCCDDEEFF, while null, empty or non-hex input falls back to 0xFFFFFFFFFFFF.
      if (!ulong.TryParse(macAddress?.Replace(":", "")?.Replace("-", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ulong _macAddress)) {
        _macAddress = 0xFFFFFFFFFFFF;
      }

      // BitConverter uses machine byte order: on a little-endian machine the example yields FF EE
      // DD CC BB AA 00 00, so the bytes removed next are the two high zero bytes and the MAC
      // appears reversed in the payload.
      advData.AddRange(BitConverter.GetBytes(_macAddress));
      advData.RemoveRange(advData.Count - 2, 2);   //移除8字节mac的后2字节
      advData.Add(flag);

      // If advertising is already running, this payload is discarded by the guard in the overload.
      StartAdvertising(companyId, advData.ToArray());
    }

    /// <summary>
    /// 开始广播
    /// </summary>
    /// <param name="companyId">公司ID</param>
    /// <param name="mfcData">广播数据</param>
    public void StartAdvertising(ushort companyId, byte[] mfcData) {
      // While advertising, calls do nothing, so new data takes effect only after StopAdvertising.
      if (false == IsStartAdvertising) {
        try {
          // BT_Code: Start Bluetooth advertising
          SetAdvertisementData(Publisher, companyId, mfcData);
          Publisher.Start();

          StartServiceAdvertising();

          IsStartAdvertising = true;
        }
        catch (Exception ex) {
          // Any exception is only written to debug output and swallowed, leaving
          // IsStartAdvertising false and giving the caller no error.
          System.Diagnostics.Debug.WriteLine(ex.Message);
        }        
      }
    }

    /// <summary>
    /// 结束广播
    /// </summary>
    public void StopAdvertising() {
      // Stops the service advertising before the publisher, and does nothing when nothing was
      // started.
      if (IsStartAdvertising) {
        StopServiceAdvertising();

        Publisher.Stop();

        IsStartAdvertising = false;
      }
    }

    /// <summary>
    /// 设置广播数据
    /// </summary>
    private static void SetAdvertisementData(BluetoothLEAdvertisementPublisher publisher, ushort companyId, byte[] mfcData) {
      // BT_Code: A Bluetooth LE advertisement may optionally contain a flags field in the advertisement packet.
      // If this field is not set, it is assumed that the discoverability is set to BluetoothLEAdvertisementFlags.GeneralDiscoverableMode
      // and that BR/EDR is not supported.

      // BT_Code: The Manufacturer Specific Data Section of the advertisement packet must contain
      // a valid Company ID.  0xFFFE is reserved for company identifier for
      // tests.  See: https://www.bluetooth.org/en-us/specification/assigned-numbers/
      // Note that you should only leave the default value of 0xFFFE if your
      // device will only operate in a closed network of devices where you
      // manage the BLE configuration of all devices.

      publisher.Advertisement.ManufacturerData.Clear();

      // With null or empty data the advertisement carries no manufacturer section, because the
      // list was already cleared.
      if (mfcData != null && mfcData.Length > 0) {
        BluetoothLEManufacturerData manufacturerData = new BluetoothLEManufacturerData {
          CompanyId = companyId
        };

        // The writer copies the bytes into an IBuffer, and DetachBuffer hands that buffer over as
        // the manufacturer payload.
        DataWriter writer = new DataWriter();
        writer.WriteBytes(mfcData);

        manufacturerData.Data = writer.DetachBuffer();

        publisher.Advertisement.ManufacturerData.Add(manufacturerData);
      }
    }

    /// <summary>
    /// 初始化服务
    /// </summary>
    private async Task<bool> InitServiceProviderAsync() {
      bool isSuccessful;

      // FromShortId places 0x1901 into the Bluetooth base UUID, giving
      // 00001901-0000-1000-8000-00805F9B34FB rather than CommunicationServiceUuid.
      Guid serviceUuid = BluetoothUuidHelper.FromShortId(ServerConfiguration.CommunicationServiceShortId);
      GattServiceProviderResult serviceProviderResult = await GattServiceProvider.CreateAsync(serviceUuid);

      if (serviceProviderResult.Error == BluetoothError.Success) {
        ServiceProvider = serviceProviderResult.ServiceProvider;
      } else {
        ServiceProvider = null;
        System.Diagnostics.Debug.WriteLine($"Could not create service provider: {serviceProviderResult.Error}");
        return false;
      }

      // Characteristics are created in the order read, write, notify, and the first failure
      // returns without attempting the rest.
      GattLocalCharacteristicResult readResult = await ServiceProvider.Service.CreateCharacteristicAsync(
        ServerConfiguration.CommReadCharacteristicUuid,
        ServerConfiguration.GattReadParameters
      );

      if (readResult.Error == BluetoothError.Success) {
        ReadCharacteristic = readResult.Characteristic;
      } else {
        ReadCharacteristic = null;
        System.Diagnostics.Debug.WriteLine($"Could not create read characteristic: {readResult.Error}");
        return false;
      }

      GattLocalCharacteristicResult writeResult = await ServiceProvider.Service.CreateCharacteristicAsync(
        ServerConfiguration.CommWriteCharacteristicUuid,
        ServerConfiguration.GattWriteParameters
      );

      if (writeResult.Error == BluetoothError.Success) {
        WriteCharacteristic = writeResult.Characteristic;
      } else {
        WriteCharacteristic = null;
        System.Diagnostics.Debug.WriteLine($"Could not create write characteristic: {writeResult.Error}");
        return false;
      }

      GattLocalCharacteristicResult notifyResult = await ServiceProvider.Service.CreateCharacteristicAsync(
        ServerConfiguration.CommNotifyCharacteristicUuid,
        ServerConfiguration.GattNotifyParameters
      );

      if (notifyResult.Error == BluetoothError.Success) {
        NotifyCharacteristic = notifyResult.Characteristic;
      } else {
        NotifyCharacteristic = null;
        System.Diagnostics.Debug.WriteLine($"Could not create notify characteristic: {notifyResult.Error}");
        return false;
      }

      // The subscription handler is attached only once all three characteristics exist.
      NotifyCharacteristic.SubscribedClientsChanged += NotifyCharacteristic_SubscribedClientsChanged;

      isSuccessful = true;

      return isSuccessful;
    }

    /// <summary>
    /// Does nothing silently when Initialize has not produced a provider.
    /// </summary>
    private void StartServiceAdvertising() {
      if (ServiceProvider != null) {
        GattServiceProviderAdvertisingParameters advParameters = new GattServiceProviderAdvertisingParameters {
          IsConnectable = IsPeripheralRoleSupport,
          IsDiscoverable = true
        };

        // BT_Code: AdvertisementStatusChanged
        // Not strictly necessary, but useful for debugging.
        ServiceProvider.AdvertisementStatusChanged -= ServiceProvider_AdvertisementStatusChanged;
        // Removing the handler before adding it keeps a single registration across repeated
        // starts.
        ServiceProvider.AdvertisementStatusChanged += ServiceProvider_AdvertisementStatusChanged;

        ServiceProvider.StartAdvertising(advParameters);
      }      
    }

    private void StopServiceAdvertising() {
      if (ServiceProvider != null) {
        // BT_Code: AdvertisementStatusChanged
        // Not strictly necessary, but useful for debugging.
        ServiceProvider.AdvertisementStatusChanged -= ServiceProvider_AdvertisementStatusChanged;

        // BT_Code: Stopping the service provider's advertising. 
        ServiceProvider.StopAdvertising();
      }      
    }

    private void ServiceProvider_AdvertisementStatusChanged(GattServiceProvider sender,
                                                    GattServiceProviderAdvertisementStatusChangedEventArgs args) {
      System.Diagnostics.Debug.WriteLine($"New Advertisement Status: {sender.AdvertisementStatus}");
    }

    /// <summary>
    /// Runs on every subscription change and walks all current subscribers, and remove-then-add
    /// keeps one PDU handler per session; device lookups are awaited one after another, and a null
    /// result skips that subscriber.
    /// </summary>
    private async void NotifyCharacteristic_SubscribedClientsChanged(GattLocalCharacteristic sender, object args) {
      System.Diagnostics.Debug.WriteLine($"New device subscribed. New subscribed count: {sender.SubscribedClients.Count}");

      foreach (var item in sender.SubscribedClients) {
        item.Session.MaxPduSizeChanged -= Session_MaxPduSizeChanged;
        item.Session.MaxPduSizeChanged += Session_MaxPduSizeChanged;

        string deviceId = item.Session.DeviceId.Id;

        BluetoothLEDevice bluetoothLeDevice = await BluetoothLEDevice.FromIdAsync(deviceId);
        if (bluetoothLeDevice == null) {
          continue;
        }

        // The 64-bit Bluetooth address is cast to long and printed as lowercase hex without
        // separators.
        System.Diagnostics.Debug.WriteLine(bluetoothLeDevice.Name + $", {deviceId}, {Convert.ToString((long)bluetoothLeDevice.BluetoothAddress, 16)}, {bluetoothLeDevice.ConnectionStatus}");
      }
    }

    private void Session_MaxPduSizeChanged(GattSession sender, object args) {
      // Fires per session whenever the negotiated maximum PDU size changes.
      System.Diagnostics.Debug.WriteLine("MaxPduSize: " + sender.MaxPduSize.ToString());
    }
  }
}
