/*
 * Holds one temperature channel's processing chain: a sensor (inner) range, a display (outer)
 * range TRange, named variables in VarMgr and a chain of process functions in FuncMgr.
 * InitializeProcessVariableManager must run before InitializeProcessFunctionManager, since the
 * functions are built around the Filtered, Tared and Scaled variables. Each SetProcessValues call
 * stores the sensor readings, runs the function chain on the trimmed value in Celsius, writes the
 * results back in the display unit and resolution, and refreshes stability, over-range, alarm and
 * statistics state. SetParameters changes the display unit or digits and re-expresses stored
 * values from their Celsius form.
 */
using System;
using System.Collections.Generic;
using Obdalio.Core;

namespace Obdalio.Business.Temperature
{
    /// <summary>
    /// 温度功能项
    /// </summary>
    public class TemperatureFunctionalItem : BaseFunctionalItem
    {

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="channel">通道对象</param>
        /// <param name="innerRange">内部量程，即传感器量程</param>
        public TemperatureFunctionalItem(IChannel channel, TTemperatureRange innerRange)
            : base(channel, TTemperatureRange.Empty, new ProcessVariableManager(), new ProcessFunctionManager())
        {
            // TRange is a separate object built from innerRange, so TRange.Update in SetParameters
            // acts on it and not on the InnerRange instance; the base receives
            // TTemperatureRange.Empty until the TRange setter replaces Range.
            InnerRange = innerRange;
            TRange = new TTemperatureRange(innerRange);
        }

        /// <summary>
        /// 内部量程，即传感器量程
        /// </summary>
        public TTemperatureRange InnerRange { get; protected set; }

        private TTemperatureRange _TRange;
        /// <summary>
        /// 外部量程
        /// </summary>
        public TTemperatureRange TRange
        {
            get => _TRange;
            protected set
            {
                _TRange = value;
                // Keeps the base class Range in step with TRange on every assignment.
                Range = value;
            }
        }

        /// <summary>
        /// 温度单位
        /// </summary>
        public TemperatureUnit TUnit
        {
            get => TRange.TUnit;
        }

        protected object _SetParametersLocker = new object();

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="newTUnit">新的温度单位</param>
        /// <param name="newDigits">新的分辨率</param>
        /// <returns>过程值是否需要更新了，即是否需要主动调用SetProcessValues(...)再次更新</returns>
        public virtual bool SetParameters(TemperatureUnit newTUnit, int newDigits)
        {
            lock (_SetParametersLocker)
            {
                // When unit and digits already match, the body is skipped; the method returns true
                // on every path.
                if ((TUnit != newTUnit) || (Digits != newDigits))
                {
                    // The outer range is rebuilt from the sensor range with the new unit and
                    // digits; its Digits and Decimals then feed the downstream variables below.
                    TRange.Update(InnerRange, newTUnit, newDigits);

                    List<TTemperatureVar> tVarList = new List<TTemperatureVar>();
                    List<double> pVarList = new List<double>();

                    /* 原始值无需改变，强制单位及分辨率将使得真实值再次被计算，并作用于随后的处理功能 */
                    TTemperatureVar rawVar = VarMgr["SensorRaw"] as TTemperatureVar;
                    // Sensor-side variables are re-expressed in the inner unit from their stored
                    // Celsius value, so the reading itself is unchanged and only its presentation
                    // is reset.
                    if (rawVar != null)
                    {
                        // The sensor-side variables keep the sensor unit and resolution.
                        rawVar.Reset(InnerRange.TUnit, InnerRange.Digits, InnerRange.Decimals, rawVar.Value_C, TemperatureUnit.C);
                    }

                    TTemperatureVar sensorTrimmedVar_I = VarMgr["SensorTrimmed_InnerTypeAndUnit"] as TTemperatureVar;
                    if (sensorTrimmedVar_I != null)
                    {
                        sensorTrimmedVar_I.Reset(InnerRange.TUnit, InnerRange.Digits, InnerRange.Decimals, sensorTrimmedVar_I.Value_C, TemperatureUnit.C);
                    }

                    TTemperatureVar sensorTrimmedVar = VarMgr["SensorTrimmed"] as TTemperatureVar;
                    if (sensorTrimmedVar != null)
                    {
                        // tVarList and pVarList are filled in step so index i of each refers to
                        // the same variable; UpdateProcessVars pairs them by position.
                        tVarList.Add(sensorTrimmedVar);
                        pVarList.Add(sensorTrimmedVar.Value_C);
                    }

                    TTemperatureVar filteredVar = VarMgr["Filtered"] as TTemperatureVar;
                    if (filteredVar != null)
                    {
                        tVarList.Add(filteredVar);
                        pVarList.Add(filteredVar.Value_C);
                    }

                    TTemperatureVar tareVar = VarMgr["Tared"] as TTemperatureVar;
                    if (tareVar != null)
                    {
                        tVarList.Add(tareVar);
                        pVarList.Add(tareVar.Value_C);
                    }

                    /* 新的单位和分辨率、进行数据显示 */
                    UpdateProcessVars(tVarList, newTUnit, TRange.Digits, TRange.Decimals, pVarList, TemperatureUnit.C);
                }
                return true;
            }

        }

