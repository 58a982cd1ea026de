/*
 * Smooths a stream of readings with one of three methods: a moving average over a time window, a
 * fixed first-order filter, or a first-order filter whose factor grows with the size of each jump.
 * Every valid sample is appended to a timestamped list with a running sum. Samples older than the
 * window are then trimmed, and the chosen method computes the output. A jump above the allowed
 * maximum, a NaN or infinite input, or a changed setting through SetConfig or the delta reference
 * calls Clear, which empties the list and restarts smoothing from the next sample. The sample list
 * is also the lock object for this state.
 */
using Obdalio.Business.Config;
using Obdalio.Core;
using Obdalio.DotNetEx;

namespace Obdalio.Business.ProcessFunctions
{
    /// <summary>
    /// 过滤处理类
    /// </summary>
    public class Filter : ProcessFunction
    {
        /// <summary>
        /// 获取或设置配置
        /// </summary>
        public FilterConfig Config { get; set; } = new FilterConfig();

        /// <summary>
        /// 过滤类型
        /// </summary>
        private FilterType _FilterType = FilterType.FirstOrder;

        /// <summary>
        /// 允许最大变化量
        /// </summary>
        private Double _MaxDelta = Double.NaN;

        /// <summary>
        /// 过滤因子
        /// </summary>
        private Double _FirstOrderFilterFactor = 1;

        /// <summary>
        /// 过滤时间（秒）
        /// </summary>
        private Int32 _FilterTimeSeconds = 10;

        /// <summary>
        /// 过滤取消极值模式
        /// </summary>
        private FilterRemoveExtremumMode _FilterRemoveExtremumMode = FilterRemoveExtremumMode.Auto;

        /// <summary>
        /// 自定义取消极值比例
        /// </summary>
        private Double _CustomRemoveExtremumRatio = 0D;

        /// <summary>
        /// 过滤后的数据
        /// </summary>
        private Double _FilteredData = Double.NaN;

        /// <summary>
        /// 所有采样值的和
        /// </summary>
        private Double _Sum = 0D;

        /// <summary>
        /// 采样保存数据
        /// </summary>
        private readonly List<SampleData> _SampleData = new List<SampleData>();

        /// <summary>
        /// 变因子一阶滤波参考变化量
        /// </summary>
        private Double _VariableFactorFirstOrderDeltaReference = Double.NaN;

        /// <summary>
        /// 过滤处理类
        /// </summary>
        /// <param name="targetVar">目标变量</param>
        /// <param name="unit">物理单位</param>
        public Filter(TVar targetVar, Unit unit)
            : base(targetVar, unit, true)
        {
        }

        /// <summary>
        /// 清除
        /// </summary>
        protected override void Clear()
        {
            // The lock makes a reset atomic with respect to GetProcessedValue. The same thread
            // re-enters it when GetProcessedValue calls Clear, which C# locks allow.
            lock (_SampleData)
            {
                _FilteredData = Double.NaN;
                _Sum = 0D;
                _SampleData.Clear();
                base.Clear();
            }
        }

        /// <summary>
        /// 处理方法
        /// </summary>
        /// <param name="value">输入值</param>
        /// <returns>处理后的值</returns>
        protected override Double GetProcessedValue(Double value)
        {
            // Invalid input resets the history and passes through, so the next valid sample starts
            // a fresh filter instead of blending with old data.
            if (Double.IsNaN(value) || Double.IsInfinity(value))
            {
                this.Clear();
                return value;
            }

            lock (_SampleData)
            {
                // 1. 是否大于允许最大变化
                if (!Double.IsNaN(this.Result) && _FilterType != FilterType.VariableFactorFirstOrder)
                {
                    // this.Result is the previous output stored by Execute, so the jump is
                    // measured against the filtered value, not the last raw sample. Example: with
                    // Result 10 and maxDelta 3, a value of 14 gives delta 4 and a reset, and 14
                    // becomes the first sample of a new window.
                    var delta = Math.Abs(value - this.Result);
                    // A NaN or infinite maximum disables the check, and the sign of maxDelta is
                    // ignored.
                    if (!Double.IsNaN(_MaxDelta)
                        && !Double.IsInfinity(_MaxDelta)
                        && XMath.IsGreater(delta, Math.Abs(_MaxDelta)))
                    {
                        this.Clear();
                    }
                }

                // 2. 数据进栈
                this.AddLast(value);

                // 3. 过滤时间数据
                var index = ProcessFunction.GetStartIndexByTime(_SampleData, _FilterTimeSeconds);
                // The returned index is the newest sample at least the window length old, or -1 if
                // there is none. Samples before it are dropped, so one sample at the window's edge
                // stays. Example: with a 10 s window and samples at 0, 4, 8, 12 and 16 s, the
                // index is 1, so only the 0 s sample is removed.
                if (index > 0)
                {
                    for (Int32 i = 0; i < index; i++)
                    {
                        // The running sum must lose each removed value before RemoveRange, or
                        // FilterAverage would divide a stale total.
                        _Sum -= _SampleData[i].Value;
                    };
                    _SampleData.RemoveRange(0, index);
                }

                // 4. 根据过滤类型处理过滤
                if (_FilterType == FilterType.Average)
                {
                    return FilterAverage();
                }
                if (_FilterType == FilterType.FirstOrder)
                {
                    return FilterFirstOrder();
                }
                if (_FilterType == FilterType.VariableFactorFirstOrder)
                {
                    return FilterVariableFactorFirstOrder();
                }

                // Any other filter type passes the value through, though the sample window is
                // still maintained.
                return value;
            }
        }

