/*
 * Holds one pressure channel's ranges and process variables, and runs each new reading through a
 * chain of process functions. InnerRange is the sensor's own range. PRange is a separate copy that
 * SetParameters reshapes to the display type, unit and digits, and the base Range follows PRange.
 * Readings enter through SetProcessValues, which stores the sensor values, converts the trimmed
 * value to the display basis and runs FuncMgr over it in kPa. It then writes the function outputs
 * back into their variables and sets stability, over-range, alarm and statistics. The function
 * setup fetches by name variables that InitializeProcessVariableManager creates, so those
 * variables need to exist first.
 */
using System;
using System.Collections.Generic;
using Obdalio.Core;
using Obdalio.Comm;
using Obdalio.Protocols;
using Obdalio.DotNetEx;
using Obdalio.Business.ProcessFunctions;
using Obdalio.Business.Methods;

namespace Obdalio.Business.Pressure
{
    public class PressureFunctionalItem : BaseFunctionalItem
    {
        /// <summary>
        /// Placeholder item with no channel, built on TPressureRange.Empty and Guid.Empty.
        /// </summary>
        public static readonly PressureFunctionalItem Empty = new PressureFunctionalItem(null, TPressureRange.Empty);

        /// <summary>
        /// Fraction of the inner span used by FilterQuickFollowDelta_kPa; for a 0 to 200 kPa range
        /// the jump threshold is 200 × 0.001 = 0.2 kPa.
        /// </summary>
        public const double Filter_QuicklyFollow_FactorOfFS = 0.001;

        /// <summary>
        /// 通道传感器量程设置
        /// </summary>
        public TPressureRange InnerRange { get; protected set; }

        private TPressureRange _PRange;
        /// <summary>
        /// 用于显示的压力量程，将 InnerRange 转换为相应的压力类型、压力单位和显示位数后产生
        /// </summary>
        public TPressureRange PRange
        {
            get => _PRange;
            protected set
            {
                _PRange = value;
                // Setting the display range also replaces the base class Range, so code working
                // through the base type sees the display range rather than InnerRange.
                Range = value;
            }
        }

        /// <summary>
        /// 显示用压力单位
        /// </summary>
        public PressureUnit PUnit => PRange.PUnit;

        /// <summary>
        /// 显示用压力类型
        /// </summary>
        public virtual PressureType PType => PRange.PType;

        /// <summary>
        /// 是否为绝压模式
        /// </summary>
        public bool IsAbsolute => PRange.IsAbsolute;

        /// <summary>
        /// Serializes SetParameters so that two changes of type, unit or digits cannot interleave
        /// their range update and value conversion.
        /// </summary>
        protected object _SetParametersLocker = new object();

        /// <summary>
        /// 是否为自动量程功能项
        /// </summary>
        public bool IsAutoRange { get; protected set; } = false;

        /// <summary>
        /// Offset in kPa added to the atmosphere when an absolute sensor is shown as gauge; it is
        /// set by ZeroGaugePressureForAbsoluteRange or directly by SetAbsDelta_kPa.
        /// </summary>
        public double AbsDelta_kPa { get; protected set; }

        public void SetAbsDelta_kPa(double refValue_kPa)
        {
            AbsDelta_kPa = refValue_kPa;
        }

        #region 报警功能

        /// <summary>
        /// Alarm and Stability are kept here as well as in FuncMgr so that SetProcessValues can
        /// read their status after each run; Statistics is held only here and is run separately.
        /// </summary>
        Alarm? _AlarmFunction = null;

        Stability? _StabilityFunction = null;

        Statistics? _StatisticsFunction = null;

        #endregion   

        /// <summary>
        /// Guards UpdateProcessVars, which both SetParameters and SetProcessValues call, so that
        /// each batch of variables is reset as a whole.
        /// </summary>
        protected object _SetProcessVarLocker = new object();

        #region 读数速率控制

        (int, int) _ReadingRate = (0, 0);

