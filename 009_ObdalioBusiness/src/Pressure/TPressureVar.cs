/*
 * Pressure variable that pairs each value with a pressure type and a pressure unit. Values are
 * converted between gauge and absolute by adding or subtracting the atmosphere, expressed in the
 * value's own unit. Any type other than Absolute counts as the non-absolute side. UpdateValue and
 * Reset first adjust for the pressure type in the source unit, then convert the unit. PUnit and
 * the base Unit are kept in step, so setting one updates the other.
 */
using System;
using System.Text;
using Obdalio.Core;

namespace Obdalio.Business.Pressure
{
    /// <summary>
    /// 压力过程变量类
    /// </summary>
    public class TPressureVar : TVar
    {
        private PressureType _PType = PressureType.Null;
        private PressureUnit _PUnit;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TPressureVar()
        {
            // Overrides the field default of Null with Unknown, and sets the unit through PUnit so
            // the base Unit matches.
            PType = PressureType.Unknown;
            PUnit = PressureUnit.kPa;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TPressureVar(PressureType pType, PressureUnit pUnit, int digits, int decimals, double value)
            : base(Unit.Empty, digits, decimals, value)
        {
            PType = pType;
            PUnit = pUnit;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TPressureVar(PressureType pType, PressureUnit pUnit, int digits, int decimals)
            : this(pType, pUnit, digits, decimals, Double.NaN)
        { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="range"></param>
        public TPressureVar(TPressureRange range)
            : base(range)
        {
            PType = range.PType;
            PUnit = range.PUnit;
        }
        /// <summary>
        /// 压力类型
        /// </summary>
        public PressureType PType
        {
            get { return _PType; }
            protected set { _PType = value; }
        }
        /// <summary>
        /// 压力单位
        /// </summary>
        public virtual PressureUnit PUnit
        {
            get { return _PUnit; }
            // Also writes the base Unit, so base-class code that reads the unit sees the pressure
            // unit.
            protected set { _PUnit = value; base.Unit = value; }
        }
        /// <summary>
        /// 数值单位
        /// </summary>
        public override Unit Unit
        {
            get { return PUnit; }
            // Only pressure units are accepted. Assigning any other unit is ignored, and PUnit
            // keeps its value.
            protected set { var unit = value as PressureUnit; if (unit != null) { PUnit = unit; } }
        }
        /// <summary>
        /// 数值单位文字
        /// </summary>
        public override string UnitText
        {
            // The suffix ".a" marks absolute pressure, giving for example "kPa .a". Other types
            // leave a trailing space, as in "kPa ".
            get { return (((Unit)PUnit) == null ? "" : ((Unit)PUnit).Name) + " " + (this.PType == PressureType.Absolute ? ".a" : ""); }
        }

        /// <summary>
        /// 传入的数值是否与自己的数值类型一致，否则转换
        /// </summary>
        /// <param name="srcValue">原始数值</param>
        /// <param name="srcUnit">原始数值单位</param>
        /// <param name="srcPType">原始数值压力类型</param>
        /// <param name="atmospherekPa">当前大气压，单位kPa</param>
        public void UpdateValue(double srcValue, PressureUnit srcUnit, PressureType srcPType, double atmospherekPa)
        {
            // The type adjustment runs in the source unit first. UpdateValue then converts the
            // result into this variable's unit.
            srcValue = ValueConvertWithPType(srcValue, srcUnit, srcPType, this.PType, atmospherekPa);
            UpdateValue(srcValue, srcUnit);
        }


        /// <summary>
        /// 返回当前数值换算为绝压后的值，以kPa为单位（表压时加上大气压）
        /// </summary>
        /// <param name="atmospherekPa"></param>
        /// <returns></returns>
        public double ConvertToAbsolutePressureWithkPa(double atmospherekPa)
        {
            if (PType == PressureType.Absolute)
            {
                return this.Value_kPa;
            }
            else
            {
                // For example, a gauge value of 100 kPa with an atmosphere of 101.325 kPa returns
                // 201.325.
                return this.Value_kPa + atmospherekPa;
            }
        }

        /// <summary>
        /// 重置当前变量的单位，小数位等信息。
        /// </summary>
        /// <param name="targetPType">目标压力类型</param>
        /// <param name="targetUnit">目标压力单位</param>
        /// <param name="targetDigits">目标总的小数位数</param>
        /// <param name="targetDecimals">目标小数点后的小数位数</param>
        /// <param name="srcValue">原始变量数值</param>
        /// <param name="srcPType">原始变量压力类型</param>
        /// <param name="srcUnit">原始变量压力单位</param>
        /// <param name="atmospherekPa">当前大气压，单位kPa</param>
        public void Reset(PressureType targetPType, PressureUnit targetUnit, int targetDigits, int targetDecimals, double srcValue, PressureType srcPType, PressureUnit srcUnit, double atmospherekPa)
        {
            // The atmosphere is applied in srcUnit before the unit conversion, so both steps use
            // one unit. For example, gauge 100 kPa becomes 201.325 kPa absolute at 101.325, and
            // only then is it converted to targetUnit.
            srcValue = ValueConvertWithPType(srcValue, srcUnit, srcPType, targetPType, atmospherekPa);
            this.PType = targetPType;
            this.PUnit = targetUnit;
            this.Value = Unit.Convert(srcValue, srcUnit, targetUnit);
            this.Digits = targetDigits;
            this.Decimals = targetDecimals;
        }

        /// <summary>
        /// 设置压力类型。会根据具体差异调整数值（表压和绝压之间的差异）
        /// </summary>
        /// <param name="var"></param>
        /// <param name="targetPType"></param>
        /// <param name="atmospherekPa"></param>
        public static void SetPType(TPressureVar var, PressureType targetPType, double atmospherekPa)
        {
            // A null variable, or one without a unit, is left unchanged, including its type.
            if (var != null && var.PUnit != null)
            {
                if (var.PType == PressureType.Absolute && targetPType != PressureType.Absolute)
                {
                    // The atmosphere is converted into the variable's own unit, so the value can
                    // be changed in place without a unit conversion.
                    var atmospherePressure = PressureUnit.ConvertFromKPa(atmospherekPa, var.PUnit);
                    var.Value -= atmospherePressure;
                }
                else if (var.PType != PressureType.Absolute && targetPType == PressureType.Absolute)
                {
                    var atmospherePressure = PressureUnit.ConvertFromKPa(atmospherekPa, var.PUnit);
                    var.Value += atmospherePressure;
                }
                // The type is set even when both types are non-absolute and no value adjustment
                // was needed.
                var.PType = targetPType;
            }
        }

        /// <summary>
        /// 根据压力类型，转换数值到目标压力类型
        /// </summary>
        /// <param name="srcValue"></param>
        /// <param name="srcUnit"></param>
        /// <param name="srcPType"></param>
        /// <param name="targetPType"></param>
        /// <param name="atmospherekPa"></param>
        /// <returns></returns>
        public static double ValueConvertWithPType(double srcValue, PressureUnit srcUnit, PressureType srcPType, PressureType targetPType, double atmospherekPa)
        {
            // Only a switch across the absolute boundary changes the value. Gauge to gauge, or
            // absolute to absolute, returns the input unchanged.
            if (targetPType == PressureType.Absolute && srcPType != PressureType.Absolute)
            {
                //转换为绝压
                double atmospherePressure = PressureUnit.ConvertFromKPa(atmospherekPa, srcUnit);
                srcValue += atmospherePressure;
            }
            else if (targetPType != PressureType.Absolute && srcPType == PressureType.Absolute)
            {
                double atmospherePressure = PressureUnit.ConvertFromKPa(atmospherekPa, srcUnit);
                srcValue -= atmospherePressure;
            }
            return srcValue;
        }

        /// <summary>
        /// 复制变量
        /// </summary>
        /// <param name="srcVar"></param>
        public override void CopyFrom(TVar srcVar)
        {
            // Sources that are not pressure variables are ignored, so nothing is copied from them.
            var src = srcVar as TPressureVar;
            if (src != null)
            {
                // Copies the value and digits first, then the pressure type and unit. PUnit is
                // written last, so the base Unit ends up as the source's pressure unit.
                this.Reset(src.Unit, src.Digits, src.Decimals, src.Value);
                this.PType = src.PType;
                this.PUnit = src.PUnit;
            }
        }

        /// <summary>
        /// 返回当前数值+单位
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return String.Format("{0} {1}", ValueText, UnitText);
        }

        /// <summary>
        /// 传入的数值是否与自己的数值单位一致，否则转换
        /// </summary>
        /// <param name="srcValue">原始数值</param>
        /// <param name="srcUnit">原始数值单位</param>
        public void UpdateValue(double srcValue, PressureUnit srcUnit)
        {
            // Converts the unit only. The pressure type is not adjusted here, and the overload
            // that takes a type handles that.
            Value = Unit.Convert(srcValue, srcUnit, PUnit);
        }

        /// <summary>
        /// 返回当前数值，以kPa为单位
        /// </summary>
        public double Value_kPa
        {
            get
            {
                // Derived on every read from the current Value and PUnit. It is never stored.
                return PressureUnit.ConverttoKPa(Value, PUnit);
            }
        }
    }
}