        /// <summary>
        /// 设置配置
        /// </summary>
        /// <param name="filterType">滤波方式</param>
        /// <param name="maxDelta">允许最大变化值</param>
        /// <param name="firstOrderFilterFactor">一阶滤波因子</param>
        /// <param name="filterTimeSeconds">过滤时间(秒)</param>
        public void SetConfig(FilterType filterType,
            Double maxDelta,
            Double firstOrderFilterFactor,
            Int32 filterTimeSeconds)
        {
            Boolean isConfigChanged = false;

            if (_FilterType != filterType) isConfigChanged = true;
            if (!XMath.IsEqual(_MaxDelta, maxDelta)) isConfigChanged = true;
            if (!XMath.IsEqual(_FirstOrderFilterFactor, firstOrderFilterFactor)) isConfigChanged = true;
            if (_FilterTimeSeconds != filterTimeSeconds) isConfigChanged = true;

            _FilterType = filterType;
            _MaxDelta = maxDelta;
            // A factor outside (0, 1] falls back to 1, which makes first-order filtering output
            // the latest sample unchanged.
            if (XMath.IsGreater(firstOrderFilterFactor, 0D) && XMath.IsLessEqual(firstOrderFilterFactor, 1D))
                _FirstOrderFilterFactor = firstOrderFilterFactor;
            else
                _FirstOrderFilterFactor = 1;
            // Windows shorter than one second are raised to one second.
            _FilterTimeSeconds = filterTimeSeconds < 1 ? 1 : filterTimeSeconds;

            // Only a real change restarts the filter, so reapplying identical settings keeps the
            // accumulated smoothing.
            if (isConfigChanged)
            {
                this.Clear();
            }
        }

        /// <summary>
        /// 设置配置
        /// </summary>
        /// <param name="config"></param>
        public void SetConfig(FilterConfig config)
        {
            Config = config;

            this.Enable = config.Enable;

            // Only maxDelta is converted into this function's unit; the factor has no unit and the
            // time is in seconds.
            var maxDelta = Units.Convert(config.MaxDelta,config.MaxDeltaUnit,this.Unit);
            this.SetConfig(config.FilterType, maxDelta, config.FirstOrderFilterFactor, config.FilterTimeSeconds);
        }

        /// <summary>
        /// 允许最大变化量
        /// </summary>
        /// <returns></returns>
        public Double GetMaxDelta()
        {
            return _MaxDelta;
        }

        /// <summary>
        /// 设置过滤舍弃假数据模式
        /// </summary>
        /// <param name="mode">舍弃假数据模式</param>
        /// <param name="customRemoveExtremumRatio">自定义舍弃假数据比例</param>
        public void SetRemoveExtremumMode(FilterRemoveExtremumMode mode, Double customRemoveExtremumRatio = 0D)
        {
            this._FilterRemoveExtremumMode = mode;
            // The ratio is stored only in Custom mode and is clamped to [0, 0.49], so the two
            // trimmed ends together stay below the sample count. This setter does not clear the
            // filter; the new mode takes effect at the next average.
            if (_FilterRemoveExtremumMode == FilterRemoveExtremumMode.Custom)
            {
                if (customRemoveExtremumRatio > 0.49) this._CustomRemoveExtremumRatio = 0.49;
                else if (customRemoveExtremumRatio < 0) this._CustomRemoveExtremumRatio = 0;
                else this._CustomRemoveExtremumRatio = customRemoveExtremumRatio;
            }
        }

