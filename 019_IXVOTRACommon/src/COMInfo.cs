namespace IXVOTRA.Common
{
    /// <summary>
    /// COM信息
    /// </summary>
    public class COMInfo
    {
        /// <summary>
        /// 端口号
        /// </summary>
        public string PortName { get; set; }

        /// <summary>
        /// 芯片名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 通道索引
        /// </summary>
        public int ChannelIndex { get; set; } = 0;
    }
}