        public void SetInnerRange(TTemperatureRange range)
        {
            // Replaces both ranges and discards any unit or digits chosen through SetParameters;
            // variables already in VarMgr are not rebuilt, because this method does not touch
            // VarMgr.
            InnerRange = range;
            TRange = new TTemperatureRange(range);
        }

        /// <summary>
        /// 快速跟随变化门限相对于满量程的系数
        /// </summary>
        public const double Filter_QuicklyFollow_FactorOfFS = 0.001;

        /// <summary>
        /// 快速跟随变化门限（温差）（℃）
        /// </summary>
        public double FilterQuickFollowDelta_C
        {
            get
            {
                // The threshold is 0.1% of the sensor span in Celsius, e.g. a span of 200 ℃ gives
                // 0.2 ℃.
                return InnerRange.Span_C * Filter_QuicklyFollow_FactorOfFS;
            }
        }

        public override void InitializeProcessVariableManager()
        {
            // Each variable is created only if its name is absent, so repeated calls keep existing
            // variables and their values. Sensor-side variables use the inner range;
            // SensorTrimmed, Filtered and Tared use the outer range.
            if (!VarMgr.ContainVariable("SensorRaw"))
            {
                TTemperatureVar sensorRawVar = new TTemperatureVar(InnerRange);
                VarMgr.AddVariable("SensorRaw", sensorRawVar);
            }

            if (!VarMgr.ContainVariable("SensorTrimmed_InnerTypeAndUnit"))
            {
                TTemperatureVar sensorTrimmedVar_InnerTypeAndUnit = new TTemperatureVar(InnerRange);
                VarMgr.AddVariable("SensorTrimmed_InnerTypeAndUnit", sensorTrimmedVar_InnerTypeAndUnit);
            }

            if (!VarMgr.ContainVariable("SensorTrimmed"))
            {
                TTemperatureVar sensorTrimmedVar = new TTemperatureVar(TRange);
                VarMgr.AddVariable("SensorTrimmed", sensorTrimmedVar);
            }

            if (!VarMgr.ContainVariable("Filtered"))
            {
                TTemperatureVar filteredVar = new TTemperatureVar(TRange);
                VarMgr.AddVariable("Filtered", filteredVar);
            }


            if (!VarMgr.ContainVariable("Tared"))
            {
                TTemperatureVar tareVar = new TTemperatureVar(TRange);
                VarMgr.AddVariable("Tared", tareVar);
            }


            if (!VarMgr.ContainVariable("Scaled"))
            {
                // Scaled is a plain TVar rather than a TTemperatureVar, so it carries no Celsius
                // value; SetProcessValues allows for that when feeding statistics.
                TVar scaledVar = new TVar(TRange);
                VarMgr.AddVariable("Scaled", scaledVar);
            }

            // PV and SV start out mapped to Tared; the enable handler later maps PV to Scaled or
            // back to Tared.
            VarMgr.Ref.AddRefVar("PV", "Tared");
            VarMgr.Ref.AddRefVar("SV", "Tared");
        }

        private ProcessFunctions.Alarm _AlarmFunction = null;
        private ProcessFunctions.Stability _StabilityFunction = null;
        private ProcessFunctions.Statistics _StatisticsFunction = null;

        public ProcessFunctions.Statistics Statistics
        {
            get => _StatisticsFunction;
        }

        public override void InitializeProcessFunctionManager()
        {
            // Removing the handler before adding it keeps a single subscription when this method
            // runs more than once, since C# delegate removal matches on the same method and
            // target.
            FuncMgr.OnFunctionEnableChanged -= new OnProcessFunctionEnableChangedHandler(FuncMgr_OnFunctionEnableChanged);
            FuncMgr.OnFunctionEnableChanged += new OnProcessFunctionEnableChangedHandler(FuncMgr_OnFunctionEnableChanged);

            // Filtered and Tared must already exist in VarMgr, so InitializeProcessVariableManager
            // has to run first.
            FuncMgr.AddFunction(new ProcessFunctions.Filter(VarMgr["Filtered"], TemperatureUnit.C));
            FuncMgr.AddFunction(_AlarmFunction = new ProcessFunctions.Alarm(TemperatureUnit.C));

            ProcessFunctions.Tare tare = new ProcessFunctions.Tare(VarMgr["Tared"], TemperatureUnit.C);
            FuncMgr.AddFunction(tare);
            FuncMgr.AddFunction(_StabilityFunction = new ProcessFunctions.Stability(TemperatureUnit.C));
            FuncMgr.AddFunction(new ProcessFunctions.Scale(VarMgr["Scaled"], TemperatureUnit.C));

            // Statistics is not added to FuncMgr, so ExecuteAll does not run it; SetProcessValues
            // calls it directly with the PV value, and SetTare links it to the Tare function
            // created above.
            _StatisticsFunction = new ProcessFunctions.Statistics(TemperatureUnit.C);
            _StatisticsFunction.SetTare(tare);
        }

