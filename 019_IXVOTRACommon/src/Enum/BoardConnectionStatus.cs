using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 表示控制板的连接状态
    /// </summary>
    public enum BoardConnectionStatus
    {
        /// <summary>
        /// Unkown is -1 while Discovered is 0, so a default-initialized value reads as Discovered.
        /// </summary>
        Unkown = -1,

        /// <summary>
        /// 停止发现板卡
        /// </summary>
        Discovered = 0,

        /// <summary>
        /// 已发现
        /// </summary>
        Initialized,

        /// <summary>
        /// 运行中已启动
        /// </summary>
        RunningWithStarted = 10,

        /// <summary>
        /// 运行中未启动
        /// </summary>
        RunningWithSuspend ,

        /// <summary>
        /// 运行中已停止
        /// </summary>
        RunningWithStopped ,

        /// <summary>
        /// 运行过程中，部分板卡丢失连接
        /// </summary>
        RunningWithoutDiscovered ,
        // Used by the project's other parts; appended, so earlier values stay. A lost link
        // (Reconnecting, ConnectionBreak) compares below RunningWithStarted, as 012's connection
        // watcher expects.
        Reconnecting = 2,
        FirmwareUpgrading = 15,
    }
}
