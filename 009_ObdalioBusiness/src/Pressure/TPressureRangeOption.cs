/*
 * Pressure range option that stores its limits twice: in kPa together with a pressure type, and as
 * base limits in a chosen display unit. SetRangeLimit takes kPa limits and derives the display
 * limits through Helper.ConvertPressureValue. Convert first re-expresses the stored kPa limits
 * under a new pressure type, then reuses SetRangeLimit to refresh the display limits, so the kPa
 * values remain the source for both.
 */
using System;
using Obdalio.Core;

namespace Obdalio.Business.Pressure
{
    /// <summary>
    /// 压力量程选项类
    /// </summary>
    public class TPressureRangeOption : TRangeOption
    {
        /// <summary>
        /// 压力量程选项类的空对象
        /// </summary>
        public static readonly TPressureRangeOption Empty = new TPressureRangeOption(0, 0);

        /// <summary>
        /// The kPa limits start as negative and positive infinity, meaning unbounded, until
        /// SetRangeLimit replaces them.
        /// </summary>
        private double _LowLimit_kPa;
        private double _HighLimit_kPa;
        private PressureType _PType;
        private PressureUnit _PUnit;

        /// <summary>
        /// 下限 数值。kPa单位
        /// </summary>
        public virtual double LowLimit_kPa
        {
            get { return _LowLimit_kPa; }
            protected set { _LowLimit_kPa = value; }
        }

        /// <summary>
        /// 上限 数值
        /// </summary>
        public virtual double HighLimit_kPa
        {
            get { return _HighLimit_kPa; }
            protected set { _HighLimit_kPa = value; }
        }

        /// <summary>
        /// 压力类型属性
        /// </summary>
        public virtual PressureType PType
        {
            get { return _PType; }
            protected set { _PType = value; }
        }

        /// <summary>
        /// 压力单位属性
        /// </summary>
        public virtual PressureUnit PUnit
        {
            get { return _PUnit; }
            protected set { _PUnit = value; }
        }

        /// <summary>
        /// 压力量程选项类构造函数
        /// </summary>
        /// <param name="minDigits"></param>
        /// <param name="maxDigits"></param>
        public TPressureRangeOption(int minDigits, int maxDigits)
            : base(minDigits, maxDigits)
        {
            LowLimit_kPa = Double.NegativeInfinity;
            HighLimit_kPa = Double.PositiveInfinity;
            PType = PressureType.Null;
            PUnit = PressureUnit.kPa;
        }

        /// <summary>
        /// 压力量程选项类构造函数
        /// </summary>
        /// <param name="option"></param>
        public TPressureRangeOption(TPressureRangeOption option)
            : base(option.LowLimit, option.HighLimit, option.DigitsMin, option.DigitsMax)
        {
            // Copies the base limits and digit bounds through the base constructor, then copies
            // the pressure-specific fields here.
            LowLimit_kPa = option.LowLimit_kPa;
            HighLimit_kPa = option.HighLimit_kPa;
            PType = option.PType;
            PUnit = option.PUnit;
        }

        /// <summary>
        /// Writes all six values together, so the kPa limits and the display limits always come
        /// from the same call.
        /// </summary>
        private void SetRangeLimit(PressureType pType, PressureUnit pUnit, double lowLimit_kPa, double highLimit_kPa, double lowLimit, double highLimit)
        {
            PType = pType;
            PUnit = pUnit;
            LowLimit_kPa = lowLimit_kPa;
            HighLimit_kPa = highLimit_kPa;
            LowLimit = lowLimit;
            HighLimit = highLimit;
        }

        /// <summary>
        /// 设置量程限。
        /// </summary>
        /// <param name="pType">压力类型</param>
        /// <param name="pUnit">压力单位</param>
        /// <param name="lowLimit_kPa">下限值。kPa单位</param>
        /// <param name="highLimit_kPa">上限值。kPa单位</param>
        public void SetRangeLimit(PressureType pType, PressureUnit pUnit, double lowLimit_kPa, double highLimit_kPa)
        {
            // Converts from kPa to pUnit while passing the same pressure type as both source and
            // target.
            double lowLimit = Helper.ConvertPressureValue(lowLimit_kPa, PressureUnit.kPa, pType, pUnit, pType);
            double highLimit = Helper.ConvertPressureValue(highLimit_kPa, PressureUnit.kPa, pType, pUnit, pType);
            SetRangeLimit(pType, pUnit, lowLimit_kPa, highLimit_kPa, lowLimit, highLimit);
        }

        /// <summary>
        /// 转换量程限的值。以kPa单位存储。
        /// </summary>
        /// <param name="pUnit">压力单位</param>
        /// <param name="pType">压力类型</param>
        public void Convert(PressureUnit pUnit, PressureType pType)
        {
            // Runs while PType still holds the old type, converting the kPa limits from the old
            // type to the new one. SetRangeLimit then stores the new type.
            LowLimit_kPa = Helper.ConvertPressureValue(LowLimit_kPa, PressureUnit.kPa, PType, PressureUnit.kPa, pType);
            HighLimit_kPa = Helper.ConvertPressureValue(HighLimit_kPa, PressureUnit.kPa, PType, PressureUnit.kPa, pType);
            SetRangeLimit(pType, pUnit, LowLimit_kPa, HighLimit_kPa);
        }
    }
}
