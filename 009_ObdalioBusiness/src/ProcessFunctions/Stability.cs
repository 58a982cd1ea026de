/*
 * Decides whether a stream of readings has settled. Each sample is time-stamped and added to a
 * list, older entries are trimmed using GetStartIndexByTime with StabilityTimeSeconds, and the
 * spread of what remains is compared with the configured stability value. In PeakToPeak mode the
 * spread is maximum minus minimum, checked against twice the value. Otherwise it is the larger
 * distance of the minimum or maximum from the list average, checked against the value itself. A
 * NaN or infinite reading, a configuration change or Disable clears the list and IsStabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using Obdalio.Core;
using Obdalio.Business.Config;
using Obdalio.DotNetEx;

namespace Obdalio.Business.ProcessFunctions
{
    public class Stability : ProcessFunction
    {
        public bool IsStabled { get; private set; } = false;

        StabilityType _StabilityType = StabilityType.PeakToPeak;
        double _StabilityValue = 0;
        int _StabilityTimeSeconds = 30;
        bool _IsRemoveExtremum = false;
        /// <summary>
        /// Locked on itself in Clear and GetProcessedValue, so a clear cannot interleave with
        /// adding and evaluating a sample.
        /// </summary>
        readonly List<SampleData> _SampleData = new List<SampleData>();

        /// <summary>
        /// 样本中最小值
        /// </summary>
        double _Min = double.NaN;
        /// <summary>
        /// 样本中最大值
        /// </summary>
        double _Max = double.NaN;

        public Business.Config.StabilityConfig Config { get; set; } = new Business.Config.StabilityConfig();
        public double StabilityValue { get => _StabilityValue; }
        public int StabilityTimeSeconds { get => _StabilityTimeSeconds; }

        public Stability(Unit unit) : base(targetVar: null, unit: unit, targetVarMonitored: false)
        {

        }

        protected override void Clear()
        {
            lock (_SampleData)
            {
                _SampleData.Clear();
                _Min = double.NaN;
                _Max = double.NaN;
                IsStabled = false;
                base.Clear();
            }
        }

        protected override void Disable()
        {
            Clear();
        }

        protected override double GetProcessedValue(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                Clear();
                return value;
            }

            lock (_SampleData)
            {
                _SampleData.Add(new SampleData(value));
                // A negative start index leaves the list untrimmed and IsStabled unchanged;
                // otherwise the samples before the index are dropped and the rest are evaluated.
                int startIndex = GetStartIndexByTime(_SampleData, _StabilityTimeSeconds);
                if (startIndex >= 0)
                {
                    if (startIndex > 0)
                    {
                        _SampleData.RemoveRange(0, startIndex);
                    }
                    Calculate(_SampleData);
                }
            }
            return value;
        }

        public void SetConfig(StabilityType stabilityType, double stabilityValue, int stabilityTimeSeconds)
        {
            bool needClear = false;
            if (_StabilityType != stabilityType)
                needClear = true;
            if (!_StabilityValue.IsEqual(stabilityValue))
                needClear = true;
            if (_StabilityTimeSeconds != stabilityTimeSeconds)
                needClear = true;

            _StabilityType = stabilityType;
            _StabilityValue = stabilityValue;
            // Change detection compares the raw seconds, but at least 1 second is stored.
            _StabilityTimeSeconds = stabilityTimeSeconds < 1 ? 1 : stabilityTimeSeconds;

            if (needClear)
            {
                Clear();
            }
        }
        public void SetConfig(Business.Config.StabilityConfig config, TRange range)
        {
            this.Config = config;
            this.Enable = config.Enable;
            double value;
            // A percentage applies to the range span after both limits are converted into this
            // unit: 0.5% of a 0 to 200 kPa range gives 1 kPa.
            if (config.IsStabilityValueInPercent)
            {
                double lrv = Units.Convert(range.LRV, range.Unit, this.Unit);
                double urv = Units.Convert(range.URV, range.Unit, this.Unit);
                double kspan = Math.Abs(urv - lrv);
                value = (config.StabilityValueInPercent / 100) * kspan;
            }
            else
            {
                value = Units.Convert(config.StabilityValue, config.StabilityUnit, this.Unit);
            }
            SetConfig(config.StabilityType, value, config.StabilityTimeSeconds);
        }
        public bool IsTargetArrived(double target)
        {
            return IsTargetArrived(target, _StabilityValue);
        }
        public bool IsTargetArrived(double target, double deviation)
        {
            // Both the stored minimum and maximum must lie within target ± deviation. After a
            // clear they are NaN, so the result is false. Example: target 100, deviation 0.5,
            // minimum 99.7 and maximum 100.3 give true.
            return IsTargetArrived(_Min, target, deviation) && IsTargetArrived(_Max, target, deviation);
        }
        public static bool IsTargetArrived(double value, double target, double deviation)
        {
            if (double.IsNaN(value) || double.IsInfinity(value) ||
                double.IsNaN(target) || double.IsInfinity(target) ||
                double.IsNaN(deviation) || double.IsInfinity(deviation)
                )
            {
                return false;
            }
            return value >= (target - deviation) && value <= (target + deviation);
        }

        internal void Calculate(List<SampleData> sampleDatas)
        {
            double fluctuationValue = GetFluctuationValue(sampleDatas);
            double calculationValue = _StabilityValue;
            if (_StabilityType == StabilityType.PeakToPeak)
            {
                // Example: a stability value of 0.1 means a peak-to-peak spread of up to 0.2
                // counts as stable.
                calculationValue = _StabilityValue * 2;
            }
            IsStabled = fluctuationValue.IsLessEqual(calculationValue);
        }

        internal int GetStabilityTimeSeconds()
        {
            return _StabilityTimeSeconds;
        }

        #region Private
        /// <summary>
        /// 测算采集值的波动的大小
        /// </summary>
        /// <param name="sampleDatas"></param>
        /// <returns></returns>
        private double GetFluctuationValue(List<SampleData> sampleDatas)
        {
            int removedNumber = 0;
            if (_IsRemoveExtremum)
                removedNumber = GetExtremumNumber(sampleDatas.Count);
            List<double> extremums = GetExtremum(sampleDatas, removedNumber + 1);
            // Too few extremes return positive infinity, which makes Calculate set IsStabled to
            // false; _Min and _Max then keep their earlier values.
            if (extremums.Count < (removedNumber + 1) * 2)
                return double.PositiveInfinity;

            _Min = extremums[removedNumber];
            _Max = extremums[removedNumber + 1];
            if (_StabilityType == StabilityType.PeakToPeak)
            {
                return Math.Abs(_Max - _Min);
            }
            else
            {
                double totalValue = 0;
                int count;
                //求平均值
                foreach (var item in sampleDatas)
                {
                    totalValue += item.Value;
                }
                count = sampleDatas.Count;
                // Each trimmed pair of extremes leaves both the sum and the count, so the average
                // covers only the remaining samples.
                for (int i = 0; i < removedNumber; i++)
                {
                    //去除最大的removeNum个数（extremums中最前面的），去除最小的removeNum个数(extremums中最后面的)
                    totalValue -= extremums[i];
                    totalValue -= extremums[extremums.Count - 1 - i];
                    count -= 2;
                }

                double avtValue = totalValue / count;
                double diff1 = Math.Abs(_Min - avtValue);
                double diff2 = Math.Abs(_Max - avtValue);
                return Math.Max(diff1, diff2);
            }
        }

        #endregion
    }
}
