/*
 * Pressure range that adds a pressure type, a pressure unit, a pressure-specific option and a
 * range level on top of TRange. The Unit and Option overrides route through PUnit and
 * PressureOption, so the base members and the pressure members return the same objects. The static
 * Update reshapes one range from another under a new type, unit and digits. It shifts values by an
 * atmosphere when moving between absolute and non-absolute and recomputes the range level. Other
 * static helpers report whether a unit fits the digits and what the over-range limits are.
 */
using System;
using System.Linq;
using System.Text;
using Obdalio.Core;
using Obdalio.DotNetEx;

namespace Obdalio.Business.Pressure
{
    /// <summary>
    /// 压力量程
    /// </summary>
    public class TPressureRange : TRange
    {
        /// <summary>
        /// Starts as Unknown, so a type that was never set matches none of G, A, D or S.
        /// </summary>
        private PressureType _PType = PressureType.Unknown;

        /// <summary>
        /// 压力类型
        /// </summary>
        public PressureType PType
        {
            get { return _PType; }
            protected set { _PType = value; }
        }

        private PressureUnit _PUnit;
        public virtual PressureUnit PUnit
        {
            get
            {
                return _PUnit;
            }
            protected set
            {
                _PUnit = value;
                // Also writes the base Unit, so base-class code sees the same unit.
                base.Unit = value;
            }
        }

        public override Unit Unit
        {
            get
            {
                return PUnit;
            }
            protected set
            {
                // Units that are not PressureUnit are ignored and leave PUnit unchanged.
                PressureUnit? pUnit = value as PressureUnit;
                if (pUnit != null)
                {
                    this.PUnit = pUnit;
                }
            }
        }

        /// <summary>
        /// 是否为绝压模式
        /// </summary>
        public bool IsAbsolute
        {
            get
            {
                return PType == PressureType.Absolute;
            }
        }

        /// <summary>
        /// 获取量程范围的文字显示
        /// </summary>
        public override string RangeText
        {
            get
            {
                return PType == PressureType.Absolute ? base.RangeText + ".a" : base.RangeText;
            }
        }

        /// <summary>
        /// 压力上限值（KPa）
        /// </summary>
        public double URV_kPa { get { return PressureUnit.ConverttoKPa(URV, PUnit); } }

        /// <summary>
        /// 压力下限值（KPa）
        /// </summary>
        public double LRV_kPa { get { return PressureUnit.ConverttoKPa(LRV, PUnit); } }

        /// <summary>
        /// 量程跨度（KPa）
        /// </summary>
        public double Span_kPa { get { return PressureUnit.ConverttoKPa(Span, PUnit); } }

        /// <summary>
        /// 压力的绝对值在 kPa 为单位的值
        /// </summary>
        public double MaxAbsValue_kPa
        {
            get
            {
                // Largest magnitude of the two limits; for -100 to 50 kPa this is 100 kPa.
                double v = System.Math.Abs(URV) > System.Math.Abs(LRV) ? System.Math.Abs(URV) : System.Math.Abs(LRV);
                return PressureUnit.ConverttoKPa(v, this.PUnit);
            }
        }

        TPressureRangeOption _PressureOption;

        public TPressureRangeOption PressureOption
        {
            get => _PressureOption;
            protected set => _PressureOption = value;
        }

        public override TRangeOption Option
        {
            get
            {
                return _PressureOption;
            }
            protected set
            {
                // Options that are not TPressureRangeOption are ignored.
                if (value is TPressureRangeOption) PressureOption = value as TPressureRangeOption;
            }
        }

        public virtual PressueRangeLevel RangeLevel { get; protected set; }

        public TPressureRange(string name, PressureType pType, PressureUnit pUnit, double lrv, double urv, int digits, int decimals, TAccuracy accuracy, TPressureRangeOption rangeOption)
            : base(name, Unit.Empty, lrv, urv, digits, decimals, accuracy, TRangeOption.Empty)
        {
            this.PType = pType;
            this.PUnit = pUnit;
            // The base receives TRangeOption.Empty, and the pressure option then takes its place
            // through PressureOption; RangeLevel is computed from the given limits and unit.
            this.PressureOption = rangeOption;

            this.RangeLevel = GetPressureRangeLevel(lrv, urv, pUnit);
        }

