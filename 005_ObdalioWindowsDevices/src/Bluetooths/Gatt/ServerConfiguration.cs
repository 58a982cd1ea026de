using Windows.Devices.Bluetooth.GenericAttributeProfile;
using System.Runtime.Versioning;

namespace Obdalio.Windows.Devices.Bluetooths.Gatt {
  /// <summary>
  /// Fixed identifiers and characteristic parameters shared by every GATTServer. The characteristic
  /// UUIDs differ from CommunicationServiceUuid only in their first field: 0x2001 read, 0x2002
  /// write, 0x2003 notify. The service itself is created from CommunicationServiceShortId, not from
  /// CommunicationServiceUuid. WriteProtectionLevel Plain means writes need no pairing or
  /// encryption.
  /// </summary>
  public class ServerConfiguration {
    /// <summary>
    /// 公共服务uuid
    /// </summary>
    public static readonly Guid CommunicationServiceUuid = Guid.Parse("00001901-2E19-2023-0802-180000000000");

    /// <summary>
    /// 公共服务简短id
    /// </summary>
    public static readonly uint CommunicationServiceShortId = 0x1901;

    /// <summary>
    /// The bluetooth uuid for the Read Characteristic
    /// </summary>
    public static readonly Guid CommReadCharacteristicUuid = Guid.Parse("00002001-2E19-2023-0802-180000000000");

    /// <summary>
    /// The bluetooth uuid for the Write Characteristic
    /// </summary>
    public static readonly Guid CommWriteCharacteristicUuid = Guid.Parse("00002002-2E19-2023-0802-180000000000");

    /// <summary>
    /// The bluetooth uuid for the Notify Characteristic
    /// </summary>
    public static readonly Guid CommNotifyCharacteristicUuid = Guid.Parse("00002003-2E19-2023-0802-180000000000");

    /// <summary>
    /// The Characeteristics properties used for the various characterisic types.
    /// </summary>
    /// <remarks>
    /// Available properties are:
    /// Broadcast - Broadcast the value of characteristic
    /// Extended_Properties - Indicate that more properties are available in an extended properties descriptor
    /// Indicate - Indicate the value of the characteristic
    /// Notify - Notify the value of the characteristic
    /// Read - Allow the value of the characteristic to be read
    /// Reliable_Writes - Allow reliable writes to the characteristic
    /// Write - Allow the value of the characteristic to be written
    /// Write_Without_Response - Allow the value of the characteristic to be written without a response
    /// </remarks>
    public static readonly GattLocalCharacteristicParameters GattReadParameters = new GattLocalCharacteristicParameters {
      CharacteristicProperties = GattCharacteristicProperties.Read,

      WriteProtectionLevel = GattProtectionLevel.Plain,
      UserDescription = "Read Characteristic"
    };

    /// <summary>
    /// 设置的特性
    /// </summary>
    public static readonly GattLocalCharacteristicParameters GattWriteParameters = new GattLocalCharacteristicParameters {
      // To enable characteristic for Write Operations
      CharacteristicProperties = GattCharacteristicProperties.Write | GattCharacteristicProperties.WriteWithoutResponse,

      WriteProtectionLevel = GattProtectionLevel.Plain,
      UserDescription = "Write Characteristic",
    };

    /// <summary>
    /// Clients must subscribe before they receive notifications, and GATTServer logs each change in
    /// subscribers. Notify alone gives clients no read or write access to this value.
    /// </summary>
    public static readonly GattLocalCharacteristicParameters GattNotifyParameters = new GattLocalCharacteristicParameters {
      // To enable characteristic for Notifications
      CharacteristicProperties = GattCharacteristicProperties.Notify,

      WriteProtectionLevel = GattProtectionLevel.Plain,
      UserDescription = "Notify Characteristic",
    };
  }
}
