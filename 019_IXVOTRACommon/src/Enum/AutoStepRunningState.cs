using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 自动步进的运行状态枚举
    /// </summary>
    public enum AutoStepRunningState
    {
        /// <summary>
        /// -1 keeps "unknown" apart from Stopped, which is 0, the default value.
        /// </summary>
        Unkown = -1,

        /// <summary>
        /// 停止
        /// </summary>
        Stopped = 0,

        /// <summary>
        /// 运行
        /// </summary>
        Running ,

        /// <summary>
        /// 暂停
        /// </summary>
        Pausing, 
        // Used by the project's other parts; appended, so earlier values stay.
        Starting,
        Checking,
        Completed,
        ManualStopped,
        Unprepared,
        WaitingPointReached,
        // 027 (UI) spellings used as case labels.
        NotInformation = Unkown,
        Stop = Stopped,
        InProgress = Running,
        Pause = Pausing,
    }
}
