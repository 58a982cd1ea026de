using ProtoBuf;
using System.Collections.Generic;

namespace IXVOTRA.CloudClient.LinkToServer
{
    /// <summary>
    /// 捕获器上下线通知指令
    /// </summary>
    [ProtoContract]
    public class OnlineData
    {
        /// <summary>
        /// 所属组织名称
        /// </summary>
        [ProtoMember(1)]
        public string OrganizationName { get; set; }

        /// <summary>
        /// 关注者信息
        /// </summary>
        [ProtoMember(2)]
        public List<DeviceFollowedInfo> FollowInfo { get; set; }
    }
}