        public TPressureRange(string name, PressureType pType, PressureUnit pUnit, double lrv, double urv, int digits, TAccuracy accuracy, TPressureRangeOption rangeOption)
            : base(name, Unit.Empty, lrv, urv, digits, accuracy, TRangeOption.Empty)
        {
            this.PType = pType;
            this.PUnit = pUnit;
            this.PressureOption = rangeOption;

            this.RangeLevel = GetPressureRangeLevel(lrv, urv, pUnit);
        }

        public TPressureRange(string name, PressureType pType, PressureUnit pUnit, double lrv, double urv, int digits)
            : this(name, pType, pUnit, lrv, urv, digits, TTextualAccuracy.Empty, TPressureRangeOption.Empty)
        {
        }

        public TPressureRange(string name, PressureType pType, PressureUnit pUnit, double lrv, double urv)
            : this(name, pType, pUnit, lrv, urv, 6)
        {
        }

        /// <summary>
        /// The option is copied into a new TPressureRangeOption, so the copy and its source do not
        /// share it.
        /// </summary>
        public TPressureRange(TPressureRange pRange)
            : this(pRange.Name, pRange.PType, pRange.PUnit, pRange.LRV, pRange.URV, pRange.Digits, pRange.Accuracy, new TPressureRangeOption(pRange.PressureOption))
        {
        }

        /// <summary>
        /// Gauge kPa range with infinite limits; IsNullOrEmpty and Update treat it as no range.
        /// </summary>
        public static readonly TPressureRange Empty = new TPressureRange(string.Empty, PressureType.Gauge, PressureUnit.kPa, double.NegativeInfinity, double.PositiveInfinity, 6);

        /// <summary>
        /// Unlike Empty, this range has the Unknown type and 0 digits.
        /// </summary>
        public TPressureRange() 
            : this(string.Empty, PressureType.Unknown, PressureUnit.kPa, double.NegativeInfinity, double.PositiveInfinity, 0, TTextualAccuracy.Empty, TPressureRangeOption.Empty)
        {
        }

        static public bool IsNullOrEmpty(TPressureRange range)
        {
            return range == null || range == TPressureRange.Empty;
        }

        /// <summary>
        /// 判断在某个压力单位下，量程上下限值是否超过该单位支持的显示位数
        /// </summary>
        /// <param name="value"></param>
        /// <returns>True 单位支持，False 单位过于细微，显示位数不能包含</returns>
        public bool IsQualifiedPressureUnit(PressureUnit value)
        {
            int integerbits;
            return IsQualifiedPressureUnit(value, out integerbits);
        }

        /// <summary>
        /// 判断在某个压力单位下，量程上下限值是否超过该单位支持的显示位数
        /// </summary>
        /// <param name="pUnit"></param>
        /// <returns>True 单位支持，False 单位过于细微，显示位数不能包含</returns>
        public bool IsQualifiedPressureUnit(PressureUnit pUnit, out int integerbits)
        {
            return IsQualifiedPressureUnit(this, pUnit, out integerbits);
        }

        /// <summary>
        /// 判断在某个压力单位下，量程上下限值是否超过该单位支持的显示位数
        /// </summary>
        /// <param name="pUnit"></param>
        /// <param name="integerbits">被验证的 pUnit 单位下，量程最大整位数</param>
        /// <returns>True 单位支持，False 单位过于细微，显示位数不能包含</returns>
        static public bool IsQualifiedPressureUnit(TPressureRange pRange, PressureUnit pUnit, out int integerbits)
        {
            // Both limits are converted to pUnit, and the larger magnitude, truncated by the long
            // cast, gives the integer digit count, which must not exceed Option.DigitsMax.
            double lrv = Unit.Convert(pRange.LRV, pRange.PUnit, pUnit);
            double urv = Unit.Convert(pRange.URV, pRange.PUnit, pUnit);
            double v = System.Math.Max(System.Math.Abs(lrv), System.Math.Abs(urv));
            integerbits = XMath.Integerbits((long)v);
            return pRange.Option.DigitsMax >= integerbits;
        }

        /// <summary>
        /// One lock shared by all instances, so Update calls on any ranges run one at a time.
        /// </summary>
        static object s_SyncObj = new object();

