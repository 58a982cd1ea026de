/*
 * Classifies each input value against a lower and an upper limit and records the outcome in
 * AlarmStatus, while returning the value itself unchanged, so the alarm only observes the signal.
 * Limits are set directly or come from an AlarmConfig, whose limits are first converted into this
 * function's unit. Changing a limit, enabling or disabling the function resets the status to
 * Normal through Clear.
 */
using System;
using System.Text;
using Obdalio.Business.Config;
using Obdalio.Core;
using Obdalio.DotNetEx;

namespace Obdalio.Business.ProcessFunctions
{
    /// <summary>
    /// 报警处理函数
    /// </summary>
    public class Alarm : ProcessFunction
    {
        /// <summary>
        /// 获取或设置配置
        /// </summary>
        public AlarmConfig Config { get; set; } = new AlarmConfig();

        /// <summary>
        /// 下限值
        /// </summary>
        private Double _LowerLimit = Double.NaN;

        /// <summary>
        /// 上限值
        /// </summary>
        private Double _UpperLimit = Double.NaN;

        /// <summary>
        /// 报警状态
        /// </summary>
        public AlarmStatus AlarmStatus { get; private set; } = AlarmStatus.Normal;

        /// <summary>
        /// 报警处理函数
        /// </summary>
        /// <param name="unit"></param>
        public Alarm(Unit unit) : base(null, unit)
        {
        }

        /// <summary>
        /// 清除
        /// </summary>
        protected override void Clear()
        {
            // Clear resets the alarm state together with the base Result; SetConfig, Disable and
            // switching Enable on all route here.
            AlarmStatus = AlarmStatus.Normal;
            base.Clear();
        }

        /// <summary>
        /// 被取消激活默认处理方法
        /// </summary>
        protected override void Disable()
        {
            // Disabling clears the status, so an alarm that was active does not stay set while
            // Execute passes values through untouched.
            this.Clear();
        }

        /// <summary>
        /// 处理方法
        /// </summary>
        /// <param name="value">输入值</param>
        /// <returns>处理后的值</returns>
        protected override Double GetProcessedValue(Double value)
        {
            // A NaN reading leaves AlarmStatus as it was and is passed on unchanged.
            if (Double.IsNaN(value)) { return value; }

            // Both limits must be set; while either is NaN the status is not updated. Example:
            // with limits 10 and 20, a value of 25 gives AboveUpperLimit and a value of 15 gives
            // Normal.
            if (!Double.IsNaN(_LowerLimit) && !Double.IsNaN(_UpperLimit))
            {
                if (XMath.IsLess(value, _LowerLimit))
                    AlarmStatus = AlarmStatus.BelowLowerLimit;
                else if (XMath.IsGreater(value, _UpperLimit))
                    AlarmStatus = AlarmStatus.AboveUpperLimit;
                else
                    AlarmStatus = AlarmStatus.Normal;
            }
            return value;
        }

        /// <summary>
        /// 设置配置
        /// </summary>
        /// <param name="lowerLimit">下限值</param>
        /// <param name="upperLimit">上限值</param>
        public void SetConfig(Double lowerLimit, Double upperLimit)
        {
            Boolean isConfigChanged = false;

            // The reset happens only when a limit actually differs, so reapplying the same limits
            // keeps the current status.
            if (!XMath.IsEqual(_LowerLimit, lowerLimit) ||
              !XMath.IsEqual(_UpperLimit, upperLimit))
                isConfigChanged = true;

            _LowerLimit = lowerLimit;
            _UpperLimit = upperLimit;

            if (isConfigChanged)
            {
                this.Clear();
            }
        }

        /// <summary>
        /// 设置配置
        /// </summary>
        /// <param name="config"></param>
        public void SetConfig(AlarmConfig config)
        {
            Config = config;

            // Enable is applied before the limits. Switching it on clears state, and the SetConfig
            // call below clears again only if the limits changed.
            this.Enable = config.Enable;

            Double lowerLimit = Units.Convert(config.LowerLimit, config.Unit, this.Unit);
            Double upperLimit = Units.Convert(config.UpperLimit, config.Unit, this.Unit);
            this.SetConfig(lowerLimit, upperLimit);
        }

        /// <summary>
        /// 获取下限值
        /// </summary>
        /// <returns></returns>
        public Double GetLowerLimit()
        {
            return _LowerLimit;
        }

        /// <summary>
        /// 获取上限值
        /// </summary>
        /// <returns></returns>
        public Double GetUpperLimit()
        {
            return _UpperLimit;
        }
    }
}
