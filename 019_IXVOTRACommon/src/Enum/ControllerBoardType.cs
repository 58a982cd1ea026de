using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 控制板类型
    /// </summary>
    public enum ControllerBoardType
    {
        /// <summary>
        /// Liquid is 0, so an unset board type reads as Liquid.
        /// </summary>
        Liquid,
        Gas,
        // Used by the project's other parts; appended, so earlier values stay.
        PressureBoard,
        IndoborHostBoard,
    }
}
