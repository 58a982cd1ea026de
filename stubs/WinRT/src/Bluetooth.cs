// Part of the WinRT stand-in (see Foundation.cs): called members only; no adapter, no radio.
using System;
using System.Collections.Generic;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Radios;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth
{
    public enum BluetoothConnectionStatus
    {
        Disconnected,
        Connected
    }

    public enum BluetoothError
    {
        Success,
        RadioNotAvailable
    }

    /// <summary>
    /// The machine has no Bluetooth adapter: GetDefaultAsync gives null.
    /// </summary>
    public sealed class BluetoothAdapter
    {
        BluetoothAdapter() { }

        public bool IsPeripheralRoleSupported => false;

        public static IAsyncOperation<BluetoothAdapter> GetDefaultAsync() => AsyncOperation<BluetoothAdapter>.Completed(null);

        public IAsyncOperation<Radio> GetRadioAsync() => AsyncOperation<Radio>.Completed(null);
    }

    public sealed class BluetoothDeviceId
    {
        BluetoothDeviceId() { }

        public string Id { get; } = string.Empty;
    }

    public sealed class BluetoothLEDevice
    {
        BluetoothLEDevice() { }

        public string Name { get; } = string.Empty;
        public ulong BluetoothAddress { get; }
        public BluetoothConnectionStatus ConnectionStatus { get; }

        /// <summary>
        /// A device query string for DeviceInformation.CreateWatcher.
        /// </summary>
        public static string GetDeviceSelectorFromConnectionStatus(BluetoothConnectionStatus connectionStatus) => "BluetoothLE:ConnectionStatus=" + connectionStatus;

        /// <summary>
        /// No device can be opened without an adapter: gives null.
        /// </summary>
        public static IAsyncOperation<BluetoothLEDevice> FromIdAsync(string deviceId) => AsyncOperation<BluetoothLEDevice>.Completed(null);
    }

    public static class BluetoothUuidHelper
    {
        /// <summary>
        /// The 16/32-bit id placed in the Bluetooth base UUID 0000xxxx-0000-1000-8000-00805F9B34FB.
        /// </summary>
        public static Guid FromShortId(uint shortId) => new Guid(shortId, 0x0000, 0x1000, 0x80, 0x00, 0x00, 0x80, 0x5F, 0x9B, 0x34, 0xFB);
    }
}

namespace Windows.Devices.Bluetooth.Advertisement
{
    public enum BluetoothLEAdvertisementPublisherStatus
    {
        Created,
        Waiting,
        Started,
        Stopping,
        Stopped,
        Aborted
    }

    public sealed class BluetoothLEManufacturerData
    {
        public ushort CompanyId { get; set; }
        public IBuffer Data { get; set; }
    }

    public sealed class BluetoothLEAdvertisement
    {
        public IList<BluetoothLEManufacturerData> ManufacturerData { get; } = new List<BluetoothLEManufacturerData>();
    }

    /// <summary>
    /// Without a radio a started publisher is aborted at once.
    /// </summary>
    public sealed class BluetoothLEAdvertisementPublisher
    {
        public BluetoothLEAdvertisement Advertisement { get; } = new BluetoothLEAdvertisement();
        public BluetoothLEAdvertisementPublisherStatus Status { get; private set; } = BluetoothLEAdvertisementPublisherStatus.Created;

        /// <summary>
        /// Sets Aborted at once; a Windows publisher moves through Waiting or Started and raises
        /// StatusChanged, which this stub lacks.
        /// </summary>
        public void Start() => Status = BluetoothLEAdvertisementPublisherStatus.Aborted;

