/*
 * Keeps a time window of recent values for each pressure module and derives change statistics from
 * it, alongside small holders for switch open and close points. PMValueStatisticalDataMgr maps
 * each TelveriaPressureModule to its own ValueSampleMgr in one shared ConcurrentDictionary,
 * creating it on the first valid AddSample. Its extension methods look the module up and delegate,
 * giving NaN, false or an empty list when the module has no entry. Old samples are dropped only
 * when a new one is added, so every query also filters by age itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

using Obdalio.Core;
using Obdalio.Core.Switch;
using Obdalio.Business.Pressure;
using Obdalio.Business.PressureModule;

namespace IXVOTRA.BLL.Controller.Board
{
    /// <summary>
    /// 压力模块数值的采样统计管理.
    /// </summary>
    public static class PMValueStatisticalDataMgr
    {
        /// <summary>
        /// 120000 ms window given to each per-module manager created by AddSample.
        /// </summary>
        private static long _StatisticsTime = 2 * 60 * 1000;    //2分钟的时间窗口
        /// <summary>
        /// Shared by all callers; entries are added but never removed here, and ClearSample only
        /// empties a module's queue.
        /// </summary>
        private static ConcurrentDictionary<TelveriaPressureModule, ValueSampleMgr> _StatisticalData = new ConcurrentDictionary<TelveriaPressureModule, ValueSampleMgr>();
        public static void AddSample(this TelveriaPressureModule pm, double? pv)
        {
            // Any exception is swallowed, so sampling never fails the caller.
            try
            {
                // Null, NaN and infinite readings are dropped so they never reach the window or
                // the statistics.
                if (!pv.HasValue || double.IsNaN(pv.Value) || double.IsInfinity(pv.Value) || double.IsPositiveInfinity(pv.Value))
                {
                    return;
                }
 
                if (_StatisticalData.TryGetValue(pm, out var queue))
                {
                    queue.AddSample(new ValueSample() { SampleValue = pv.Value});
                }
                else
                {
                    // First valid sample for this module: its manager is created with the shared
                    // window and holds the sample before it is registered.
                    var queueNew = new ValueSampleMgr(_StatisticsTime);
                    queueNew.AddSample(new ValueSample() { SampleValue = pv.Value });
                    _StatisticalData.TryAdd(pm, queueNew);
                }
            }
            catch
            {
            }
        }

        public static void ClearSample(this TelveriaPressureModule pm)
        {
            try
            {
                //当模块处于不控温状态时, 清空采样数据.
                if (_StatisticalData.TryGetValue(pm, out var queue))
                {
                    // The entry stays in the dictionary, so later samples reuse this manager and
                    // its window.
                    queue.ClearSample();
                }            

            }
            catch
            {
            }
        }

        //添加此方法, 用于外部实现自定义处理算法.
        public static List<ValueSample> GetSample(this TelveriaPressureModule pm)
        {
            try
            {
                if (_StatisticalData.TryGetValue(pm, out var queue))
                {
                    return queue.GetSamples();
                }
                // A module never sampled gets a new empty list rather than null.
                return new List<ValueSample>();
            }
            catch
            {
                return new List<ValueSample>();
            }
        }

        public static double GetChangeValueWithinMilliseconds(this TelveriaPressureModule pm, long milliseconds)
        {
            try
            {
                if (_StatisticalData.TryGetValue(pm, out var queue))
                {
                    return queue.GetChangeValueWithinMilliseconds(milliseconds);
                }
                // NaN means no data: the module was never sampled, or its manager found too few
                // samples.
                return double.NaN;
            }
            catch
            {
                return double.NaN;

            }
        }

        public static double GetChangeValueWithinSeconds(this TelveriaPressureModule pm, long seconds)
        {
            // Converts seconds to milliseconds, e.g. 5 becomes 5000.
            return pm.GetChangeValueWithinMilliseconds(seconds * 1000);
        }

        public static double GetEachSampleMinChangeValueWithinMilliSeconds(this TelveriaPressureModule pm, long milliseconds)
        {
            try
            {
                if (_StatisticalData.TryGetValue(pm, out var queue))
                {
                    return queue.GetEachSampleMinChangeValueWithinMilliSeconds(milliseconds);
                }
                 return double.NaN;
            }
            catch
            {
                return double.NaN;

            }
        }
        public static double GetEachSampleMaxChangeValueWithinMilliSeconds(this TelveriaPressureModule pm, long milliseconds)
        {
            // Returns NaN when the module has no entry; otherwise the manager's result is passed
            // through.
            if (_StatisticalData.TryGetValue(pm, out var queue))
            {
                return queue.GetEachSampleMaxChangeValueWithinMilliSeconds(milliseconds);
            }
            else
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// The window argument is in milliseconds; a module with no entry gives false.
        /// </summary>
        public static bool CheckChangeValueBySecondsGreaterParameter(this TelveriaPressureModule pm, long milliseconds ,double para)
        {
            if (_StatisticalData.TryGetValue(pm, out var queue))
            {
                return queue.CheckChangeValueBySecondsGreaterParameter(milliseconds,para);
            }
            else
            {
                return false;
            }
        }
    }


    /// <summary>
    /// One module's sample window; samples sit in arrival order in a ConcurrentQueue, which the
    /// trimming loop in AddSample relies on.
    /// </summary>
    public class ValueSampleMgr
    {
        private long _StatisticsTime = 2 * 60 * 1000;

        private ConcurrentQueue<ValueSample> _SampleQueue = new ConcurrentQueue<ValueSample>(); 

        public ValueSampleMgr(long statisticsTime)
        {
            _StatisticsTime = statisticsTime;
        }

        public long StatisticsTime
        {
            get
            {
                return _StatisticsTime;
            }
        }

        public void AddSample(ValueSample sample)
        {
            // Removes samples older than the window from the front, stopping at the first recent
            // one since later ones are newer. With a 120000 ms window at tick 500000, a sample
            // from 370000 is 130000 old and removed, while one from 390000 is 110000 old and stops
            // the loop.
            long tickNow = Environment.TickCount64;
            //去除时间窗口外的测量数值. 
            while (!_SampleQueue.IsEmpty && _SampleQueue.TryPeek(out ValueSample item))
            {
                if (tickNow - item.Tick > _StatisticsTime)
                {
                    _SampleQueue.TryDequeue(out var _);
                }
                else
                {
                    break;
                }
            }

            _SampleQueue.Enqueue(sample);
            Console.WriteLine(sample.SampleValue);
        }


        public void ClearSample()
        {
            _SampleQueue.Clear();
        }

        /// <summary>
        /// 获取所有的采样数据.
        /// 此方法留给外部调用者自由实现自定义的算法和处理.
        /// </summary>
        /// <returns></returns>
        public List<ValueSample> GetSamples()
        {
            // ToList copies the queue at this moment, so the caller can walk the list while other
            // threads keep adding.
            return _SampleQueue.ToList();
        }

        /// <summary>
        /// 获取指定时间窗口内的采样数据.
        /// 此方法留给外部调用者自由实现自定义的算法和处理.
        /// </summary>
        /// <returns></returns>
        public List<ValueSample> GetSamplesByMilliseconds(long milliseconds)
        {
            // Keeps samples strictly younger than the given span; a zero or negative span gives an
            // empty list.
            if (milliseconds <= 0) return new List<ValueSample>();
            var arrs = _SampleQueue.ToList();
            var tickNow = Environment.TickCount64;
            return arrs.Where(o => tickNow - o.Tick < milliseconds).ToList();
        }

        /// <summary>
        /// True only when the window holds at least two samples and every consecutive pair rises
        /// faster than para per second. The rate is value difference times 1000 over tick
        /// difference: 10.0 at tick 1000 then 10.5 at tick 1500 gives 0.5*1000/500 = 1.0, which
        /// passes for para 0.8 but fails for para 1.0, since equal counts as not greater.
        /// </summary>
        public bool CheckChangeValueBySecondsGreaterParameter(long milliseconds, double para)
        {
            if (milliseconds <= 0) return false;
            var arrs = _SampleQueue.ToList();

            var tickNow = Environment.TickCount64;
            var samples = arrs.Where(o => tickNow - o.Tick < milliseconds).ToList();
            System.Text.StringBuilder strb = new System.Text.StringBuilder();
            if (samples?.Count >=2)
            {
                // Walks from the newest pair back to the oldest and returns false at the first
                // pair that fails.
                for (int i = samples.Count - 1; i > 0; i--)
                {
                    var item_i = samples[i].SampleValue - samples[i - 1].SampleValue;
                    var ms_i = samples[i].Tick - samples[i - 1].Tick;
                    var rate = item_i * 1000 / ms_i;
                    if (rate <= para)
                    {
                        return false;
                    }
                    strb.Append($"value: {samples[i].SampleValue}  tick: {samples[i].Tick} rate:{rate}  ");
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Net change across the window, newest minus oldest retained sample, sign kept: samples
        /// 4.0, 7.0, 5.0 give 5.0 - 4.0 = 1.0 and ignore the peak. Fewer than two samples or a
        /// non-positive span give NaN.
        /// </summary>
        public double GetChangeValueWithinMilliseconds(long milliseconds)
        {
            if (milliseconds <= 0) return double.NaN;
            var arrs = _SampleQueue.ToList();

            var tickNow = Environment.TickCount64;
            var samples = arrs.Where(o => tickNow - o.Tick < milliseconds).ToList();

            if (samples?.Count >= 2)
            {
                return samples[samples.Count - 1].SampleValue - samples[0].SampleValue;
            }
            else
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// Smallest step between consecutive samples, so a drop shows as a negative value: values
        /// 1, 3, 2 give steps 2 and -1, so -1. A negative span returns NaN at once; a zero span
        /// filters out every sample and also ends in NaN.
        /// </summary>
        public double GetEachSampleMinChangeValueWithinMilliSeconds(long milliseconds)
        {
            if (milliseconds < 0) return double.NaN;
            var arrs = _SampleQueue.ToList();

            var tickNow = Environment.TickCount64;
            var samples = arrs.Where(o => tickNow - o.Tick < milliseconds).ToList();

            if (samples?.Count >= 2)
            {
                double difValueMin = double.PositiveInfinity;
                for (int i = samples.Count -1; i > 0; i--)
                {
                    var item_i = samples[i].SampleValue- samples[i-1].SampleValue ;
                    if (item_i < difValueMin)
                    {
                        difValueMin = item_i;
                    }
                }
                return difValueMin;
            }
            else
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// Same walk as the minimum search, keeping the largest step: for values 1, 3, 2 this
        /// returns 2.
        /// </summary>
        public double GetEachSampleMaxChangeValueWithinMilliSeconds(long milliseconds)
        {
            if (milliseconds < 0) return double.NaN;
            var arrs = _SampleQueue.ToList();

            var tickNow = Environment.TickCount64;
            var samples = arrs.Where(o => tickNow - o.Tick < milliseconds).ToList();

            if (samples?.Count >= 2)
            {
                double difValueMax = double.NegativeInfinity;
                for (int i = samples.Count - 1; i > 0; i--)
                {
                    var item_i = samples[i].SampleValue - samples[i - 1].SampleValue;
                    if (item_i > difValueMax)
                    {
                        difValueMax = item_i;
                    }
                }
                return difValueMax;
            }
            else
            {
                return double.NaN;
            }
        }
    }

    /// <summary>
    /// Tick is taken when the object is constructed, not when it is queued; trimming and every
    /// windowed query use it as the sample's age.
    /// </summary>
    public class ValueSample
    {
        public double SampleValue { get; set; }

        public long Tick { get; set; } = Environment.TickCount64;
    }


    /// <summary>
    /// Each setter replaces its value and points ActionValue at the same new instance, so
    /// ActionValue follows whichever of open or closed was set last. Reset gives all three fresh
    /// defaults with NaN values.
    /// </summary>
    public class SwitchActionData
    {
        public SwitchActionValue OpenValue { get; private set; } = new SwitchActionValue();
        public SwitchActionValue ClosedValue { get; private set; } = new SwitchActionValue();
        public SwitchActionValue ActionValue { get; private set; } = new SwitchActionValue();

        public void SetOpenValue(PressureType pType, SwitchingValueType switchingValueType, 
            double open_kPa, double open_kPa_org, TPressureRange pRange)
        {
            OpenValue = new SwitchActionValue( open_kPa, open_kPa_org, switchingValueType, pType, pRange);
            ActionValue = OpenValue;
        }

        public void SetClosedValue(PressureType pType, SwitchingValueType switchingValueType, 
            double closed_kPa, double closed_kPa_org, TPressureRange pRange)
        {
            ClosedValue = new SwitchActionValue(closed_kPa, closed_kPa_org, switchingValueType, pType, pRange);
            ActionValue = ClosedValue;
        }

        public void Reset()
        {
            OpenValue = new SwitchActionValue();
            ClosedValue = new SwitchActionValue();
            ActionValue = new SwitchActionValue();
        }
    }

    /// <summary>
    /// The parameterless constructor leaves NaN values, the Pressure kind, the Gauge type and no
    /// range.
    /// </summary>
    public class SwitchActionValue 
    {
        public double Value_kPa { get; private set; } = double.NaN;
        public double Value_kPa_Org { get; private set; } = double.NaN;
        public SwitchingValueType SwitchingValueType { get; private set; } = SwitchingValueType.Pressure;
        public PressureType PType { get; private set; } = PressureType.Gauge;
        public TPressureRange PRange { get; private set; } = null;

        public SwitchActionValue() { }
        public SwitchActionValue(double value_kPa, double value_kPa_Org, SwitchingValueType switchingValueType, 
            PressureType pType, TPressureRange pRange)
        {
            Value_kPa = value_kPa;
            Value_kPa_Org = value_kPa_Org;
            SwitchingValueType = switchingValueType;
            PType = pType;
            PRange = pRange;
        }

        /// <summary>
        /// 按用户界面的显示精度规则返回的小数位数精度.
        /// </summary>
        /// <param name="pType"></param>
        /// <param name="pUnit"></param>
        /// <returns></returns>
        public int GetDecimals(PressureType pType, PressureUnit pUnit)
        {
            // Without a range there is nothing to size, so 0 decimals are returned.
            if (PRange == null) return 0;

            // The decimals come from a new TPressureRange built from PRange and updated to the
            // requested type and unit with its own Digits; PRange itself is not passed to Update.
            TPressureRange pRange = new TPressureRange(PRange);
            pRange.Update(pRange, pType, pUnit, pRange.Digits, 100.0);

            return pRange.Decimals;
        }
    }
}
