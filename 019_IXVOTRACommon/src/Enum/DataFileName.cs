/*
 * Its sole member, Accumulator, gets implicit value 0, the default value.
 */
using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 数据文件名称
    /// </summary>
    [Flags]
    public enum DataFileName
    {
        Accumulator,
    }
}
