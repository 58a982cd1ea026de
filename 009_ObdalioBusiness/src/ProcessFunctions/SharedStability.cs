/*
 * Keeps one timestamped sample buffer that feeds several named Stability evaluators, each with its
 * own stability time. Every valid value is appended, and each enabled evaluator is handed the tail
 * of the buffer covering its window. Afterwards, the buffer is trimmed only up to what the widest
 * window still needs. A NaN or infinite value empties the buffer and resets every evaluator.
 */
using Obdalio.Core;

namespace Obdalio.Business.ProcessFunctions
{
    /// <summary>
    /// 共享稳定处理类
    /// </summary>
    public class SharedStability
    {
        /// <summary>
        /// 采样保存数据
        /// </summary>
        private readonly List<SampleData> _SampleData = new List<SampleData>();

        private Dictionary<string, Stability> stabilities= new Dictionary<string, Stability>(2);

        /// <summary>
        /// 共享稳定处理类
        /// </summary>
        public SharedStability()
        {            
        }

        /// <summary>
        /// 设置稳定值
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="stabilityType">稳定类型</param>
        /// <param name="stabilityValue">稳定值
        /// 基于斜率时，是斜率值，单位为“度/秒”；
        /// 基于数值时，是变化值</param>
        /// <param name="stabilityTimeSeconds">稳定时间(秒)</param>
        public void SetStability(string key,
            StabilityType stabilityType,
            double stabilityValue,
            int stabilityTimeSeconds)
        {
            Stability stabilityItem;
            // An existing entry keeps its accumulated state and only receives new settings; a new
            // entry starts enabled with no unit.
            if (stabilities.ContainsKey(key))
                stabilityItem = stabilities[key];
            else
                stabilityItem = new Stability(Unit.Empty) { Enable = true };

            stabilityItem.SetConfig(stabilityType, stabilityValue, stabilityTimeSeconds);
            stabilities[key] = stabilityItem;

        }

        /// <summary>
        /// 移除稳定值
        /// </summary>
        /// <param name="key">键</param>       
        public void RemoveStability(string key)
        {
            if (stabilities.ContainsKey(key))
                stabilities.Remove(key);
        }

        /// <summary>
        /// Removes all evaluators but leaves the buffered samples in place.
        /// </summary>
        public void ClearStability()
        {
            stabilities.Clear();
        }

        /// <summary>
        /// 设置当前值
        /// </summary>
        /// <param name="value">当前值</param>
        public void SetValue(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                this.Clear();
                return;
            }

            lock (_SampleData)
            {
                _SampleData.Add(new SampleData(value));

                // maxIndex ends as the smallest start index over the enabled evaluators, so
                // trimming does not remove samples that another evaluator's window still needs.
                var maxIndex = int.MaxValue;
                foreach (var stabilityItem in stabilities.Values)
                {
                    if (stabilityItem.Enable == false) { continue; }

                    // 按时间计算采样值
                    var index = ProcessFunction.GetStartIndexByTime(_SampleData, stabilityItem.GetStabilityTimeSeconds());
                    // A −1 from any evaluator brings maxIndex below zero and blocks trimming for
                    // this call.
                    if (index < maxIndex)
                        maxIndex = index;

                    // −1 means the buffer does not yet span this evaluator's window, so it is not
                    // calculated.
                    if (index >= 0)
                    {
                        var sampleDatas = _SampleData;
                        if (index > 0)
                        {
                            // A copy of the tail is passed; with index 0, the live buffer itself
                            // is passed.
                            sampleDatas = _SampleData.GetRange(index, sampleDatas.Count - index);
                        }
                        stabilityItem.Calculate(sampleDatas);
                    }
                }

                // 清理
                if (maxIndex != int.MaxValue && maxIndex > 0)
                {
                    _SampleData.RemoveRange(0, maxIndex);
                }
            }
        }

        /// <summary>
        /// 获取数值稳定性
        /// </summary>
        public Stability this[string key]
        {
            get
            {
                // Unknown keys return null instead of throwing.
                if (stabilities.ContainsKey(key))
                    return stabilities[key];
                else
                    return null;
            }
        }

        /// <summary>
        /// 清除
        /// </summary>
        private void Clear()
        {
            // Called on invalid input; each evaluator's Reset runs under the same lock as
            // sampling.
            lock (_SampleData)
            {
                _SampleData.Clear();
                foreach (var stabilityItem in stabilities.Values)
                {
                    stabilityItem.Reset();
                }
            }
        }
    }
}
