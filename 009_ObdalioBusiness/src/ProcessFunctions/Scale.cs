/*
 * Converts an input value into output units through a transfer function built from input and
 * output ranges, and writes the result into the target variable when one is attached. All
 * SetConfig overloads funnel into the eight-argument version. That version rebuilds the transfer
 * function, resets the target variable's unit and digits, and clears the result on every call. The
 * base is constructed with external target updating set to false, and GetProcessedValue updates
 * the target itself.
 */
using Obdalio.Business.Config;
using Obdalio.Business.XferFunction;
using Obdalio.Core;
using Obdalio.DotNetEx;

namespace Obdalio.Business.ProcessFunctions
{
    /// <summary>
    /// 标定处理函数
    /// </summary>
    public class Scale : ProcessFunction
    {
        /// <summary>
        /// 获取或设置配置
        /// </summary>
        public ScaleConfig Config { get; set; } = new ScaleConfig();

        /// <summary>
        /// 标计方程
        /// </summary>
        private TXferFunction _TXferFunction = new TStandardXferFunction(XferFunType.Linear, Double.NaN, Double.NaN, Double.NaN, Double.NaN);

        /// <summary>
        /// 标定处理函数
        /// </summary>
        /// <param name="targetVar">目标变量</param>
        /// <param name="unit">物理单位</param>
        public Scale(TVar targetVar, Unit unit) : base(targetVar, unit, false)
        {
        }

        /// <summary>
        /// 处理方法
        /// </summary>
        /// <param name="value">输入值</param>
        /// <returns>处理后的值</returns>
        protected override Double GetProcessedValue(Double value)
        {
            // The transfer function does the mapping; this class adds only the write to TargetVar.
            Double result = _TXferFunction.GetNominalOutput(value);
            // Without a target variable, the result is only returned and kept in Result.
            TargetVar?.UpdateValue(result);
            return result;
        }

        /// <summary>
        /// 设置配置
        /// </summary>
        /// <param name="insideFunType">内部标计函数类型</param>
        /// <param name="inputLrv">输入变量量程下限</param>
        /// <param name="inputUrv">输入变量量程上限</param>
        /// <param name="outputLrv">输出变量量程下限</param>
        /// <param name="outputUrv">输出变量量程上限</param>
        public void SetConfig(XferFunType insideFunType,
            Double inputLrv,
            Double inputUrv,
            Double outputLrv,
            Double outputUrv)
        {
            // Uses the same function type for the inside and outside functions.
            SetConfig(insideFunType, insideFunType, inputLrv, inputUrv, outputLrv, outputUrv);
        }

        /// <summary>
        /// 设置配置
        /// </summary>
        /// <param name="insideFunType">内部标计函数类型</param>
        /// <param name="outsideFunType">外部标计函数类型</param>
        /// <param name="inputLrv">输入变量量程下限</param>
        /// <param name="inputUrv">输入变量量程上限</param>
        /// <param name="outputLrv">输出变量量程下限</param>
        /// <param name="outputUrv">输出变量量程上限</param>
        public void SetConfig(XferFunType insideFunType,
            XferFunType outsideFunType,
            Double inputLrv,
            Double inputUrv,
            Double outputLrv,
            Double outputUrv)
        {
            // Passes no output unit and zero decimals; TargetVar is still reset with those values.
            SetConfig(insideFunType, outsideFunType, inputLrv, inputUrv, outputLrv, outputUrv, Unit.Empty, 0);
        }

        /// <summary>
        /// 设置配置
        /// </summary>        
        /// <param name="insideFunType">内部标计函数类型</param>
        /// <param name="inputLrv">输入变量量程下限</param>
        /// <param name="inputUrv">输入变量量程上限</param>
        /// <param name="outputLrv">输出变量量程下限</param>
        /// <param name="outputUrv">输出变量量程上限</param>
        public void SetConfig(XferFunType insideFunType,
            Double inputLrv,
            Double inputUrv,
            Double outputLrv,
            Double outputUrv,
            Unit outputUnit,
            Int32 outputDecimals)
        {
            SetConfig(insideFunType, insideFunType, inputLrv, inputUrv, outputLrv, outputUrv, outputUnit, outputDecimals);
        }

        /// <summary>
        /// 设置配置
        /// </summary>
        /// <param name="insideFunType">内部标计函数类型</param>
        /// <param name="outsideFunType">外部标计函数类型</param>
        /// <param name="inputLrv">输入变量量程下限</param>
        /// <param name="inputUrv">输入变量量程上限</param>
        /// <param name="outputLrv">输出变量量程下限</param>
        /// <param name="outputUrv">输出变量量程上限</param>
        public void SetConfig(XferFunType insideFunType,
            XferFunType outsideFunType,
            Double inputLrv,
            Double inputUrv,
            Double outputLrv,
            Double outputUrv,
            Unit outputUnit,
            Int32 outputDecimals)
        {
            // Unlike the other functions, this makes no change check: every call replaces the
            // transfer function and clears Result.
            _TXferFunction = new TStandardXferFunction(insideFunType, outsideFunType, inputLrv, inputUrv, outputLrv, outputUrv);

            // The width passed to TargetVar.Reset is the larger XMath.Integerbits of the two
            // output bounds plus outputDecimals, so the wider bound decides; for example, 3 + 2 =
            // 5.
            Int32 outputIntegerbits = Math.Max(XMath.Integerbits(outputLrv), XMath.Integerbits(outputUrv));
            TargetVar?.Reset(outputUnit, outputIntegerbits + outputDecimals, outputDecimals, Double.NaN);
            Clear();
        }

        /// <summary>
        /// 设置配置
        /// </summary>        
        /// <param name="insideFunType">内部标计函数类型</param>
        /// <param name="inRange">输入范围</param>
        /// <param name="outRange">输出范围</param>
        public void SetConfig(XferFunType insideFunType, TRange inRange, TRange outRange)
        {
            SetConfig(insideFunType, insideFunType, inRange, outRange);
        }

        /// <summary>
        /// 设置配置
        /// </summary>        
        /// <param name="insideFunType">内部标计函数类型</param>
        /// <param name="outsideFunType">外部标计函数类型</param>
        /// <param name="inRange">输入范围</param>
        /// <param name="outRange">输出范围</param>
        public void SetConfig(XferFunType insideFunType, XferFunType outsideFunType, TRange inRange, TRange outRange)
        {
            // The input range's unit and decimals are not used; only the output range's unit and
            // decimals reach TargetVar.
            SetConfig(insideFunType, outsideFunType, inRange.LRV, inRange.URV, outRange.LRV, outRange.URV, outRange.Unit, outRange.Decimals);
        }

        /// <summary>
        /// 设置配置
        /// </summary>
        /// <param name="config">标定参数配置数据结构</param>
        public void SetConfig(ScaleConfig config)
        {
            Config = config;

            // Enabling may clear once here; the SetConfig call below clears again regardless.
            this.Enable = config.Enable;

            // Only the input range is converted into this function's unit; the output bounds are
            // used as configured, in OutputUnit.
            var inputLrv = Units.Convert(config.InputLrv, config.InputUnit, this.Unit);
            var inputUrv = Units.Convert(config.InputUrv, config.InputUnit, this.Unit);

            this.SetConfig(config.InsideFunType, config.OutsideFunType, inputLrv, inputUrv, config.OutputLrv, config.OutputUrv, config.OutputUnit, config.OutputDecimals);
        }
    }
}
