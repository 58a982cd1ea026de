using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// GPIB 通讯接口 GPIB 地址变化类型
    /// </summary>
    public enum GPIBChangedType
    {
        /// <summary>
        /// 新接口
        /// </summary>
        NewGPIB, 

        /// <summary>
        /// 地址
        /// </summary>
        Address,
        // Used by the project's other parts; appended, so earlier values stay.
        Port,
    }
}
