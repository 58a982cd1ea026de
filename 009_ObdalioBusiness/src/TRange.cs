using Obdalio.Core;
using Obdalio.DotNetEx;

namespace Obdalio.Business
{
    /// <summary>
    /// 量程: the lower and upper range values in a unit, the display digits and the accuracy. Base of
    /// TPressureRange and TTemperatureRange, which keep their own unit and option through the virtual
    /// Unit and Option setters (the constructor sets both through them).
    /// </summary>
    public class TRange
    {
        public static readonly TRange Empty = new TRange(string.Empty, Unit.Empty, double.NegativeInfinity, double.PositiveInfinity, 6);

        private Unit _Unit = Unit.Empty;
        private TRangeOption _Option = TRangeOption.Empty;
        /// <summary>
        /// Decimals given to the constructor; -1 derives them from Digits.
        /// </summary>
        private readonly int _Decimals = -1;

        public TRange(string name, Unit unit, double lrv, double urv, int digits)
            : this(name, unit, lrv, urv, digits, TTextualAccuracy.Empty, TRangeOption.Empty)
        {
        }

        public TRange(string name, Unit unit, double lrv, double urv, int digits, TAccuracy accuracy, TRangeOption option)
            : this(name, unit, lrv, urv, digits, -1, accuracy, option)
        {
        }

        public TRange(string name, Unit unit, double lrv, double urv, int digits, int decimals, TAccuracy accuracy, TRangeOption option)
        {
            Name = name;
            Unit = unit;
            LRV = lrv;
            URV = urv;
            Digits = digits;
            _Decimals = decimals;
            Accuracy = accuracy;
            Option = option;
        }

        public string Name { get; protected set; }
        public virtual Unit Unit { get => _Unit; protected set => _Unit = value; }
        public double LRV { get; protected set; }
        public double URV { get; protected set; }
        /// <summary>
        /// 显示位数 (integer and decimal digits together).
        /// </summary>
        public int Digits { get; set; }
        /// <summary>
        /// 小数位数: the digits left after the integer digits of the larger limit, e.g. 6 digits on
        /// -100~700 give 3; none for an unbounded range.
        /// </summary>
        public int Decimals
        {
            get
            {
                if (_Decimals >= 0) return _Decimals;
                double max = MaxAbsValue;
                if (double.IsNaN(max) || double.IsInfinity(max)) return 0;
                return Math.Max(0, Digits - XMath.Integerbits(max));
            }
        }
        public TAccuracy Accuracy { get; protected set; }
        public virtual TRangeOption Option { get => _Option; protected set => _Option = value; }

        public double Span => URV - LRV;
        public double MaxAbsValue => Math.Max(Math.Abs(LRV), Math.Abs(URV));

        /// <summary>
        /// Limits as text that parses back to the same value, e.g. "-0.62".
        /// </summary>
        public string LRVText => XConvert.FormatRangeValue((float)LRV, Decimals);
        public string URVText => XConvert.FormatRangeValue((float)URV, Decimals);
        public string RangeTextWithoutUnit => $"{LRVText}~{URVText}";
        /// <summary>
        /// "lrv~urv unit", e.g. "-100~700 kPa".
        /// </summary>
        public virtual string RangeText => $"{RangeTextWithoutUnit} {Unit.Name}";

        public double GetAccuracyAbsValue()
        {
            return Accuracy.GetAccuracyAbsValue(this);
        }
    }

    /// <summary>
    /// 量程选项: the over-range limits (unbounded by default) and the allowed display digits.
    /// </summary>
    public class TRangeOption
    {
        public static readonly TRangeOption Empty = new TRangeOption(0, 0);

        public TRangeOption(int digitsMin, int digitsMax)
            : this(double.NegativeInfinity, double.PositiveInfinity, digitsMin, digitsMax)
        {
        }

        public TRangeOption(double lowLimit, double highLimit, int digitsMin, int digitsMax)
        {
            LowLimit = lowLimit;
            HighLimit = highLimit;
            DigitsMin = digitsMin;
            DigitsMax = digitsMax;
        }

        public double LowLimit { get; protected set; }
        public double HighLimit { get; protected set; }
        public int DigitsMin { get; protected set; }
        public int DigitsMax { get; protected set; }

        public void SetRangeLimit(double lowLimit, double highLimit)
        {
            LowLimit = lowLimit;
            HighLimit = highLimit;
        }
    }
}
