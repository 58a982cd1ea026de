using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 通讯压力类型
    /// </summary>
    public enum NngPressureType
    {
        /// <summary>
        /// Unkown takes -1 so that 0 stays the value of G. These numbers are the communicated
        /// values and must not be renumbered.
        /// </summary>
        Unkown = -1,
        G = 0,
        A = 1,
        D = 2,
        S = 3
    }

    /// <summary>
    /// nng 微服务支持的远程命令枚举
    /// </summary>
    public enum NngRemoteCommand
    {
        /// <summary>
        /// Unkown is 0, the default of an unset enum field, so a missing or unassigned command
        /// reads as Unkown instead of Forward.
        /// </summary>
        Unkown = 0,

        /// <summary>
		/// 指令转发，将自定义指令转发到580器件
		/// </summary>
        Forward = 1,

        /// <summary>
		/// 获取SN
		/// </summary>
        GetSN = 2,

        /// <summary>
        /// 获取版本
        /// </summary>
        GetVersion = 3,

        /// <summary>
        /// 获取有线遥测信道
        /// </summary>
        GetOnlineChannel = 4,

        /// <summary>
        /// 获取指定通道PV值
        /// </summary>
        GetOnlineChannelPV = 5,

        /// <summary>
        /// 获取在线通道全部数据
        /// </summary>
        GetOnlineChannelAllValue = 6,

        /// <summary>
        /// 获取指定通道分辨率
        /// </summary>
        GetOnlineChannelResolution = 7,

        /// <summary>
        /// 获取在线通道单位
        /// </summary>
        GetOnlineChannelUnit = 8,

        /// <summary>
        /// 获取在线通道滤波器配置
        /// </summary>
        GetOnlineChannelFilter = 9,

        /// <summary>
        /// 获取在线通道稳定条件
        /// </summary>
        GetOnlineChannelStability = 10,

        /// <summary>
        /// 获取在线通道Tare
        /// </summary>
        GetOnlineChannelTare = 11,

        /// <summary>
        /// 获取在线通道压力静压校正
        /// </summary>
        GetOnlineChannelPressureHcorrection = 12,

        /// <summary>
        /// The numbers 13 to 15 continue the sequence. Add new commands at the end with new numbers
        /// so existing values keep their meaning.
        /// </summary>
        GetOnlineChannelModuleCategory = 13,

        GetOnlineChannelInfo = 14,

        GetOnlineChannelSupplementConfig = 15
    }
}
