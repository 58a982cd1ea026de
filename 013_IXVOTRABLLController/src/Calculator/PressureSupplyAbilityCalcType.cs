using Obdalio.Core;
using Obdalio.Business.Pressure;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.Controller.Calculator
{
    /// <summary>
    /// 高压压力源的压力供应能力指标类型
    /// </summary>
    public enum PressureSupplyAbilityCalcType
    {
        /// <summary>
        /// 标准的"标准本体设备真空客供气压力能力"<br/>
        /// 例如: 本体上限能力为"-85~1000kPa",
        /// 那么真空客供气压力上限能力为 1000 - 1 = 999kPa
        /// </summary>
        Standard,

        /// <summary>
        /// 延伸的"扩展的本体设备真空客供气压力能力"<br/>
        /// 例如: 本体上限能力为"-85~1000kPa",
        /// 那么真空客供气压力上限能力将扩展为比标准多出 0.1% FS * 扩展倍数"的范围, 
        /// 即为 1000 + 1*0.0025 = 1002.5kPa
        /// </summary>
        Extend,

        /// <summary>
        /// 正常的"说明书上标称的本体设备真空客供气压力能力"<br/>
        /// 例如: 本体上限能力为"-85~1000kPa",
        /// 那么真空客供气压力上限能力为 1000kPa
        /// </summary>
        Norminal,
    }
}
