namespace MaterialDesignThemesBase
{
    /// <summary>
    /// The values a keyboard accepts: Lower to Upper (each end in or out of the range), shown with Unit. Zero,
    /// when it is a number, is accepted besides, even outside the range.
    /// </summary>
    public class ValueRangeType
    {
        public double Lower { get; }
        public double Upper { get; }
        public string Unit { get; }
        public bool IsContainLower { get; }
        public bool IsContainUpper { get; }
        public double Zero { get; }

        public ValueRangeType(double lower, double upper, string unit, bool isContainLower = true, bool isContainUpper = true, double zero = double.NaN)
        {
            Lower = lower;
            Upper = upper;
            Unit = unit;
            IsContainLower = isContainLower;
            IsContainUpper = isContainUpper;
            Zero = zero;
        }

        public bool IsInRange(double value)
        {
            if (value == Zero) return true;
            return (IsContainLower ? value >= Lower : value > Lower) && (IsContainUpper ? value <= Upper : value < Upper);
        }

        public override string ToString()
        {
            return $"{(IsContainLower ? "[" : "(")}{Lower} ~ {Upper}{(IsContainUpper ? "]" : ")")}{Unit}";
        }
    }
}
