// Part of the WinRT stand-in (see Foundation.cs): called members only; no adapter, no radio.
using System;
using System.Collections.Generic;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Networking.Connectivity;
using Windows.Security.Credentials;

namespace Windows.Devices.Enumeration
{
    public enum DeviceWatcherStatus
    {
        Created,
        Started,
        EnumerationCompleted,
        Stopping,
        Stopped,
        Aborted
    }

    public sealed class DeviceInformation
    {
        DeviceInformation() { }

        public string Id { get; } = string.Empty;
        public string Name { get; } = string.Empty;
        public bool IsEnabled { get; }

        /// <summary>
        /// The filter is ignored here, while Windows only reports devices that match it.
        /// </summary>
        public static DeviceWatcher CreateWatcher(string aqsFilter) => new DeviceWatcher();
    }

    public sealed class DeviceInformationUpdate
    {
        DeviceInformationUpdate() { }

        public string Id { get; } = string.Empty;
    }

    /// <summary>
    /// With no device to find, a started watcher completes its enumeration at once.
    /// </summary>
    public sealed class DeviceWatcher
    {
        internal DeviceWatcher() { }

        public DeviceWatcherStatus Status { get; private set; } = DeviceWatcherStatus.Created;

        public event TypedEventHandler<DeviceWatcher, DeviceInformation> Added;
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Updated;
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Removed;
        public event TypedEventHandler<DeviceWatcher, object> EnumerationCompleted;
        public event TypedEventHandler<DeviceWatcher, object> Stopped;

        /// <summary>
        /// Throws unless the watcher is new or stopped.
        /// </summary>
        public void Start()
        {
            if (Status != DeviceWatcherStatus.Created && Status != DeviceWatcherStatus.Stopped && Status != DeviceWatcherStatus.Aborted)
                throw new InvalidOperationException("The watcher is already started.");
            // Skips Started and raises EnumerationCompleted on the calling thread before Start
            // returns; Windows raises it later, from another thread.
            Status = DeviceWatcherStatus.EnumerationCompleted;
            EnumerationCompleted?.Invoke(this, null);
        }

        /// <summary>
        /// Throws unless the watcher is started.
        /// </summary>
        public void Stop()
        {
            if (Status != DeviceWatcherStatus.Started && Status != DeviceWatcherStatus.EnumerationCompleted)
                throw new InvalidOperationException("The watcher is not started.");
            // Sets Stopped and raises Stopped on the calling thread; Windows passes through
            // Stopping and raises Stopped asynchronously.
            Status = DeviceWatcherStatus.Stopped;
            Stopped?.Invoke(this, null);
        }
    }
}

namespace Windows.Devices.Radios
{
    public enum RadioState
    {
        Unknown,
        On,
        Off,
        Disabled
    }

    public enum RadioAccessStatus
    {
        Unspecified,
        Allowed,
        DeniedByUser,
        DeniedBySystem
    }

    public enum RadioKind
    {
        Other,
        WiFi,
        MobileBroadband,
        Bluetooth,
        FM
    }

    /// <summary>
    /// The machine has no radio: GetRadiosAsync lists none.
    /// </summary>
    public sealed class Radio
    {
        Radio() { }

        public string Name { get; } = string.Empty;
        public RadioKind Kind { get; }
        public RadioState State { get; private set; }

        public event TypedEventHandler<Radio, object> StateChanged;

        public static IAsyncOperation<IReadOnlyList<Radio>> GetRadiosAsync() => AsyncOperation<IReadOnlyList<Radio>>.Completed(new Radio[0]);

        /// <summary>
        /// Always reports DeniedBySystem and leaves State unchanged.
        /// </summary>
        public IAsyncOperation<RadioAccessStatus> SetStateAsync(RadioState value) => AsyncOperation<RadioAccessStatus>.Completed(RadioAccessStatus.DeniedBySystem);
    }
}

namespace Windows.Devices.WiFi
{
    public enum WiFiReconnectionKind
    {
        Automatic,
        Manual
    }

    public enum WiFiConnectionStatus
    {
        UnspecifiedFailure,
        Success,
        NetworkNotAvailable
    }

    public sealed class WiFiConnectionResult
    {
        internal WiFiConnectionResult(WiFiConnectionStatus status) => ConnectionStatus = status;

        public WiFiConnectionStatus ConnectionStatus { get; }
    }

    public sealed class WiFiAvailableNetwork
    {
        WiFiAvailableNetwork() { }

        public string Ssid { get; } = string.Empty;
        public byte SignalBars { get; }
        public NetworkSecuritySettings SecuritySettings { get; }
    }

    public sealed class WiFiNetworkReport
    {
        WiFiNetworkReport() { }

        public IReadOnlyList<WiFiAvailableNetwork> AvailableNetworks { get; } = new WiFiAvailableNetwork[0];
    }

    /// <summary>
    /// The machine has no Wi-Fi adapter: FindAllAdaptersAsync lists none.
    /// </summary>
    public sealed class WiFiAdapter
    {
        WiFiAdapter() { }

        public NetworkAdapter NetworkAdapter { get; }
        public WiFiNetworkReport NetworkReport { get; }

        public static IAsyncOperation<IReadOnlyList<WiFiAdapter>> FindAllAdaptersAsync() => AsyncOperation<IReadOnlyList<WiFiAdapter>>.Completed(new WiFiAdapter[0]);

        public IAsyncAction ScanAsync() => AsyncOperation<object>.Completed(null);

        public void Disconnect() { }

        public IAsyncOperation<WiFiConnectionResult> ConnectAsync(WiFiAvailableNetwork availableNetwork, WiFiReconnectionKind reconnectionKind)
            => AsyncOperation<WiFiConnectionResult>.Completed(new WiFiConnectionResult(WiFiConnectionStatus.NetworkNotAvailable));

        public IAsyncOperation<WiFiConnectionResult> ConnectAsync(WiFiAvailableNetwork availableNetwork, WiFiReconnectionKind reconnectionKind, PasswordCredential passwordCredential)
            => ConnectAsync(availableNetwork, reconnectionKind);
    }
}

namespace Windows.Networking.Connectivity
{
    public enum NetworkAuthenticationType
    {
        None,
        Unknown,
        Open80211
    }

    public enum NetworkEncryptionType
    {
        None,
        Unknown
    }

    public sealed class NetworkSecuritySettings
    {
        NetworkSecuritySettings() { }

        public NetworkAuthenticationType NetworkAuthenticationType { get; }
        public NetworkEncryptionType NetworkEncryptionType { get; }
    }

    public sealed class NetworkAdapter
    {
        NetworkAdapter() { }

        public Guid NetworkAdapterId { get; }

        public IAsyncOperation<ConnectionProfile> GetConnectedProfileAsync() => AsyncOperation<ConnectionProfile>.Completed(null);
    }

    public sealed class ConnectionProfile
    {
        ConnectionProfile() { }

        public string ProfileName { get; } = string.Empty;
        public NetworkAdapter NetworkAdapter { get; }
    }

    /// <summary>
    /// The callers look for Wi-Fi profiles here; without a Wi-Fi adapter there are none.
    /// </summary>
    public static class NetworkInformation
    {
        public static IReadOnlyList<ConnectionProfile> GetConnectionProfiles() => new ConnectionProfile[0];
    }
}
