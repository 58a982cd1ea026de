using System;

namespace Obdalio.Business.ProcessFunctions
{
    /// <summary>
    /// 采样数据
    /// </summary>
    public class SampleData
    {
        /// <summary>
        /// 采样值
        /// </summary>
        public Double Value { get; private set; }

        /// <summary>
        /// 采样毫秒计数
        /// </summary>
        public Int64 TickCount_Milliseconds { get; private set; }

        /// <summary>
        /// 采样数据构造函数
        /// </summary>
        /// <param name="value"></param>
        public SampleData(Double value):this(value,Environment.TickCount64)
        { 
        }

        /// <summary>
        /// 采样数据构造函数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="tickCount_Milliseconds"></param>
        public SampleData(Double value, Int64 tickCount_Milliseconds)
        {
            this.Value = value;
            // Milliseconds from Environment.TickCount64, a monotonic count since system start,
            // used only for differences between samples.
            this.TickCount_Milliseconds = tickCount_Milliseconds;
        }
    }
}
