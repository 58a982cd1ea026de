/*
 * Runs one humidity measurement through a chain of named process variables and process functions.
 * InitializeProcessVariableManager creates variables such as SensorRaw, SensorTrimmed, Filtered,
 * Tared and Scaled, and points the PV and SV references at Tared. InitializeProcessFunctionManager
 * then adds filter, alarm, tare, stability and scale functions bound to those variables, and
 * creates a separate statistics function. Each SetProcessValues call stores the reading, executes
 * all functions, and copies their outputs back into the variables in RH. It then derives the
 * stability, over-range and alarm states and feeds the current PV into the statistics. Two locks
 * serialise changes to the digit count and to the variable values.
 */
using System;
using System.Collections.Generic;
using Obdalio.Business.ProcessFunctions;
using Obdalio.Core;

namespace Obdalio.Business.Humidity
{
    /// <summary>
    /// 表示一个湿度功能项
    /// </summary>
    public class HumidityFunctionalItem : BaseFunctionalItem
    {
        #region 变量
        /// <summary>
        /// 快速跟踪滤波的因子，相对于量程的比值
        /// </summary>
        public const double Filter_QuicklyFollow_FactorOfFS = 0.001;

        /// <summary>
        /// 上报湿度参数的锁对象
        /// </summary>
        protected Object _SetParametersLocker = new Object();

        /// <summary>
        /// 报警功能实例
        /// </summary>
        private Alarm _AlarmFunction = null;

        /// <summary>
        /// 稳定性功能实例
        /// </summary>
        private Stability _StabilityFunction = null;

        /// <summary>
        /// 统计功能实例
        /// </summary>
        private Statistics _StatisticsFunction = null;

        /// <summary>
        /// 设置过程变量的数值锁对象
        /// </summary>
        protected Object _SetProcessVarLocker = new Object();
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="innerRange"></param>
        public HumidityFunctionalItem(IChannel channel, TRange innerRange) : base(channel, TRange.Empty, new ProcessVariableManager(), new ProcessFunctionManager())
        {
            // The base constructor receives an empty range, and the real inner range is set here.
            Range = innerRange;
        }

        /// <summary>
        /// 设置物理量程小数位数
        /// </summary>
        /// <param name="newDigits"></param>
        /// <returns></returns>
        public virtual bool SetParameters(Int32 newDigits)
        {
            // Serialises changes to the digit count. Variable updates take a separate lock inside
            // UpdateProcessVars.
            lock (_SetParametersLocker)
            {
                // Acts only when the digit count changes. The method returns true either way.
                if (this.Digits != newDigits)
                {
                    Range.Digits = newDigits;

                    // The vars and values lists are built in parallel, so index i of one matches
                    // index i of the other. Missing variables are skipped in both lists together,
                    // which keeps the pairs aligned.
                    List<TVar> vars = new List<TVar>();
                    List<double> values = new List<double>();

                    var sensorRaw = VarMgr["SensorRaw"];
                    if (sensorRaw != null)
                    {
                        vars.Add(sensorRaw);
                        values.Add(sensorRaw.Value);
                    }

                    var sensorTrimed_InnerTypeAndUnit = VarMgr["SensorTrimmed_InnerTypeAndUnit"];
                    if (sensorTrimed_InnerTypeAndUnit != null)
                    {
                        vars.Add(sensorTrimed_InnerTypeAndUnit);
                        values.Add(sensorTrimed_InnerTypeAndUnit.Value);
                    }

                    var sensorTrimed = VarMgr["SensorTrimmed"];
                    if (sensorTrimed != null)
                    {
                        vars.Add(sensorTrimed);
                        values.Add(sensorTrimed.Value);
                    }

                    var filtered = VarMgr["Filtered"];
                    if (filtered != null)
                    {
                        vars.Add(filtered);
                        values.Add(filtered.Value);
                    }

                    var taredT = VarMgr["Tared"];
                    if (taredT != null)
                    {
                        vars.Add(taredT);
                        values.Add(taredT.Value);
                    }

                    // Re-applies each variable's current value with the new digits. Scaled is not
                    // in this list, so it keeps its old digits.
                    UpdateProcessVars(vars, Range.Digits, Range.Decimals, values);
                }
                return true;
            }
        }

