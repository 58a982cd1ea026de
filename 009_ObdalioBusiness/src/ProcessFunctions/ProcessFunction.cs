/*
 * Defines the shared life cycle of a processing step. Execute runs the subclass's
 * GetProcessedValue only while enabled and otherwise passes the input through, storing either
 * result in Result so subclasses can read their previous output. Toggling Enable clears state when
 * switched on, calls Disable when switched off, and then raises OnEnableChanged. Static helpers
 * trim timestamped samples to a time window and find the lowest and highest values to drop from an
 * average.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obdalio.Core;
using Obdalio.DotNetEx;

namespace Obdalio.Business.ProcessFunctions
{
    /// <summary>
    /// 处理函数类
    /// </summary>
    public abstract class ProcessFunction : IProcessFunction
    {
        /// <summary>
        /// 获取或设置是否激活
        /// </summary>
        public Boolean Enable 
        {
            get
            {
                return _Enable;
            }
            set
            {
                // Only an actual change has any effect, so assigning the same value raises no
                // event and clears nothing.
                if (value != _Enable)
                {
                    _Enable = value;
                    // Enabling starts from a clean state. Disabling calls Disable, which does
                    // nothing by default and leaves Result untouched.
                    if (value)
                        this.Clear();
                    else
                        this.Disable();

                    // The event is raised after the state has been cleared or disabled, and
                    // carries the new value.
                    if (OnEnableChanged != null)
                        OnEnableChanged(this, value);
                }
            }
        }

        /// <summary>
        /// 输出量目标变量
        /// </summary>
        public TVar TargetVar => _TargetVar;

        /// <summary>
        /// 获取是否外部更新目标变量
        /// </summary>
        public Boolean IsExternalUpdateTargetVar => _IsExternalUpdateTargetVar;

        /// <summary>
        /// 获取计算结果
        /// </summary>
        public Double Result => _Result;

        /// <summary>
        /// 获取物理单位
        /// </summary>
        public Unit Unit => _Unit;

        /// <summary>
        /// 事件-处理函数激活状态更改
        /// </summary>
        public event OnProcessFunctionEnableChangedHandler OnEnableChanged;

        #region 私有字段
        /// <summary>
        /// 激活状态
        /// </summary>
        private Boolean _Enable = false;

        /// <summary>
        /// 输出量目标变量
        /// </summary>
        protected readonly TVar _TargetVar = null;

        /// <summary>
        /// 是否外部更新目标变量
        /// </summary>
        protected Boolean _IsExternalUpdateTargetVar = false;

        /// <summary>
        /// 计算结果
        /// </summary>
        private Double _Result = Double.NaN;

        /// <summary>
        /// 物理单位
        /// </summary>
        private Unit _Unit = Unit.Empty;
        #endregion

        /// <summary>
        /// 处理函数类
        /// </summary>
        /// <param name="targetVar">目标变量</param>
        /// <param name="unit">单位</param>
        public ProcessFunction(TVar targetVar, Unit unit, Boolean targetVarMonitored = false)
        {
            _TargetVar = targetVar;
            _Unit = unit;
            _IsExternalUpdateTargetVar = targetVarMonitored;            
        }

        /// <summary>
        /// 计算
        /// </summary>
        /// <param name="inputValue">输入值</param>
        /// <param name="option">自定义选项</param>
        /// <returns>计算结果</returns>
        public Double Execute(Double inputValue, ProcessFunctionOptionBase option = null)
        {
            // A disabled function returns the input unchanged and stores it as Result.
            if (this.Enable)
            {
                _Result = GetProcessedValue(inputValue, option);
            }
            else
            {
                _Result = inputValue;
            }
            return _Result;
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            this.Clear();
        }

        /// <summary>
        /// 清除
        /// </summary>
        protected virtual void Clear()
        {
            // Subclasses extend this and call base.Clear, so Result returns to NaN.
            _Result = Double.NaN;
        }

        /// <summary>
        /// 被取消激活默认处理方法
        /// </summary>
        protected virtual void Disable()
        {
        }

        /// <summary>
        /// 通用处理方法
        /// </summary>
        /// <param name="value">输入值</param>
        /// <returns>处理后的值</returns>
        protected virtual Double GetProcessedValue(Double value)
        {
            // Subclasses override either overload. The option overload forwards here, so a
            // subclass that overrides neither yields NaN.
            return Double.NaN;
        }

        /// <summary>
        /// 通用处理方法
        /// </summary>
        /// <param name="value">输入值</param>
        /// <returns>处理后的值</returns>
        protected virtual Double GetProcessedValue(Double value, ProcessFunctionOptionBase option)
        {
            return GetProcessedValue(value);
        }

        /// <summary>
        /// 获取极值个数
        /// </summary>       
        /// <returns></returns>
        public static Int32 GetExtremumNumber(Int32 count)
        {
            // 等式：count - extremumNumber * 2 / count >= 0.8 (舍弃极值之后的数量与原数量相比需要大于80%，对调试值不会造成太大影响)             
            var extremumNumber = (Int32)Math.Ceiling((count - 9) / 10.0);
            // Example: 9 or fewer samples give 0 per end, 10 give 1, 30 give 3, and 50 or more
            // give 5.
            if (extremumNumber > 5) extremumNumber = 5;
            return extremumNumber;
        }

        /// <summary>
        /// 获取极值
        /// </summary>
        /// <param name="datas">数据</param>
        /// <param name="extremumNumber">极值数量</param>       
        /// <returns></returns>
        protected static List<Double> GetExtremum(List<SampleData> datas,
            Int32 extremumNumber)
        {
            var extremums = new List<Double>();
            // Returns an empty list unless there are at least 2 × extremumNumber samples.
            // Otherwise the result holds the extremumNumber lowest values followed by the
            // extremumNumber highest, in ascending order.
            if (extremumNumber <= 0 || datas.Count < extremumNumber * 2) return extremums;

            // 插入排序整理极值
            for (Int32 i = 0; i < extremumNumber * 2; i++)
            {
                // The first 2 × extremumNumber values are insertion-sorted to seed both halves.
                Int32 j = 0;
                for (; j < extremums.Count; j++)
                {
                    if (XMath.IsLess(datas[i].Value, extremums[j])) { break; }
                }
                extremums.Insert(j, datas[i].Value);
            }

            // 计算极值
            for (Int32 i = extremumNumber * 2; i < datas.Count; i++)
            {
                Int32 j;
                // A value below the highest entry of the low half replaces it and is inserted in
                // order within the low half. A value above the lowest entry of the high half
                // replaces that entry within the high half. Values in between are skipped.
                if (XMath.IsLess(datas[i].Value, extremums[extremumNumber - 1]))
                {
                    extremums.RemoveAt(extremumNumber - 1);
                    for (j = 0; j < extremumNumber - 1; j++)
                    {
                        if (XMath.IsLess(datas[i].Value, extremums[j])) { break; }
                    }
                }
                else if (XMath.IsGreater(datas[i].Value, extremums[extremumNumber]))
                {
                    extremums.RemoveAt(extremumNumber);
                    for (j = extremumNumber; j < extremums.Count; j++)
                    {
                        if (XMath.IsLess(datas[i].Value, extremums[j])) { break; }
                    }
                }
                else { continue; }

                extremums.Insert(j, datas[i].Value);
            }

            return extremums;
        }

        /// <summary>
        /// 获取按时间过滤的起始索引
        /// </summary>
        /// <param name="sampleDatas"></param>
        /// <param name="timeSeconds"></param>
        public static Int32 GetStartIndexByTime(List<SampleData> sampleDatas, Int32 timeSeconds)
        {
            Int32 i = 0;
            for (; i < sampleDatas.Count; i++)
            {
                // Ages are measured from the newest sample, so the loop stops at the first sample
                // younger than timeSeconds, and i − 1 is the newest sample at least that old.
                // Returns −1 for an empty list or when even the oldest sample is inside the
                // window, and Count − 1 when timeSeconds is 0 or less.
                if (TimeSpan.FromMilliseconds(sampleDatas.Last().TickCount_Milliseconds - sampleDatas[i].TickCount_Milliseconds).TotalSeconds < timeSeconds) { break; }
            }
            return i - 1;
        }
    }
}
