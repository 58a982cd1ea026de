using Obdalio.Core;

namespace Obdalio.Business.Config
{
    /// <summary>
    /// 报警配置类
    /// </summary>
    public class AlarmConfig
    {
        /// <summary>
        /// 是否启用报警
        /// </summary>
        public bool Enable { get; set; } = false;

        /// <summary>
        /// 报警下限
        /// </summary>
        public double LowerLimit { get; set;} = double.NaN;

        /// <summary>
        /// 报警上限
        /// </summary>
        public double UpperLimit { get; set; } = double.NaN;

        /// <summary>
        /// 报警配置中相关值的单位
        /// </summary>
        public Unit Unit { get; set; } = Unit.Empty;

        /// <summary>
        /// 构造函数
        /// </summary>
        public AlarmConfig() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="lowerLimit"></param>
        /// <param name="upperLimit"></param>
        /// <param name="unit"></param>
        public AlarmConfig(bool enable, double lowerLimit, double upperLimit, Unit unit)
        {
            // The parameterless form gives a disabled alarm with NaN limits and Unit.Empty.
            Enable = enable;
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;
            // The Unit object is assigned, not copied, so the copy constructor shares one Unit
            // instance with the source.
            Unit = unit;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="config"></param>
        public AlarmConfig(AlarmConfig config) : this(config.Enable, config.LowerLimit, config.UpperLimit, config.Unit)
        {
        }

    }
}