        /// <summary>
        /// 用指定的参照量程参数更新本量程，保持参照量程和本量程对于物理测量范围的一致性
        /// </summary>
        /// <param name="srcRange"></param>
        public void Update(TPressureRange srcRange, PressureType newPType, PressureUnit newPUnit, int newDigits)
        {
            Update(this, srcRange, newPType, newPUnit, newDigits);
        }

        public void Update(TPressureRange srcRange, PressureType newPType, PressureUnit newPUnit)
        {
            // Keeps the source range's digits.
            Update(this, srcRange, newPType, newPUnit, srcRange.Digits);
        }

        public void Update(TPressureRange srcRange, PressureType newPType, PressureUnit newPUnit, int newDigits, double atmosphere_kPa)
        {
            Update(this, srcRange, newPType, newPUnit, newDigits, atmosphere_kPa);
        }

        /// <summary>
        /// 用指定的参照量程参数更新本量程，保持参照量程和本量程对于物理测量范围的一致性
        /// </summary>
        /// <param name="destRange">要更新的目标量程</param>
        /// <param name="srcRange">参照量程</param>
        /// <param name="newPType">新的压力类型</param>
        /// <param name="newPUnit">新的压力单位</param>
        /// <param name="newDigits">新的显示位数</param>
        /// <param name="atmosphere_kPa">大气压 (kPa)</param>
        static public void Update(TPressureRange destRange, TPressureRange srcRange, PressureType newPType, PressureUnit newPUnit, int newDigits, double atmosphere_kPa = 100)
        {
            // A null or Empty destination is left as it is.
            if (IsNullOrEmpty(destRange)) return;

            lock (s_SyncObj)
            {
                // All source values are read before the destination is written, so a range can be
                // updated from itself.
                double lrv = srcRange.LRV;
                double urv = srcRange.URV;
                double lowLimit = srcRange.Option.LowLimit;
                double highLimit = srcRange.Option.HighLimit;

                PressureUnit pUnit1 = srcRange.PUnit;
                PressureType pType1 = srcRange.PType;

                // The basis shift assumes 100 kPa unless an atmosphere is given. For example,
                // 0..200 kPa gauge becomes 100..300 kPa absolute.
                if (newPType == PressureType.Absolute && pType1 != PressureType.Absolute)
                {
                    // 切换为绝压类型
                    // 按照大气压为 100 kPa 的假设转换量程范围值
                    double atm = PressureUnit.ConvertFromKPa(atmosphere_kPa,pUnit1);
                    lrv += atm;

                    // 复合量程处理
                    if (lrv < 0 && pUnit1.PUnitType != PressureUnitType.Ordinary) lrv = 0;

                    urv += atm;
                    lowLimit += atm;

                    if (lowLimit < 0 && pUnit1.PUnitType != PressureUnitType.Ordinary) lowLimit = 0;

                    highLimit += atm;
                }
                else if (newPType != PressureType.Absolute && pType1 == PressureType.Absolute)
                {
                    // 从绝压类型设置为表压类型
                    double atm = PressureUnit.ConvertFromKPa(atmosphere_kPa, pUnit1);
                    // A change between two non-absolute types, such as gauge to compound, keeps
                    // the values and only converts the unit.
                    lrv -= atm;
                    urv -= atm;
                    lowLimit -= atm;
                    highLimit -= atm;
                }

                // 先转换为统一的单位，然后整理高低限
                lrv = Unit.Convert(lrv, pUnit1, newPUnit);
                urv = Unit.Convert(urv, pUnit1, newPUnit);
                // Keeps lrv at or below urv after the conversion.
                if (lrv > urv)
                {
                    // 反向量程，纠正
                    double swap = lrv;
                    lrv = urv;
                    urv = swap;
                }

                // 先转换为统一的单位，然后整理高低限
                lowLimit = Unit.Convert(lowLimit, pUnit1, newPUnit);
                highLimit = Unit.Convert(highLimit, pUnit1, newPUnit);
                if (lowLimit > highLimit)
                {
                    // 反向量程，纠正
                    double swap = lowLimit;
                    lowLimit = highLimit;
                    highLimit = swap;
                }

                // RangeLevel is recomputed from the new limits in the new unit.
                destRange.PType = newPType;
                destRange.LRV = lrv;
                destRange.URV = urv;
                destRange.PUnit = newPUnit;
                destRange.Digits = newDigits;
                destRange.RangeLevel = GetPressureRangeLevel(lrv, urv, newPUnit);

                // Limits are stored only when the range has a real option of both kinds; otherwise
                // the converted limits are dropped.
                if (destRange.Option != TRangeOption.Empty && destRange.PressureOption != TPressureRangeOption.Empty) destRange.Option.SetRangeLimit(lowLimit, highLimit);
            }
        }

