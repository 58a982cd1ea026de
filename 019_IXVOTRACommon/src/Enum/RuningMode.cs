using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 运行模式
    /// </summary>
    public enum RuningMode
    {
        /// <summary>
        /// 系统模式
        /// </summary>
        System,
        /// <summary>
        /// 手自动
        /// </summary>
        Manual
    }
}
