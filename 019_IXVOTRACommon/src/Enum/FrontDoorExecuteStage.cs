using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 前门执行阶段
    /// </summary>
    public enum FrontDoorExecuteStage
    {
        /// <summary>
        /// None is 0, the default before any front door step. The members below are listed in
        /// sequence order.
        /// </summary>
        None,

        /// <summary>
        /// 等待打开
        /// </summary>
        OpenWaiting,

        /// <summary>
        /// 打开排气
        /// </summary>
        OpenVenting,

        /// <summary>
        /// 打开蓄能器排气校验
        /// </summary>
        OpenAccumulatorChecking,

        /// <summary>
        /// The close steps start after OpenFinished, so their values are higher than every open
        /// step.
        /// </summary>
        OpenFinished,

        /// <summary>
        /// 关闭蓄能器排气校验
        /// </summary>
        CloseAccumulatorChecking,

        CloseFinished,

        // The status bar (010) names the same stages in the gas front-door vocabulary, as case labels.
        none = None,
        due_Process = OpenWaiting,
        gasDetecting = OpenVenting,
        returningTemperature = OpenAccumulatorChecking,
        detectionEnded = OpenFinished,
        offGasDetecting = CloseAccumulatorChecking,
        offGasDetectComplete = CloseFinished,
    }
}
