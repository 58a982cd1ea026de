using Windows.Devices.Bluetooth;

namespace Obdalio.Windows.Devices.Bluetooth
{
    /// <summary>
    /// The older namespace's facade: the fuller Bluetooths.Bluetooth does the work.
    /// </summary>
    public static class Bluetooth
    {
        public static BluetoothAdapter DefaultAdpater => Bluetooths.Bluetooth.DefaultAdpater;

        public static string GetMACFromBLEDeviceId(string deviceId) => Bluetooths.Bluetooth.GetMACFromBLEDeviceId(deviceId);
    }
}

namespace Obdalio.Windows.Devices.Bluetooth.Gatt
{
    /// <summary>
    /// The older GATT server: the fuller Bluetooths.Gatt.GATTServer, advertising under one company id.
    /// </summary>
    public class GATTServer : Bluetooths.Gatt.GATTServer
    {
        /// <summary>
        /// 0xFFFE, the test company id that the fuller copy names as the default for a closed network.
        /// </summary>
        const ushort CompanyId = 0xFFFE;

        public GATTServer(bool isPeripheralRoleSupport) : base(isPeripheralRoleSupport)
        {
        }

        public void StartAdvertising(byte[] mfcData) => StartAdvertising(CompanyId, mfcData);
    }
}