        /// <summary>
        /// Sets Stopped directly; Windows passes through Stopping first.
        /// </summary>
        public void Stop() => Status = BluetoothLEAdvertisementPublisherStatus.Stopped;
    }
}

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    [Flags]
    public enum GattCharacteristicProperties : uint
    {
        None = 0,
        Read = 0x2,
        WriteWithoutResponse = 0x4,
        Write = 0x8,
        Notify = 0x10
    }

    public enum GattProtectionLevel
    {
        Plain
    }

    public enum GattWriteOption
    {
        WriteWithResponse,
        WriteWithoutResponse
    }

    public enum GattServiceProviderAdvertisementStatus
    {
        Created,
        Stopped,
        Started,
        Aborted
    }

    public sealed class GattLocalCharacteristicParameters
    {
        public GattCharacteristicProperties CharacteristicProperties { get; set; }
        public GattProtectionLevel WriteProtectionLevel { get; set; }
        public string UserDescription { get; set; }
    }

    public sealed class GattServiceProviderAdvertisingParameters
    {
        public bool IsConnectable { get; set; }
        public bool IsDiscoverable { get; set; }
    }

    public sealed class GattServiceProviderAdvertisementStatusChangedEventArgs
    {
        GattServiceProviderAdvertisementStatusChangedEventArgs() { }
    }

    public sealed class GattServiceProviderResult
    {
        internal GattServiceProviderResult(BluetoothError error) => Error = error;

        public BluetoothError Error { get; }
        public GattServiceProvider ServiceProvider => null;
    }

    /// <summary>
    /// A GATT service needs a radio: CreateAsync reports RadioNotAvailable, so no provider,
    /// service or characteristic is ever made.
    /// </summary>
    public sealed class GattServiceProvider
    {
        GattServiceProvider() { }

        public GattLocalService Service { get; }
        public GattServiceProviderAdvertisementStatus AdvertisementStatus { get; private set; }

        public event TypedEventHandler<GattServiceProvider, GattServiceProviderAdvertisementStatusChangedEventArgs> AdvertisementStatusChanged;

        public static IAsyncOperation<GattServiceProviderResult> CreateAsync(Guid serviceUuid)
            => AsyncOperation<GattServiceProviderResult>.Completed(new GattServiceProviderResult(BluetoothError.RadioNotAvailable));

        /// <summary>
        /// Sets Aborted without raising AdvertisementStatusChanged; Windows raises that event on
        /// each status change.
        /// </summary>
        public void StartAdvertising(GattServiceProviderAdvertisingParameters parameters) => AdvertisementStatus = GattServiceProviderAdvertisementStatus.Aborted;

        public void StopAdvertising() => AdvertisementStatus = GattServiceProviderAdvertisementStatus.Stopped;
    }

    public sealed class GattLocalCharacteristicResult
    {
        internal GattLocalCharacteristicResult(BluetoothError error) => Error = error;

        public BluetoothError Error { get; }
        public GattLocalCharacteristic Characteristic => null;
    }

    public sealed class GattLocalService
    {
        GattLocalService() { }

        public IAsyncOperation<GattLocalCharacteristicResult> CreateCharacteristicAsync(Guid characteristicUuid, GattLocalCharacteristicParameters parameters)
            => AsyncOperation<GattLocalCharacteristicResult>.Completed(new GattLocalCharacteristicResult(BluetoothError.RadioNotAvailable));
    }

    public sealed class GattLocalCharacteristic
    {
        GattLocalCharacteristic() { }

        public IReadOnlyList<GattSubscribedClient> SubscribedClients { get; } = new GattSubscribedClient[0];

        public event TypedEventHandler<GattLocalCharacteristic, object> SubscribedClientsChanged;
        public event TypedEventHandler<GattLocalCharacteristic, GattReadRequestedEventArgs> ReadRequested;
        public event TypedEventHandler<GattLocalCharacteristic, GattWriteRequestedEventArgs> WriteRequested;

        /// <summary>
        /// Completes with no result; Windows returns one notification result for each subscribed
        /// client.
        /// </summary>
        public IAsyncAction NotifyValueAsync(IBuffer value) => AsyncOperation<object>.Completed(null);
    }

    public sealed class GattSubscribedClient
    {
        GattSubscribedClient() { }

        public GattSession Session { get; }
    }

    public sealed class GattSession
    {
        GattSession() { }

        public ushort MaxPduSize { get; }
        public BluetoothDeviceId DeviceId { get; }

        public event TypedEventHandler<GattSession, object> MaxPduSizeChanged;
    }

    public sealed class GattReadRequest
    {
        GattReadRequest() { }

        /// <summary>
        /// Does nothing here; Windows sends the value to the reading client.
        /// </summary>
        public void RespondWithValue(IBuffer value) { }
    }

    public sealed class GattWriteRequest
    {
        GattWriteRequest() { }

        public IBuffer Value { get; }
        public uint Offset { get; }
        public GattWriteOption Option { get; }

        public void Respond() { }
    }

    public sealed class GattReadRequestedEventArgs
    {
        GattReadRequestedEventArgs() { }

        public Deferral GetDeferral() => new Deferral();

        public IAsyncOperation<GattReadRequest> GetRequestAsync() => AsyncOperation<GattReadRequest>.Completed(null);
    }

    public sealed class GattWriteRequestedEventArgs
    {
        GattWriteRequestedEventArgs() { }

        public Deferral GetDeferral() => new Deferral();

        public IAsyncOperation<GattWriteRequest> GetRequestAsync() => AsyncOperation<GattWriteRequest>.Completed(null);
    }
}
