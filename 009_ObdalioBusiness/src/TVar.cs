using Obdalio.Core;
using Obdalio.DotNetEx;
using System;

namespace Obdalio.Business
{
    /// <summary>
    /// 变量
    /// </summary>
    public class TVar
    {
        /// <summary>
        /// 空实例
        /// </summary>
        public static readonly TVar Empty = new TVar();

        /// <summary>
        /// 无参构造函数
        /// </summary>
        public TVar()
        {
            // A parameterless instance has no unit, zero digits and zero decimals, and its value
            // is NaN, which means "no reading yet".
            _Unit = Unit.Empty;
            _Digits = 0;
            _Decimals = 0;
            _Value = double.NaN;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="unit">单位</param>
        /// <param name="digits">长度（数字位数）</param>
        /// <param name="decimals">保留小数位数</param>
        /// <param name="value">值</param>
        public TVar(Unit unit, int digits, int decimals, double value)
        {
            // Every constructor other than the parameterless one goes through Reset, so the field
            // initial values below never survive construction.
            Reset(unit, digits, decimals, value);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="unit">单位</param>
        /// <param name="digits">长度（数字位数）</param>
        /// <param name="decimals">保留小数位数</param>
        public TVar(Unit unit, int digits, int decimals)
            : this(unit, digits, decimals, double.NaN)
        { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="range">量程</param>
        public TVar(TRange range)
            : this(range.Unit, range.Digits, range.Decimals)
        { }

        /// <summary>
        /// 更新值
        /// </summary>
        /// <param name="value">值</param>
        public void UpdateValue(double value)
        {
            _Value = value;
        }

        /// <summary>
        /// 更新值
        /// </summary>
        /// <param name="srcValue">待更新的值</param>
        /// <param name="srcUnit">待更新的单位</param>
        public void UpdateValue(double srcValue, Unit srcUnit)
        {
            // Converts from the source unit into this variable's current unit. Unit and resolution
            // stay as they are.
            _Value = Unit.Convert(srcValue, srcUnit, Unit);
        }

        /// <summary>
        /// 更新值
        /// </summary>
        /// <param name="unit">单位</param>
        /// <param name="digits">长度（数字位数长度）</param>
        /// <param name="decimals">保留小数位数</param>
        /// <param name="value">值</param>
        public void Reset(Unit unit, int digits, int decimals, double value)
        {
            _Unit = unit;
            _Digits = digits;
            _Decimals = decimals;
            _Value = value;
        }

        /// <summary>
        /// 更新值
        /// </summary>
        /// <param name="unit">单位</param>
        /// <param name="digits">长度（数字位数长度）</param>
        /// <param name="decimals">保留小数位数</param>
        /// <param name="srcValue">待更新的值</param>
        /// <param name="srcUnit">待更新的单位</param>
        public void Reset(Unit unit, int digits, int decimals, double srcValue, Unit srcUnit)
        {
            _Unit = unit;
            _Digits = digits;
            _Decimals = decimals;
            // The value is converted into the new unit passed in, not into the unit this variable
            // held before.
            _Value = Unit.Convert(srcValue, srcUnit, unit);
        }

        /// <summary>
        /// 从其他变量对象拷贝
        /// </summary>
        /// <param name="srcVar">其他变量对象</param>
        public virtual void CopyFrom(TVar srcVar)
        {
            // A null source is ignored and this variable is left unchanged. MaxDigits is not
            // copied.
            if (srcVar != null)
            {
                Reset(srcVar.Unit, srcVar.Digits, srcVar.Decimals, srcVar.Value);
            }
        }

        /// <summary>
        /// Encoding: NaN means no value, PositiveInfinity means positive overload, and
        /// NegativeInfinity means negative overload.
        /// </summary>
        private double _Value = double.NaN;
        /// <summary>
        /// 值（NaN-非数值，PositiveInfinity-正超载，NegativeInfinity-负超载）
        /// </summary>
        public virtual double Value
        {
            get { return _Value; }
            protected set { _Value = value; }
        }

        /// <summary>
        /// 需要在表盘上显示/变化的内容
        /// </summary>
        public virtual string ValueText
        {
            get
            {
                double v = Value;
                // The overload checks must come before numeric formatting, so that infinities show
                // as overload marks instead of being formatted as numbers.
                if (double.IsNegativeInfinity(v)) return "-OL"; //负超载
                if (double.IsPositiveInfinity(v)) return "+OL"; //正超载
                return v.ToString(Digits, Decimals, MaxDigits);
            }
        }

        /// <summary>
        /// The values 6 and 4 here are always overwritten by the constructors, which set 0 and 0 or
        /// the values passed in. MaxDigits keeps its 8.
        /// </summary>
        private int _Digits = 6;
        /// <summary>
        /// 长度（数字位数长度）
        /// </summary>
        public virtual int Digits
        {
            get { return _Digits; }
            protected set { _Digits = value; }
        }

        private int _MaxDigits = 8;
        public virtual int MaxDigits
        {
            get { return _MaxDigits; }
            protected set { _MaxDigits = value; }
        }

        private int _Decimals = 4;
        /// <summary>
        /// 保留小数位数
        /// </summary>
        public virtual int Decimals
        {
            get { return _Decimals; }
            protected set { _Decimals = value; }
        }

        private Unit _Unit;
        /// <summary>
        /// 单位对象
        /// </summary>
        public virtual Unit Unit
        {
            get { return _Unit; }
            protected set { _Unit = value; }
        }

        /// <summary>
        /// 需要在表盘上显示/变化的单位的缩写
        /// </summary>
        public virtual string UnitText
        {
            get
            {
                // A null Unit gives null text, and ToString then prints only the value followed by
                // a space.
                return Unit?.Name;
            }
        }

        /// <summary>
        /// 完整的信息（值+数字格式，单位）
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} {1}", ValueText, UnitText);
        }

        /// <summary>
        /// 设置单位
        /// </summary>
        /// <param name="var">变量对象</param>
        /// <param name="unit">量程</param>
        /// <param name="digits">长度（数字位数长度）</param>
        /// <param name="decimals">保留小数位数</param>
        public static void SetUnit(TVar var, Unit unit, int digits, int decimals)
        {
            if (var != null)
            {
                // The value must be converted before the unit is replaced, because the conversion
                // reads var.Unit as its source unit. Swapping these two lines would convert from
                // the new unit to itself.
                var.Value = Unit.Convert(var.Value, var.Unit, unit);
                var.Unit = unit;
                var.Digits = digits;
                var.Decimals = decimals;
            }
        }

        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="var">变量对象</param>
        /// <param name="srcValue">值</param>
        /// <param name="srcUnit">单位</param>
        public static void SetValue(TVar var, double srcValue, Unit srcUnit)
        {
            // Only the value changes. It is converted into the variable's existing unit, and
            // resolution is untouched.
            if (var != null) var.Value = Unit.Convert(srcValue, srcUnit, var.Unit);
        }

        /// <summary>
        /// 设置分辨率
        /// </summary>
        /// <param name="var">变量对象</param>
        /// <param name="digits">长度（数字位数长度）</param>
        /// <param name="decimals">保留小数位数</param>
        public static void SetResolution(TVar var, int digits, int decimals)
        {
            // This changes only the display resolution. The stored value is not rounded.
            if (var != null)
            {
                var.Digits = digits;
                var.Decimals = decimals;
            }
        }
    }

    /// <summary>
    /// 变量选项
    /// </summary>
    public class TVarOption
    {
        /// <summary>
        /// 下限
        /// </summary>
        public double LowerLimit { get; private set; }

        /// <summary>
        /// 上限
        /// </summary>
        public double UpperLimit { get; private set; }

        /// <summary>
        /// 单位
        /// </summary>
        public Unit Unit { get; private set; }

        /// <summary>
        /// 数字位数最小值
        /// </summary>
        public int DigitsMin { get; private set; }

        /// <summary>
        /// 数字位数最大值
        /// </summary>
        public int DigitsMax { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TVarOption()
        {
            Unit = Unit.Empty;
            // Infinite limits mean no bound applies by default. The digit range 0..8 matches the
            // default MaxDigits of TVar.
            LowerLimit = double.NegativeInfinity;
            UpperLimit = double.PositiveInfinity;
            DigitsMin = 0;
            DigitsMax = 8;
        }
    }
}