        /// <summary>
        /// 设置内部测量量程
        /// </summary>
        /// <param name="range"></param>
        public void SetInnerRange(TRange range)
        {
            Range = range;
        }

        /// <summary>
        /// 快速跟踪的差值触发上限
        /// </summary>
        public double FilterQuickFollowDelta_RH
        {
            get
            {
                // Threshold as a fraction of the full span. For a span of 100 it gives 100 × 0.001
                // = 0.1.
                return Range.Span * Filter_QuicklyFollow_FactorOfFS;
            }
        }

        /// <summary>
        /// 初始化过程变量管理
        /// </summary>
        public override void InitializeProcessVariableManager()
        {
            // Each variable is created only if absent, so repeated calls keep existing variables
            // and their values.
            if (!VarMgr.ContainVariable("SensorRaw"))
            {
                TVar sensorRaw = new TVar(this.Range);
                VarMgr.AddVariable("SensorRaw", sensorRaw);
            }

            if (!VarMgr.ContainVariable("SensorTrimmed_InnerTypeAndUnit"))
            {
                TVar sensorTrimmed_InnerTypeAndUnit = new TVar(this.Range);
                VarMgr.AddVariable("SensorTrimmed_InnerTypeAndUnit", sensorTrimmed_InnerTypeAndUnit);
            }

            if (!VarMgr.ContainVariable("SensorTrimmed"))
            {
                TVar sensorTrimmed = new TVar(this.Range);
                VarMgr.AddVariable("SensorTrimmed", sensorTrimmed);
            }

            if (!VarMgr.ContainVariable("Filtered"))
            {
                TVar filtered = new TVar(this.Range);
                VarMgr.AddVariable("Filtered", filtered);
            }

            if (!VarMgr.ContainVariable("Tared"))
            {
                TVar taredT = new TVar(this.Range);
                VarMgr.AddVariable("Tared", taredT);
            }

            if (!VarMgr.ContainVariable("Scaled"))
            {
                TVar scaled = new TVar(this.Range);
                VarMgr.AddVariable("Scaled", scaled);
            }

            // Each call points PV back to Tared, even if Scale had switched it to Scaled.
            VarMgr.Ref.AddRefVar("PV", "Tared");
            VarMgr.Ref.AddRefVar("SV", "Tared");
        }

        /// <summary>
        /// 统计功能实例
        /// </summary>
        public Statistics Statistics { get => _StatisticsFunction; }

        /// <summary>
        /// 初始化过程函数管理。此方法应该在过程变量管理初始化完毕后调用。
        /// </summary>
        public override void InitializeProcessFunctionManager()
        {
            // Removing the handler before adding it keeps repeated initialisation from subscribing
            // the handler twice.
            FuncMgr.OnFunctionEnableChanged -= FuncMgr_OnFunctionEnableChanged;
            FuncMgr.OnFunctionEnableChanged += FuncMgr_OnFunctionEnableChanged;

            // Filter, Tare and Scale write into the variables created by
            // InitializeProcessVariableManager, so that method must run first. Alarm and Stability
            // keep their own results, which SetProcessValues reads.
            FuncMgr.AddFunction(new ProcessFunctions.Filter(VarMgr["Filtered"], HumidityUnit.RH));
            FuncMgr.AddFunction(_AlarmFunction = new ProcessFunctions.Alarm(HumidityUnit.RH));
            var currentTare = new ProcessFunctions.Tare(VarMgr["Tared"], HumidityUnit.RH);
            FuncMgr.AddFunction(currentTare);
            FuncMgr.AddFunction(_StabilityFunction = new ProcessFunctions.Stability(HumidityUnit.RH));
            FuncMgr.AddFunction(new ProcessFunctions.Scale(VarMgr["Scaled"], HumidityUnit.RH));

            // Statistics is not added to the function manager. SetProcessValues calls it
            // separately with the final PV, and it is linked to the same tare instance as the
            // chain.
            _StatisticsFunction = new ProcessFunctions.Statistics(HumidityUnit.RH);
            _StatisticsFunction.SetTare(currentTare);
        }

