/*
 * Implicit values run from 0 to 3, so Unknow is the default value.
 */
using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 海拔提示的信息类型
    /// </summary>
    public enum AltitudeTipInfoType
    {
        Unknow,
        AltitudeDiff ,
        InnerPressureSource,
        ExternPressureSource
    }
}