        /// <summary>
        /// 当前读数速率控制参数
        /// </summary>
        public (int Seconds, int Count) ReadingRate
        {
            get => _ReadingRate;
            private set => _ReadingRate = value;
        }

        /// <summary>
        /// 设置读数速率
        /// </summary>
        /// <param name="seconds"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public bool SetReadingRate(int seconds, int count)
        {
            // Returns true only when a channel exists, the channel offers an
            // IMeasuringRateSettingMethod, and that method accepts the setting; the cached
            // ReadingRate changes only on success.
            if (Channel != null)
            {
                var method = Channel.MethodMgr.GetMethod<IMeasuringRateSettingMethod>();
                if (method != null)
                {
                    if (method.SetReadingRate(seconds, count))
                    {
                        ReadingRate = (seconds, count);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 设置读数速率（异步命令）
        /// </summary>
        /// <param name="seconds"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public bool SetReadingRateAsync(int seconds, int count)
        {
            // Nothing is queued when the request matches the cached rate; ReadingRate itself
            // changes later, when the queued command reaches ChangeReadingRate and SetReadingRate
            // succeeds.
            if (count != ReadingRate.Count || seconds != ReadingRate.Seconds)
            {
                var moduleObj = Channel?.Module as BaseModule;
                if (moduleObj != null)
                {
                    // Seconds and count travel boxed in the command's dictionary and are unboxed
                    // by ChangeReadingRate.
                    var cmd = new AsyncCommand("ReadingRate", 2, ChangeReadingRate, null, new()
                    {
                        { "Seconds", seconds },
                        { "Count", count },
                    });
                    moduleObj.AsyncCommandMgr.Add(cmd);
                }
            }
            // Returns true whether or not a command was queued, including when the channel or
            // module is missing.
            return true;
        }

        /// <summary>
        /// Callback for the queued command; returns false when the channel is gone or either key is
        /// missing, otherwise the result of the synchronous SetReadingRate.
        /// </summary>
        bool ChangeReadingRate(AsyncCommand cmd)
        {
            if (Channel != null && 
                cmd.BindingObjDictionary.TryGetValue("Seconds", out var s) && 
                cmd.BindingObjDictionary.TryGetValue("Count", out var c))
                return SetReadingRate((int)s, (int)c);
            return false;
        }
        #endregion

        public PressureFunctionalItem(Guid id, IChannel? channel, TPressureRange innerRange) :
            base(id, channel, TRange.Empty, new ProcessVariableManager(), new ProcessFunctionManager())
        {
            InnerRange = innerRange;

            // The base starts with TRange.Empty; assigning PRange a copy of innerRange replaces
            // it, so later changes to the display range leave InnerRange untouched.
            PRange = new TPressureRange(innerRange);
        }

        public PressureFunctionalItem(IChannel? channel, TPressureRange innerRange)
            : this(Guid.Empty, channel, innerRange)
        {

        }

        #region 参数和过程值更新

        /// <summary>
        /// 更新压力类型配置
        /// </summary>
        /// <param name="newPType"></param>
        /// <param name="newDigits"></param>
        /// <returns></returns>
        public virtual bool SetParameters(PressureType newPType, PressureUnit newPUnit, int newDigits)
        {
            lock (_SetParametersLocker)
            {
                // When type, unit and digits all match, nothing is changed and true is still
                // returned.
                if (PUnit != newPUnit || PType != newPType || Digits != newDigits)
                {
                    // A change of type resets statistics, because the earlier samples were taken
                    // on the old basis.
                    if (PType != newPType)
                    {
                        _StatisticsFunction?.Reset();
                    }

                    // The old type is saved before UpdatePRange, because PType reads from PRange
                    // and changes with it.
                    PressureType bak = PType;

                    UpdatePRange(newPType, newPUnit, newDigits);

                    // The current kPa values of the four display variables are read before they
                    // are reset. The two lists stay paired by index, because a variable missing
                    // from VarMgr adds to neither list.
                    var pVars = new List<TPressureVar>(6);
                    var values = new List<double>(6);

                    #region 采用 Kpa 进行运算    
                    TPressureVar? pVar = VarMgr["SensorTrimmed"] as TPressureVar;
                    if (pVar != null)
                    {
                        pVars.Add(pVar);
                        values.Add(pVar.Value_kPa);
                    }

                    pVar = VarMgr["Filtered"] as TPressureVar;
                    if (pVar != null)
                    {
                        pVars.Add(pVar);
                        values.Add(pVar.Value_kPa);
                    }

                    pVar = VarMgr["Tared"] as TPressureVar;
                    if (pVar != null)
                    {
                        pVars.Add(pVar);
                        values.Add(pVar.Value_kPa);
                    }

                    pVar = VarMgr["HeightCorrect"] as TPressureVar;
                    if (pVar != null)
                    {
                        pVars.Add(pVar);
                        values.Add(pVar.Value_kPa);
                    }

                    // Defaults to 100 kPa when no Atm variable exists.
                    double atm = 100;
                    TPressureVar? atmVar = VarMgr["Atm"] as TPressureVar;
                    if (atmVar != null)
                    {
                        atm = atmVar.Value_kPa;
                    }

                    // Converts each saved value from the old type in kPa to the new type, unit and
                    // precision.
                    UpdateProcessVars(pVars, newPType, newPUnit, PRange.Digits, PRange.Decimals, values, bak, PressureUnit.kPa, atm); 
                    #endregion
                }
                return true;
            }
        }

        /// <summary>
        /// Reshapes PRange from InnerRange with the default 100 kPa atmosphere; the auto-range
        /// subclass overrides this to update every range pair.
        /// </summary>
        protected virtual void UpdatePRange(PressureType newPType, PressureUnit newPUnit, int newDigits)
        {
            PRange.Update(InnerRange, newPType, newPUnit, newDigits);
        }

        public void UpdateAtmosphere(double atm, PressureUnit pUnit)
        {
            TPressureVar? atmVar = VarMgr["Atm"] as TPressureVar;
            if (atmVar != null)
            {               
                // The atmosphere is stored in kPa whatever unit it arrives in; nothing happens
                // when no Atm variable exists.
                double atm_kPa = PressureUnit.ConverttoKPa(atm, pUnit);
                atmVar.UpdateValue(atm_kPa, PressureUnit.kPa);
            }
        }

        /// <summary>
        /// 以当前实际压力值为参考压力，将绝压类型功能项的输出归零
        /// </summary>
        public void ZeroGaugePressureForAbsoluteRange(double referencePressure_kPa)
        {
            // Applies only to a sensor whose own range is absolute; otherwise AbsDelta_kPa keeps
            // its value.
            if (InnerRange.PType == PressureType.Absolute)
            {
                TPressureVar? atmVar = VarMgr["Atm"] as TPressureVar;
                TPressureVar? gaugePressureVar = VarMgr["SensorTrimmed_InnerTypeAndUnit"] as TPressureVar;

                if (atmVar != null && gaugePressureVar != null)
                {
                    // Example: a trimmed sensor reading of 101.3 kPa, Atm 100 kPa and reference 0
                    // give 1.3 kPa, so SetProcessValues uses 101.3 kPa as the atmosphere for a
                    // gauge display, equal to that reading.
                    AbsDelta_kPa = gaugePressureVar.Value_kPa - atmVar.Value_kPa - referencePressure_kPa;
                }
            }
        }

        /// <summary>
        /// 5 % of the inner range's largest magnitude; with a MaxAbsValue of 200 kPa the zero zone
        /// is ±10 kPa.
        /// </summary>
        static readonly float s_ZeroLimitOfFS = 0.05f;

        /// <summary>
        /// 是否受到零限制
        /// </summary>
        public bool IsZeroLimitedMatched
        {
            get
            {
                bool limited = false;
                // Absolute display ranges are never zero-limited; for other types the result is
                // true when the Filtered variable is missing or its kPa value lies inside the
                // zone.
                if (!PRange.IsAbsolute)
                {
                    limited = true;

                    TPressureVar? filteredVar = VarMgr["Filtered"] as TPressureVar;
                    if (filteredVar != null)
                    {
                        double p = filteredVar.Value_kPa;
                        if (Math.Abs(p) > PressureUnit.ConverttoKPa(InnerRange.MaxAbsValue * s_ZeroLimitOfFS, InnerRange.PUnit))
                        {
                            limited = false;
                        }
                    }
                }
                return limited;
            }
        }

        /// <summary>
        /// 读数波动 FS% 超过这个值，过滤器就会直接跳转到最新的读数显示，而不是更新为过滤后的读数，这样可以快速跟随
        /// </summary>
        public double FilterQuickFollowDelta_kPa  => InnerRange.Span_kPa*Filter_QuicklyFollow_FactorOfFS;

        #endregion

        #region 过程变量管理和过程值更新功能

        /// <summary>
        /// 初始化过程变量列表
        /// </summary>
        public override void InitializeProcessVariableManager()
        {
            // Each variable is added only when absent, so repeated calls keep the existing ones;
            // sensor-side variables are built on InnerRange and display-side ones on PRange.
            if (!VarMgr.ContainVariable("SensorRaw"))
            {
                TPressureVar pVar = new TPressureVar(InnerRange);
                VarMgr.AddVariable("SensorRaw", pVar);
            }

            if (!VarMgr.ContainVariable("SensorTrimmed_InnerTypeAndUnit"))
            {
                TPressureVar pVar = new TPressureVar(InnerRange);
                VarMgr.AddVariable("SensorTrimmed_InnerTypeAndUnit", pVar);
            }

            if (!VarMgr.ContainVariable("SensorTrimmed"))
            {
                TPressureVar pVar = new TPressureVar(PRange);
                VarMgr.AddVariable("SensorTrimmed", pVar);
            }

            if (!VarMgr.ContainVariable("Filtered"))
            {
                TPressureVar pVar = new TPressureVar(PRange);
                VarMgr.AddVariable("Filtered", pVar);
            }

            if (!VarMgr.ContainVariable("Tared"))
            {
                TPressureVar pVar = new TPressureVar(PRange);
                VarMgr.AddVariable("Tared", pVar);
            }

            if (!VarMgr.ContainVariable("HeightCorrect"))
            {
                TPressureVar pVar = new TPressureVar(PRange);
                VarMgr.AddVariable("HeightCorrect", pVar);
            }

            if (!VarMgr.ContainVariable("Scaled"))
            {
                TVar scaledVar = new TVar(PRange);
                VarMgr.AddVariable("Scaled", scaledVar);
            }

            // Atm is absolute in kPa and starts at 100 kPa, the same default used elsewhere when
            // it is missing.
            if (!VarMgr.ContainVariable("Atm"))
            {
                TPressureVar atmVar = new TPressureVar(PressureType.Absolute, PressureUnit.kPa, 6, 3);
                atmVar.UpdateValue(100.0);
                VarMgr.AddVariable("Atm", atmVar);
            }

            // PV and SV both start on HeightCorrect; PV moves to Scaled when the Scale function is
            // enabled.
            VarMgr.Ref.AddRefVar("PV", "HeightCorrect");
            VarMgr.Ref.AddRefVar("SV", "HeightCorrect");
        }

        public Statistics? Statistics => _StatisticsFunction;

        public override void InitializeProcessFunctionManager()
        {
            // Unsubscribing first keeps a repeated call from attaching the handler twice.
            FuncMgr.OnFunctionEnableChanged -= FuncMgr_OnFunctionEnableChanged;
            FuncMgr.OnFunctionEnableChanged += FuncMgr_OnFunctionEnableChanged;

            // Each function that is given a variable writes to it, and all of them work in kPa;
            // Alarm and Stability get no variable, and in this class only their status is read.
            FuncMgr.AddFunction(new Filter(VarMgr["Filtered"], PressureUnit.kPa));
            FuncMgr.AddFunction(_AlarmFunction = new Alarm(PressureUnit.kPa));
            var tareFunction = new Tare(VarMgr["Tared"], PressureUnit.kPa);
            FuncMgr.AddFunction(tareFunction);
            FuncMgr.AddFunction(new HeightCorrection(VarMgr["HeightCorrect"], PressureUnit.kPa));
            FuncMgr.AddFunction(_StabilityFunction = new Stability(PressureUnit.kPa));
            FuncMgr.AddFunction(new Scale(VarMgr["Scaled"], PressureUnit.kPa));

            // Statistics is not added to FuncMgr; it is tied to the Tare function and receives the
            // PV value at the end of SetProcessValues.
            _StatisticsFunction = new Statistics(PressureUnit.kPa);
            _StatisticsFunction.SetTare(tareFunction);
        }

        /// <summary>
        /// 处理功能项状态变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="enable"></param>
        private void FuncMgr_OnFunctionEnableChanged(IProcessFunction sender, bool enable)
        {
            // Only Scale affects PV. Enabling it points PV at Scaled and disabling it points PV
            // back at HeightCorrect; in both cases statistics are reset because the PV source
            // changed.
            bool isStatRelative = false;
            if (sender is Scale scale)
            {
                isStatRelative = true;
                if (sender.Enable)
                {                
                    VarMgr.Ref.AddRefVar("PV", "Scaled");
                }
                else
                {
                    VarMgr.Ref.AddRefVar("PV", "HeightCorrect");
                }
            }

            if (isStatRelative) _StatisticsFunction?.Reset();
        }

        /// <summary>
        /// 更新过程变量列表中的所有变量
        /// </summary>
        /// <param name="pressureVars"></param>
        /// <param name="targetPressureType"></param>
        /// <param name="targetPressureUnit"></param>
        /// <param name="values"></param>
        /// <param name="srcPressureType"></param>
        protected void UpdateProcessVars(IList<TPressureVar> pressureVars,
            PressureType targetPressureType, PressureUnit targetPressureUnit, int digits, int decimals,
            IList<double> values, PressureType srcPressureType, PressureUnit srcPressureUnit, double atmosphere_kPa)
        {
            // Variables and values are paired by index; variables beyond the value count are left
            // unchanged.
            lock (_SetProcessVarLocker)
            {
                int i = 0;
                int valueCount = values.Count;

                foreach (TPressureVar var in pressureVars)
                {
                    if (i < valueCount)
                        var.Reset(targetPressureType, targetPressureUnit, digits, decimals, values[i], srcPressureType, srcPressureUnit, atmosphere_kPa);
                    i++;
                }
            }
        }

        /// <summary>
        /// 设置指定压力类型的原始压力值
        /// </summary>
        /// <param name="processValues"></param>
        public virtual bool SetProcessValues(PressureType pType, PressureUnit pUnit, params double[] processValues)
        {
            // If any of the three sensor-side variables is missing, the variable set is
            // initialized and all three are fetched again.
            TPressureVar? sensorVar = VarMgr["SensorRaw"] as TPressureVar;
            TPressureVar? sensorVar_TU = VarMgr["SensorTrimmed_InnerTypeAndUnit"] as TPressureVar;
            TPressureVar? trimmedVar = VarMgr["SensorTrimmed"] as TPressureVar;
            if (sensorVar == null || sensorVar_TU == null || trimmedVar == null)
            {
                InitializeProcessVariableManager();
                sensorVar = VarMgr["SensorRaw"] as TPressureVar;
                sensorVar_TU = VarMgr["SensorTrimmed_InnerTypeAndUnit"] as TPressureVar;
                trimmedVar = VarMgr["SensorTrimmed"] as TPressureVar;
            }

            // For absolute pressure in a unit whose type is not Ordinary, negative inputs are set
            // to 0 inside the array passed in.
            if(pType == PressureType.Absolute && pUnit.PUnitType != PressureUnitType.Ordinary)
            {
                for (int i = 0; i < processValues.Length; i++)
                {
                    if (processValues[i] < 0) processValues[i] = 0;
                }
            }

            double atmosphere_kPa = 100;
            TPressureVar? atmVar = VarMgr["Atm"] as TPressureVar;
            if (atmVar != null) atmosphere_kPa = atmVar.Value_kPa;

            // processValues must hold at least one value. The first is the trimmed reading and an
            // optional second is the raw reading, and both are stored with the given type and
            // unit.
            double trimmed = processValues[0];
            sensorVar_TU?.UpdateValue(trimmed, pUnit, pType, atmosphere_kPa);
            if (processValues.Length > 1)
                sensorVar?.UpdateValue(processValues[1], pUnit, pType, atmosphere_kPa);


            #region 求得基于绝压 0 kPa 大气压下的 100 KPa

            // For an absolute sensor shown as gauge, AbsDelta_kPa shifts the atmosphere, so a zero
            // set by ZeroGaugePressureForAbsoluteRange takes effect here.
            if (InnerRange.PType == PressureType.Absolute && PRange.PType == PressureType.Gauge)
                atmosphere_kPa = atmosphere_kPa + this.AbsDelta_kPa;

            #endregion

            double trimmed_kpa = PressureUnit.ConverttoKPa(trimmed, pUnit);
            if (trimmedVar != null)
            {
                // The trimmed reading is converted to the display type, unit and precision and
                // then run through FuncMgr in kPa. The option carries the display type, the
                // shifted atmosphere and whether the display is non-absolute.
                trimmedVar.Reset(this.PType, this.PUnit, this.Digits, this.Decimals, trimmed, pType, pUnit, atmosphere_kPa);
                var option = new ProcessFunctionOption_Pressure(PRange.PType, double.NaN, atmosphere_kPa, PRange.PType != PressureType.Absolute);
                trimmed_kpa = FuncMgr.ExecuteAll(trimmedVar.Value_kPa, option);
            }

            // Each available function output is gathered with its variable and written back in the
            // display type and unit.
            List<TPressureVar> pressureVars = new List<TPressureVar>();
            List<double> values = new List<double>();
            FuncMgr.GetAvailableVars<TPressureVar>(pressureVars, values);                                                                       
            UpdateProcessVars(pressureVars, this.PType, this.PUnit, this.Digits, this.Decimals, values, this.PType, PressureUnit.kPa, atmosphere_kPa);

            // Without a Stability function the item is reported as not stable.
            IsStabled = _StabilityFunction != null ? _StabilityFunction.IsStabled : false;

            // Over-range compares the incoming reading, in the sensor's type and unit, with the
            // inner range's limits. An inner module with a gauge range starting at or above 0 kPa
            // drops the low limit, so negative readings there are not over-range. An absolute
            // display value below 0 kPa also counts as over-range.
            double lowLimit = InnerRange.Option.LowLimit;
            bool isLC = Channel?.Module.IsInnerModule ?? false;
            if(isLC)
            {
                if(InnerRange.PType == PressureType.Gauge && InnerRange.LRV_kPa >= 0)
                {
                    lowLimit = double.NegativeInfinity;
                }
            }

            // 过量程
            this.IsOverRange =  sensorVar_TU?.Value < lowLimit
                                || sensorVar_TU?.Value > InnerRange.Option.HighLimit
                                || (trimmedVar != null && trimmedVar.PType == PressureType.Absolute && trimmedVar?.Value_kPa <0);

            // Without an Alarm function the status is Qualified.
            AlarmStatus = _AlarmFunction?.AlarmStatus ?? Obdalio.Business.ProcessFunctions.AlarmStatus.Qualified;

            // Statistics follows whichever variable PV refers to, HeightCorrect or Scaled.
            _StatisticsFunction?.Execute(VarMgr.Ref.PV.Value);

            return true;
        }
        #endregion
    }
}
