/*
 * Checks that Bluetooth.BroadcastMACAddress is the first network card's MAC address, or all FF
 * when none is listed.
 */
using System.Linq;
using Obdalio.OS;
using Obdalio.Windows.Devices.Bluetooths;

namespace IXVOTRA.Host.Tests
{
    public class BluetoothTests
    {
        [Fact]
        public void BroadcastAddressIsTheFirstNetworkCards()
        {
            Assert.Equal(SystemManagement.GetNetCardMACAddressList().FirstOrDefault() ?? "FF:FF:FF:FF:FF:FF", Bluetooth.BroadcastMACAddress);
        }
    }
}
