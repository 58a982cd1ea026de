using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 液体板卡读取的实时数据类型
    /// </summary>
    public enum LiquidBoardLiveDataType
    {
        /// <summary>
        /// 正常数据
        /// </summary>
        Normal,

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

        /// <summary>
        /// 控制—水泵和蓄能器信息
        /// </summary>
        ControlDataInfos,
        // Other spellings used as case labels (see CommonAliases.cs for the rest).
        CtrlInformation = ControlInformation,
        CtrlDataInfo = ControlDataInfos,
    }
}