        /// <summary>
        /// 获取压力的范围级别
        /// </summary>
        /// <param name="lrv"></param>
        /// <param name="urv"></param>
        /// <param name="pUnit"></param>
        /// <returns></returns>
        public static PressueRangeLevel GetPressureRangeLevel(double lrv, double urv, PressureUnit pUnit)
        {
            if (pUnit == null) return PressueRangeLevel.Unkown;

            // The comparison is done as a float in kPa. Example: -100 to 250 kPa gives 250, which
            // is Hundred_kPa, and a value of exactly 10 falls in Ten_kPa.
            float fmax = (float)PressureUnit.ConverttoKPa(System.Math.Max(System.Math.Abs(lrv), System.Math.Abs(urv)), pUnit);

            if (fmax < 10)
            {
                return PressueRangeLevel.One_kPa;
            }
            else if (fmax < 100)
            {
                return PressueRangeLevel.Ten_kPa;
            }
            else if (fmax < 1000)
            {
                return PressueRangeLevel.Hundred_kPa;
            }
            else if (fmax < 10000)
            {
                return PressueRangeLevel.OneThousand_kPa;
            }
            else if (fmax < 100000)
            {
                return PressueRangeLevel.TenThousand_KPa;
            }
            else
            {
                return PressueRangeLevel.HundredThousand_kPa;
            }
        }

        /// <summary>
        ///  根据通道信号配置计算过量程上下限值
        /// </summary>
        public static (double lowerLimit, double higherLimit) CalculateOverrangeLimits(PressureType pType, PressureUnit pUnit, double lrv, double urv)
        {
            double low = double.NegativeInfinity;
            double high = double.PositiveInfinity;

            double lrv_kPa = PressureUnit.ConverttoKPa(lrv, pUnit);
            double urv_kPa = PressureUnit.ConverttoKPa(urv, pUnit);

            // Results are in kPa. For absolute, low is 0 and high is 110 % of the larger of |URV|
            // and 100 kPa; for example, a URV of 50 gives 110 and a URV of 1000 gives 1100.
            if (pType == PressureType.Absolute)
            {
                low = 0;
                double currentMax = System.Math.Max(System.Math.Abs(urv_kPa), 100);
                high = currentMax * 1.1;
            }
            else if (pType == PressureType.Compound)
            {
                // Compound limits are symmetric. A magnitude up to 12.5 kPa is tripled with a
                // floor of 10, so 2 gives ±10 and 5 gives ±15; larger magnitudes get 10 % added.
                double limit_kPa = System.Math.Max(System.Math.Abs(lrv_kPa), System.Math.Abs(urv_kPa));
                if (limit_kPa <= 12.5)
                {
                    limit_kPa = System.Math.Max(limit_kPa * 3, 10);
                }
                else
                {
                    limit_kPa = limit_kPa * 1.1;
                }
                low = -limit_kPa;
                high = limit_kPa;
            }
            else
            {
                if (lrv_kPa >= 0)
                {
                    // Ranges starting at or above 0 allow 50 kPa below zero, and their high limit
                    // follows the same rule as compound.
                    low = -50;
                    if (urv_kPa <= 12.5) high = System.Math.Max(urv_kPa * 3, 10); else high = urv_kPa * 1.1;
                }
                else if(urv_kPa <= 0)
                {
                    // All-negative ranges keep no low limit, and high is 10 % of |LRV|; for
                    // example, -100 to 0 kPa gives 10.
                    high = System.Math.Abs(lrv_kPa)*0.1;
                }
                else
                {
                    // Ranges that span zero keep no low limit.
                    if (urv_kPa <= 12.5) high = System.Math.Max(urv_kPa * 3, 10); else high = urv_kPa * 1.1;
                }
            }
            return (low, high);
        }
    }
}