        /// <summary>
        /// Only a toggle of Scale changes anything. It decides from sender.Enable, not from the
        /// enable argument.
        /// </summary>
        private void FuncMgr_OnFunctionEnableChanged(IProcessFunction sender, bool enable)
        {
            bool resetStatisticsAndLimit = false;

            if (sender is ProcessFunctions.Scale)
            {
                resetStatisticsAndLimit = true;
                if (sender.Enable)
                {
                    // With Scale on, PV follows the scaled result. With Scale off, PV falls back
                    // to the tared value.
                    VarMgr.Ref.AddRefVar("PV", "Scaled");
                }
                else
                {
                    VarMgr.Ref.AddRefVar("PV", "Tared");
                }
            }

            // PV now comes from a different variable, so the statistics collected so far are
            // cleared.
            if (resetStatisticsAndLimit) _StatisticsFunction?.Reset();
        }

        /// <summary>
        /// 更新过程变量
        /// </summary>
        /// <param name="vars"></param>
        /// <param name="digits"></param>
        /// <param name="decimals"></param>
        /// <param name="values"></param>
        protected void UpdateProcessVars(IList<TVar> vars, Int32 digits, Int32 decimals, IList<double> values)
        {
            lock (_SetProcessVarLocker)
            {
                var index = 0;
                // If there are fewer values than vars, the extra vars are left untouched. Every
                // value is applied in RH regardless of the unit it came from.
                var lastIndex = values.Count;
                var rhUnit = HumidityUnit.RH;
                foreach (var item in vars)
                {
                    if (index < lastIndex) item.Reset(rhUnit, digits, decimals, values[index]);
                    index++;
                }
            }
        }

        /// <summary>
        /// 传递混合的过程值，返回是否传递成功
        /// </summary>
        /// <param name="hUnit"></param>
        /// <param name="processValues"></param>
        public bool SetProcessValues(HumidityUnit hUnit, params double[] processValues)
        {
            var sensorRaw = VarMgr["SensorRaw"];
            var sensorTrimmed_InnerTypeAndUnit = VarMgr["SensorTrimmed_InnerTypeAndUnit"];
            var sensorTrimmed = VarMgr["SensorTrimmed"];
            // Re-initialises if any of SensorRaw, SensorTrimmed_InnerTypeAndUnit or SensorTrimmed
            // is missing, then looks the three up again.
            if (!(sensorRaw != null && sensorTrimmed_InnerTypeAndUnit != null) || sensorTrimmed == null)
            {
                InitializeProcessVariableManager();
                sensorRaw = VarMgr["SensorRaw"];
                sensorTrimmed_InnerTypeAndUnit = VarMgr["SensorTrimmed_InnerTypeAndUnit"];
                sensorTrimmed = VarMgr["SensorTrimmed"];
            }

            // processValues must hold at least one element. Index 0 is the trimmed reading in
            // hUnit, and an optional index 1 is the raw reading.
            var currentValue = processValues[0];
            sensorTrimmed_InnerTypeAndUnit?.UpdateValue(currentValue, hUnit);
            if (processValues.Length > 1 && sensorRaw != null)
            {
                sensorRaw.UpdateValue(processValues[1], hUnit);
            }

            var pv = Core.Unit.Convert(currentValue, hUnit, HumidityUnit.RH);
            if (sensorTrimmed != null)
            {
                // Stores the trimmed reading converted into the range's unit. The function chain
                // then runs on that stored value.
                sensorTrimmed.Reset(Range.Unit, Digits, Decimals, currentValue, hUnit);
                pv = FuncMgr.ExecuteAll(sensorTrimmed.Value);
            }

            var currentVars = new List<TVar>();
            var currentValues = new List<double>();
            // Collects the variables the functions produced and writes them back with the current
            // digits and decimals.
            FuncMgr.GetAvailableVars(currentVars, currentValues);
            UpdateProcessVars(currentVars, Digits, Decimals, currentValues);

            IsStabled = _StabilityFunction != null ? _StabilityFunction.IsStabled : false;
            // The over-range check uses the value stored in hUnit against the range option's
            // limits.
            IsOverRange = (sensorTrimmed_InnerTypeAndUnit.Value < Range.Option.LowLimit) || sensorTrimmed_InnerTypeAndUnit.Value > Range.Option.HighLimit;
            AlarmStatus = _AlarmFunction != null ? _AlarmFunction.AlarmStatus : AlarmStatus.None;

            // Runs last, so the statistics see PV after every function in the chain has executed.
            _StatisticsFunction?.Execute(VarMgr.Ref.PV.Value);
            return true;
        }
    }
}
