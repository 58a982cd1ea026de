using ProtoBuf;

namespace IXVOTRA.CloudClient.LinkToServer
{
    /// <summary>
    /// 扫描二维码添加设备响应协议
    /// </summary>
    [ProtoContract]
    public class QRCodeAddDeviceResponseModel
    {
        /// <summary>
        /// 用户账户
        /// </summary>
        [ProtoMember(1)]
        public string UserAccount { get; set; }
        /// <summary>
        /// 是否同意
        /// </summary>
        [ProtoMember(2)]
        public bool IsAllowed { get; set; }
        /// <summary>
        /// 设备源
        /// </summary>
        [ProtoMember(3)]
        public string SourceID { get; set; }
        /// <summary>
        /// 请求ID源
        /// </summary>
        [ProtoMember(4)]
        public string RequestID { get; set; }
    }
}
