// Stand-in for the cloud service's protobuf messages (package "base"), read with protobuf-net.
using System.IO;
using ProtoBuf;

namespace Base
{
    public enum MQResultCode
    {
        Success = 0,
        // Second spelling the UI uses for the same code.
        ResultSuccess = 0,
    }

    public sealed class MessageParser<T>
    {
        public T ParseFrom(byte[] data)
        {
            // A null array parses as an empty message in this stub, whereas Google.Protobuf's
            // MessageParser.ParseFrom throws ArgumentNullException for null.
            using (var stream = new MemoryStream(data ?? new byte[0]))
                return Serializer.Deserialize<T>(stream);
        }
    }

    [ProtoContract]
    public class DeviceBindingInfo
    {
        [ProtoMember(1)]
        public string OrgName { get; set; }
        [ProtoMember(2)]
        public string TenantName { get; set; }
    }

    [ProtoContract]
    public class MQResult
    {
        public static MessageParser<MQResult> Parser { get; } = new MessageParser<MQResult>();
        [ProtoMember(1)]
        public MQResultCode Code { get; set; }
        [ProtoMember(2)]
        public DeviceBindingInfo DeviceBindingInfo { get; set; }
    }

    [ProtoContract]
    public class MQRequest
    {
        public static MessageParser<MQRequest> Parser { get; } = new MessageParser<MQRequest>();
    }
}
