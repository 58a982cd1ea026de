/*
 * Models instrument accuracy specifications and turns each one into an absolute error for a given
 * range and reading. TAccuracy holds the category and an optional display text, which ToString
 * prefers over Format; subclasses supply the absolute value. TSingleAccuracy covers
 * percent-of-span, percent-of-reading and absolute-in-a-unit figures. TCompoundAccuracy adds
 * several parts together, and TSegmentAccuracy picks a part by where the reading falls in the
 * range. TTextualAccuracy only displays text and reports positive infinity.
 */
using Obdalio.Core;
using Obdalio.DotNetEx;

namespace Obdalio.Business
{
    public abstract class TAccuracy
    {
        private AccuracyCategory _Category;

        /// <summary>
        /// 将精度算成一个数
        /// </summary>
        /// <param name="range">量程</param>
        /// <param name="readingValue">读数值</param>
        /// <returns>绝对值</returns>
        public abstract double GetAccuracyAbsValue(TRange range, double readingValue);

        public virtual AccuracyCategory Category
        {
            get
            {
                return _Category;
            }
            protected set
            {
                _Category = value;
            }
        }

        public TAccuracy(AccuracyCategory category)
            : this(category, string.Empty)
        {
        }

        private readonly string _Display = string.Empty;
        public TAccuracy(AccuracyCategory category, string display)
        {
            _Category = category;
            _Display = display;
        }

        public override string ToString()
        {
            //如果没有设置展示名，则格式化
            if (string.IsNullOrEmpty(_Display))
            {
                return Format();
            }
            else
            {
                return _Display;
            }
        }

        /// <summary>
        /// The base version returns the display text. When ToString reaches it, that text is empty,
        /// so it yields an empty string; subclasses override it to build text from their values.
        /// </summary>
        public virtual string Format()
        {
            return _Display;
        }

        /// <summary>
        /// Passes NaN as the reading. Span-based and absolute parts still give a value, while
        /// percent-of-reading parts and segment lookups give NaN.
        /// </summary>
        public double GetAccuracyAbsValue(TRange range)
        {
            return GetAccuracyAbsValue(range, double.NaN);
        }
    }

    public class TCompoundAccuracy : TAccuracy
    {
        public virtual TAccuracy[] Accuracies
        {
            get => _Accuracies;
            protected set
            {
                _Accuracies = value;
            }
        }

        public TCompoundAccuracy(TAccuracy[] accuracies)
            : this(accuracies, string.Empty)
        {
        }

        private TAccuracy[] _Accuracies = new TAccuracy[0];
        public TCompoundAccuracy(TAccuracy[] accuracies, string display)
            : base(AccuracyCategory.Compound, display)
        {
            Accuracies = accuracies;
        }

