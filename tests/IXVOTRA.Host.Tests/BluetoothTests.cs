using System.Linq;
using System.Threading.Tasks;
using Obdalio.OS;
using Obdalio.Windows.Devices.Bluetooths;
using Obdalio.Windows.Devices.Bluetooths.Gatt;
using Windows.Devices.Bluetooth.Advertisement;

namespace IXVOTRA.Host.Tests
{
    public class BluetoothTests
    {
        [Fact]
        public void WithoutAdapterFacadeIsOfflineWithBroadcastAddressOfFirstCard()
        {
            Assert.False(Bluetooth.IsOnline);
            Assert.Null(Bluetooth.DefaultAdpater);
            Assert.Null(Bluetooth.Radio);
            Assert.Null(Bluetooth.UsbBluetoothDevice);
            Assert.Equal(SystemManagement.GetNetCardMACAddressList().FirstOrDefault() ?? "FF:FF:FF:FF:FF:FF", Bluetooth.BroadcastMACAddress);
        }

        [Fact]
        public async Task WithoutAdapterGattServerDoesNotStart()
        {
            var server = new GATTServer(false);

            Assert.False(await server.Initialize());
            Assert.Null(server.ServiceProvider);
            Assert.Null(server.NotifyCharacteristic);

            server.StartAdvertising(0xFFFE, new byte[] { 1, 2 }, Bluetooth.BroadcastMACAddress, 0);
            Assert.NotEqual(BluetoothLEAdvertisementPublisherStatus.Started, server.PublisherStatus);
        }
    }
}
