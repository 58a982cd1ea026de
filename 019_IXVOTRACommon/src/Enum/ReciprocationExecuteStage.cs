using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 往复泵执行阶段
    /// </summary>
    public enum ReciprocationExecuteStage
    {
        /// <summary>
        /// 停止状态
        /// </summary>
        Stop,
        /// <summary>
        /// 执行中
        /// </summary>
        Executing,
    }
}
