using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 气体板卡读取的实时数据类型
    /// </summary>
    public enum GasBoardLiveDataType
    {
        /// <summary>
        /// 正常数据
        /// </summary>
        Normal ,

        /// <summary>
        /// 校准数据
        /// </summary>
        Calibration,

        /// <summary>
        /// 电压
        /// </summary>
        Voltage,

        /// <summary>
        /// 温度
        /// </summary>
        Temperature,

        /// <summary>
        /// 电流
        /// </summary>
        Current,

        /// <summary>
        /// 控制信息
        /// </summary>
        ControlInformation,
        // Used by the project's other parts; appended, so earlier values stay.
        All,
        Exception,
        ReadValveStatus,
    }
}