        /// <summary>
        /// 设置变因子一阶滤波参考变化量
        /// </summary>
        /// <param name="variableFactorFirstOrderDeltaReference">参考变化量</param>
        public void SetVariableFactorFirstOrderDeltaReference(Double variableFactorFirstOrderDeltaReference)
        {
            Boolean isConfigChanged = false;

            // A plain != is used, and NaN never equals NaN, so passing NaN clears the filter on
            // every call.
            if (_VariableFactorFirstOrderDeltaReference != variableFactorFirstOrderDeltaReference) isConfigChanged = true;

            _VariableFactorFirstOrderDeltaReference = variableFactorFirstOrderDeltaReference;

            if (isConfigChanged)
            {
                this.Clear();
            }
        }

        /// <summary>
        /// 入栈处理
        /// </summary>
        /// <param name="value"></param>		
        private void AddLast(Double value)
        {
            // Each sample is stamped with the current tick count, which the time-window trimming
            // relies on.
            _SampleData.Add(new SampleData(value));
            _Sum += value;
        }

        /// <summary>
        /// 一阶滤波处理计算
        /// </summary>
        /// <returns></returns>
        private Double FilterFirstOrder()
        {
            return FilterFirstOrder(_FirstOrderFilterFactor);
        }

        /// <summary>
        /// 变因子一阶滤波处理计算
        /// </summary>
        /// <returns></returns>
        private Double FilterVariableFactorFirstOrder()
        {
            Double factor;
            // Without a reference, this mode behaves like the fixed first-order filter.
            if (Double.IsNaN(_VariableFactorFirstOrderDeltaReference))
            {
                factor = _FirstOrderFilterFactor;
            }
            else
            {
                // 变化量越大，滤波因子越接近1
                Double remain = 1 - _FirstOrderFilterFactor;
                // Example: factor 0.2, reference 5, last sample 20 and previous output 10 give
                // remain = 0.8 / (1 + 10 / 5) ≈ 0.267, a factor of ≈ 0.733 and an output of ≈
                // 17.33. On the first sample _FilteredData is NaN, so the factor is NaN, but
                // FilterFirstOrder seeds from the sample and does not use it.
                remain /= 1 + Math.Abs(_SampleData.Last().Value - _FilteredData) / _VariableFactorFirstOrderDeltaReference;
                factor = 1 - remain;
            }
            return FilterFirstOrder(factor);
        }

        /// <summary>
        /// 一阶滤波处理计算
        /// </summary>
        /// <param name="factor">滤波因子</param>
        /// <returns></returns>
        private Double FilterFirstOrder(Double factor)
        {
            // A NaN or infinite previous output seeds the filter with the latest sample. Example:
            // factor 0.25, previous output 10 and sample 18 give 0.25 × 18 + 0.75 × 10 = 12.
            if (!Double.IsNaN(_FilteredData) && !Double.IsInfinity(_FilteredData))
            {
                _FilteredData = factor * _SampleData.Last().Value
                    + (1 - factor) * _FilteredData;
            }
            else
            {
                _FilteredData = _SampleData.Last().Value;
            }
            return _FilteredData;
        }

        /// <summary>
        /// 平均值滤波处理计算
        /// </summary>
        /// <returns></returns>
        private Double FilterAverage()
        {
            // 是否舍弃假数据
            var removeExtremumNum = 0;
            // Auto trims GetExtremumNumber values from each end, Custom trims floor(count ×
            // ratio), and any other mode trims none.
            if (_FilterRemoveExtremumMode == FilterRemoveExtremumMode.Auto)
            {
                removeExtremumNum = ProcessFunction.GetExtremumNumber(_SampleData.Count);
            }
            else if (_FilterRemoveExtremumMode == FilterRemoveExtremumMode.Custom)
            {
                removeExtremumNum = (Int32)Math.Floor(_SampleData.Count * _CustomRemoveExtremumRatio);
            }

            var sum = _Sum;
            var length = _SampleData.Count;
            // Example: samples 1, 2, 3 and 100 with a custom ratio of 0.25 trim one value per end.
            // GetExtremum returns 1 and 100, so the result is (106 − 101) / 2 = 2.5.
            if (IsApplyExtremumFilter(length, removeExtremumNum))
            {
                var extremums = ProcessFunction.GetExtremum(_SampleData, removeExtremumNum);
                foreach (var extremum in extremums) { sum -= extremum; }
                length -= extremums.Count;
            }

            // length is at least 1, because the current sample was just added.
            return sum / length;
        }

        /// <summary>
        /// 是否满足极值过滤条件
        /// </summary>
        /// <param name="sourceLength">源长度</param>
        /// <param name="extremumNum">极值数</param>        
        /// <returns></returns>
        private static Boolean IsApplyExtremumFilter(Int32 sourceLength, Int32 extremumNum)
        {
            // The count must be strictly more than twice the per-end count, so at least one sample
            // survives trimming.
            return extremumNum != 0 && sourceLength > extremumNum * 2;
        }
    }
}
