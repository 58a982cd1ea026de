/*
 * Protobuf record of one device follower, carried in OnlineData's FollowInfo list.
 */
using ProtoBuf;

namespace IXVOTRA.CloudClient.LinkToServer
{
    [ProtoContract]
    public class DeviceFollowedInfo
    {
        /// <summary>
        /// Tags 1–4, not property names, identify these fields on the wire.
        /// </summary>
        [ProtoMember(1)]
        public string UserName { get; set; }
        [ProtoMember(2)]
        public string Email { get; set; }
        [ProtoMember(3)]
        public bool Follow { get; set; }
        [ProtoMember(4)]
        public string UserID { get; set; }
    }
}