        private void FuncMgr_OnFunctionEnableChanged(IProcessFunction sender, bool enable)
        {
            bool resetStatistics = false;
            // Only toggling Scale matters here: PV follows Scaled while it is enabled and Tared
            // otherwise, and statistics are reset because the quantity PV reports has changed.
            if (sender is ProcessFunctions.Scale)
            {
                resetStatistics = true;
                if (sender.Enable)
                {
                    VarMgr.Ref.AddRefVar("PV", "Scaled");
                }
                else
                {
                    VarMgr.Ref.AddRefVar("PV", "Tared");
                }
            }

            if (resetStatistics) _StatisticsFunction?.Reset();
        }


        protected object _SetProcessVarLocker = new object();
        protected void UpdateProcessVars(IList<TTemperatureVar> temperatureVars, TemperatureUnit targetTemperatureUnit, int digits, int decimals, IList<double> values,
            TemperatureUnit srcTemperatureUnit)
        {
            lock (_SetProcessVarLocker)
            {
                int ii = 0;
                int count = values.Count;
                foreach (TTemperatureVar var in temperatureVars)
                {
                    // Variables and values are paired by position; variables beyond the last value
                    // are left untouched, e.g. three variables with two values reset only the
                    // first two.
                    if (ii < count) var.Reset(targetTemperatureUnit, digits, decimals, values[ii], srcTemperatureUnit);
                    ii++;
                }
            }
        }


        /// <summary>
        /// 设置过程值
        /// </summary>
        /// <param name="tUnit">单位</param>
        /// <param name="processValues">过程值，Channel ADC校准时processVals[0]为Sensor Trimmed</param>
        /// <returns>更新了过程值返回true，没有更新返回false</returns>
        public bool SetProcessValues(TemperatureUnit tUnit, params double[] processValues)
        {
            TTemperatureVar sensorRawVar = VarMgr["SensorRaw"] as TTemperatureVar;
            TTemperatureVar sensorTrimmedVar_I = VarMgr["SensorTrimmed_InnerTypeAndUnit"] as TTemperatureVar;
            TTemperatureVar sensorTrimmedVar = VarMgr["SensorTrimmed"] as TTemperatureVar;

            // If any of the three sensor variables is missing, the variable manager is initialized
            // and the lookups are repeated.
            if (!((sensorRawVar != null) && (sensorTrimmedVar_I != null) && (sensorTrimmedVar != null)))
            {
                InitializeProcessVariableManager();
                sensorRawVar = VarMgr["SensorRaw"] as TTemperatureVar;
                sensorTrimmedVar_I = VarMgr["SensorTrimmed_InnerTypeAndUnit"] as TTemperatureVar;
                sensorTrimmedVar = VarMgr["SensorTrimmed"] as TTemperatureVar;
            }

            // processValues must hold at least one element; index 0 is the trimmed sensor value
            // and the optional index 1 the raw value, both in tUnit.
            double sensorTrimmedValue = processValues[0];

            sensorTrimmedVar_I?.UpdateValue(sensorTrimmedValue, tUnit);
            if (processValues.Length > 1)
            {
                sensorRawVar?.UpdateValue(processValues[1], tUnit);
            }

            double value = TemperatureUnit.ConvertToCelsius(sensorTrimmedValue, tUnit);

            if (sensorTrimmedVar != null)
            {
                // SensorTrimmed is converted from tUnit into the outer unit and resolution, and
                // its Celsius value is what the function chain starts from.
                sensorTrimmedVar.Reset(TUnit, Digits, Decimals, sensorTrimmedValue, tUnit);
                value = FuncMgr.ExecuteAll(sensorTrimmedVar.Value_C);
            }

            List<TTemperatureVar> availableVars = new List<TTemperatureVar>();
            List<double> availableValues = new List<double>();
            // FuncMgr fills the variables its functions produced together with their results,
            // which are written back in the outer unit and resolution, treating the results as
            // Celsius.
            FuncMgr.GetAvailableVars<TTemperatureVar>(availableVars, availableValues);
            UpdateProcessVars(availableVars, TUnit, Digits, Decimals, availableValues, TemperatureUnit.C);

            IsStabled = (_StabilityFunction != null) ? _StabilityFunction.IsStabled : false;
            // Over-range is judged on the inner-unit trimmed value against the inner range's
            // option limits; a NaN value compares false on both sides, so it is not reported as
            // over range.
            IsOverRange = sensorTrimmedVar_I.Value < InnerRange.Option.LowLimit || sensorTrimmedVar_I.Value > InnerRange.Option.HighLimit;
            AlarmStatus = (_AlarmFunction != null) ? _AlarmFunction.AlarmStatus : ProcessFunctions.AlarmStatus.Discharged;

            // PV is a TTemperatureVar while it maps to Tared, giving a Celsius value; when it maps
            // to the plain TVar Scaled, its Value is used as is.
            _StatisticsFunction?.Execute(VarMgr.Ref.PV is TTemperatureVar pvVar ? pvVar.Value_C : VarMgr.Ref.PV.Value);

            return true;
        }
    }
}