        public override string Format()
        {
            if (Accuracies != null && Accuracies.Length > 0)
            {
                // string.Join calls ToString on each part, so a part with its own display text
                // shows that text instead of its Format; the parts are joined with '+'.
                return string.Join('+', Accuracies);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取精度的绝对值表达，不传readingValue默认按Fullspan算
        /// </summary>
        /// <param name="range"></param>
        /// <param name="readingValue"></param>
        /// <returns>精度绝对值</returns>
        public override double GetAccuracyAbsValue(TRange range, double readingValue)
        {
            if (Accuracies != null && Accuracies.Length > 0)
            {
                // The parts are added together. For example, 0.05 %FS on a span of 100 gives 0.05,
                // and 0.1 %RD at a reading of 50 gives 0.05, for a total of 0.1. Any NaN part
                // makes the sum NaN, and a textual part makes it infinite.
                return Accuracies.Sum(t => t.GetAccuracyAbsValue(range, readingValue));
            }
            else
            {
                // A null or empty parts list has no defined value, so the result is NaN.
                return double.NaN;
            }
        }
    }

    /// <summary>
    /// Each key is a segment's upper bound, given as a fraction of the range's largest magnitude.
    /// The previous key (0 for the first) acts as its lower bound, so the segments only chain
    /// without gaps when the keys are enumerated in ascending order.
    /// </summary>
    public class TSegmentAccuracy : TAccuracy
    {
        public virtual Dictionary<double, TAccuracy> Accuracies
        {
            get => _Accuracies;
            protected set
            {
                _Accuracies = value;
            }
        }

        public TSegmentAccuracy(Dictionary<double, TAccuracy> accuracies)
            : this(accuracies, string.Empty)
        {
        }

        private Dictionary<double, TAccuracy> _Accuracies = new Dictionary<double, TAccuracy>();

        public TSegmentAccuracy(Dictionary<double, TAccuracy> accuracies, string display)
            : base(AccuracyCategory.Segment, display)
        {
            Accuracies = accuracies;
        }

        public override string Format()
        {
            if (Accuracies != null && Accuracies.Count > 0)
            {
                List<string> rlt = new List<string>();
                double min = 0;
                foreach (var item in Accuracies)
                {
                    // Keys are fractions, so keys 0.2 and then 1.0 format as "0%~20% …;20%~100%
                    // …". The accuracy text after each bound pair comes from that part's ToString.
                    double max = item.Key * 100;
                    string pair = string.Format("{0}%~{1}% {2}", min, max, item.Value);
                    rlt.Add(pair);
                    min = max;
                }

                return string.Join(';', rlt);
            }
            else
            {
                return string.Empty;
            }
        }

        public override double GetAccuracyAbsValue(TRange range, double readingValue)
        {
            if (Accuracies != null && Accuracies.Count > 0)
            {
                foreach (var item in Accuracies)
                {
                    // The first segment in enumeration order whose bound covers the reading's
                    // magnitude wins. With MaxAbsValue 100 and keys 0.2 then 1.0, a reading of -15
                    // uses the first segment and a reading of 50 uses the second.
                    double fs = item.Key * range.MaxAbsValue;
                    if (Math.Abs(readingValue) <= fs)
                    {
                        return item.Value.GetAccuracyAbsValue(range, readingValue);
                    }
                }

                // A reading beyond every bound matches no segment, and neither does a NaN reading,
                // because NaN fails every comparison; both give NaN.
                return double.NaN;
            }
            else
            {
                return double.NaN;
            }
        }
    }

    /// <summary>
    /// For Fullspan and Reading, Value is a fraction, so 0.0005 means 0.05 %. For Absolute it is an
    /// amount in Unit. Decimals only affects Format.
    /// </summary>
    public class TSingleAccuracy : TAccuracy
    {
        /// <summary>
        /// FS/RD=真值；
        /// ABS= 以绝对值表示的精度
        /// </summary>
        public virtual double Value
        {
            get
            {
                return _Value;
            }
            protected set
            {
                _Value = value;
            }
        }

        public virtual int Decimals
        {
            get => _Decimals;
            protected set
            {
                _Decimals = value;
            }
        }
        /// <summary>
        /// before value, format as 0.0000g or g0.0000, 'Value' 保存为'#.#',按当前绝对值算出的绝对值
        /// default value is ''
        /// </summary>
        public string Unit
        {
            get
            {
                return _Unit;
            }
            protected set
            {
                _Unit = value;
            }
        }

        public TSingleAccuracy(AccuracyCategory category, double value, int decimals)
            : this(category, value, decimals, string.Empty)
        {
        }

        public TSingleAccuracy(AccuracyCategory category, double value, int decimals, string unit)
            : this(category, value, decimals, unit, string.Empty)
        {
        }

        private double _Value = double.NaN;
        private int _Decimals = 3;
        private string _Unit = string.Empty;
        public TSingleAccuracy(AccuracyCategory category,
                               double value,
                               int decimals,
                               string unit,
                               string display)
            : base(category, display)
        {
            Value = value;
            Decimals = decimals;
            Unit = unit;
        }

        /// <summary>
        /// format accuracy string that contain prefix/suffix
        /// </summary>
        public override string Format()
        {
            if (Category == AccuracyCategory.Fullspan)
            {
                // Fractions are scaled by 100 before formatting, so a Value of 0.0005 prints as
                // 0.05 (to Decimals places) followed by %FS. Absolute values print unscaled with
                // Unit appended, and any other category prints nothing.
                return XConvert.ToString(Value * 100, Decimals, false) + "%FS";
            }
            else if (Category == AccuracyCategory.Reading)
            {
                return XConvert.ToString(Value * 100, Decimals, false) + "%RD";
            }
            else if (Category == AccuracyCategory.Absolute)
            {
                return XConvert.ToString(Value, Decimals, false) + Unit;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取精度在量程下的绝对值表达，不传readingValue默认按Fullspan算
        /// </summary>
        /// <param name="range">量程显示单位的精度，包含量程上下限，小数点</param>
        /// <param name="readingValue">读数值</param>
        public override double GetAccuracyAbsValue(TRange range, double readingValue)
        {
            if (Category == AccuracyCategory.Fullspan)
            {
                // The result is the span times the fraction, whatever the reading: a span of 100
                // with a Value of 0.0005 gives 0.05.
                return range.Span * Value;
            }
            else if (Category == AccuracyCategory.Reading)
            {
                // Uses the reading's magnitude and is NaN when no reading is passed.
                return Math.Abs(readingValue * Value);
            }
            else if (Category == AccuracyCategory.Absolute)
            {
                if (!string.IsNullOrEmpty(Unit))
                {
                    // Value is converted from its own Unit into the range's unit. An empty Unit or
                    // a failed conversion falls through and gives NaN.
                    Unit units = Units.GetUnitByName(Unit);
                    if (units.Convert(Value, range.Unit, out double val)) return val;
                }
                return double.NaN;
            }
            // A category with no rule here, such as Textual or Segment set on a single accuracy,
            // reports positive infinity, the same as TTextualAccuracy.
            return double.PositiveInfinity;
        }

    }

    /// <summary>
    /// 文本精度，例如按量程的为0.05%FS，按读数为0.1%RD，返回无限大的富点数做为返回的精度绝对值
    /// </summary>
    public class TTextualAccuracy : TAccuracy
    {
        /// <summary>
        /// A shared instance with empty text, so it formats as an empty string and reports positive
        /// infinity.
        /// </summary>
        public static readonly TTextualAccuracy Empty = new TTextualAccuracy(string.Empty);
        public TTextualAccuracy(string displayAccuracy) : base(AccuracyCategory.Textual, displayAccuracy) { }
        public override double GetAccuracyAbsValue(TRange range, double readingValue)
        {
            return double.PositiveInfinity;
        }
    }
}
