/*
 * Describes a temperature range a device supports, keeping its unit typed as TemperatureUnit while
 * the inherited Unit and Option stay in step through overriding properties. Constructors hand the
 * base Unit.Empty and TRangeOption.Empty and then set the real unit and option. Update
 * re-expresses another range's LRV/URV and option limits in a new unit under a static lock.
 * IsQualifiedTemperatureUnit checks whether the largest absolute value still fits the option's
 * DigitsMax in another unit, and CalculateOverrangeLimits widens LRV/URV by 10% in Celsius.
 */
using System;
using System.Linq;
using System.Text;

using TemperatureUnit = Obdalio.Core.TemperatureUnit;
using Unit = Obdalio.Core.Unit;

namespace Obdalio.Business.Temperature
{ 
  /// <summary>
  /// 장비에서 지원하는 온도 범위를 정의
  /// </summary>
  public class TTemperatureRange : TRange
  {
    public static readonly TTemperatureRange Empty = new TTemperatureRange(string.Empty, TemperatureUnit.C, double.NegativeInfinity, double.PositiveInfinity, 6);


    //////////////////// Member Variables
    private static object s_SyncObj = new object();
    //////////////////// Property
    private Obdalio.Core.TemperatureUnit _TUnit;
    public virtual Obdalio.Core.TemperatureUnit TUnit
    {
      get => _TUnit;
      protected set { _TUnit = value; base.Unit = value; }
    }
    public override Core.Unit Unit 
    { 
      get => TUnit; 
      protected set { 
        if(value is TemperatureUnit) TUnit = value as TemperatureUnit;  } 
    }
    /// <summary>
    /// Span passes through ConvertDiffToCelsius, not the ConvertToCelsius used for single readings
    /// elsewhere in this file.
    /// </summary>
    public double Span_C => TemperatureUnit.ConvertDiffToCelsius(this.Span, this.TUnit);

    private TTemperatureRangeOption _TemperatureOption;
    public TTemperatureRangeOption TemperatureOption { get => _TemperatureOption;  protected set => _TemperatureOption = value; }

    public override TRangeOption Option
    {
      get => _TemperatureOption;
      protected set
      {
        // Options that are not TTemperatureRangeOption are ignored, so the getter returns only
        // what TemperatureOption holds.
        if(value is TTemperatureRangeOption) this.TemperatureOption = value as TTemperatureRangeOption;
      }
    }


    //////////////////// Constructor
    public TTemperatureRange(string name, Obdalio.Core.TemperatureUnit tUnit, double lrv, double urv, int digits, int decimals, TAccuracy accuracy, TTemperatureRangeOption rangeOption)
      : base(name, Unit.Empty, lrv, urv, digits, decimals, accuracy, TRangeOption.Empty)
    {
      // Assigning through the properties after the base call sets both the typed and the inherited
      // unit, and the real option.
      this.TUnit = tUnit;
      this.TemperatureOption = rangeOption;
    }
    public TTemperatureRange(string name, Obdalio.Core.TemperatureUnit tUnit, double lrv, double urv, int digits, TAccuracy accuracy, TTemperatureRangeOption rangeOption)
      : base(name, Unit.Empty, lrv, urv, digits, accuracy, TRangeOption.Empty)
    {
      this.TUnit = tUnit;
      this.TemperatureOption = rangeOption;
    }
    public TTemperatureRange(string name, TemperatureUnit tUnit, double lrv, double urv, int digits)
      : this(name, tUnit, lrv, urv, digits, TTextualAccuracy.Empty, TTemperatureRangeOption.Empty)
    {
    }
    /// <summary>
    /// A fresh option copy keeps the two ranges from sharing limit state that SetRangeLimit and
    /// Convert change.
    /// </summary>
    public TTemperatureRange(TTemperatureRange tRange)
      : this(tRange.Name, tRange.TUnit, tRange.LRV, tRange.URV, tRange.Digits, tRange.Accuracy, new TTemperatureRangeOption(tRange.TemperatureOption))
    {
    }
    public TTemperatureRange()
      : this(string.Empty, TemperatureUnit.C, double.NegativeInfinity, double.PositiveInfinity, 0, TTextualAccuracy.Empty, TTemperatureRangeOption.Empty)
    { }


    //////////////////// Method
    public static bool IsNullOrEmpty(TTemperatureRange range)
    {
      if (range == null || range == TTemperatureRange.Empty) return true;
      return false;
    }
    /// <summary>
    /// 주어진 온도 단위로 표시할 수 있는 지 확인
    /// </summary>
    public bool IsQualifiedTemperatureUnit(TemperatureUnit tUnit) { return this.IsQualifiedTemperatureUnit(tUnit, out int _); }
    /// <summary>
    /// 주어진 온도 단위를 표현하는 데 필요한 정수 자리수 계산
    /// </summary>
    public bool IsQualifiedTemperatureUnit(TemperatureUnit tUnit, out int integerbits) { return IsQualifiedTemperatureUnit(this, tUnit, out integerbits); }
    /// <summary>
    /// 주어진 온도 단위를 표현하는 데 필요한 정수 자리수 계산
    /// </summary>
    public static bool IsQualifiedTemperatureUnit(TTemperatureRange tRange, TemperatureUnit tUnit, out int integerbits)
    {
      // MaxAbsValue is converted into tUnit and cast to long, which truncates toward zero (999.9
      // becomes 999). Its integer digits are then counted and compared with the option's
      // DigitsMax.
      double value = tRange.MaxAbsValue;
      value = Unit.Convert(value, tRange.TUnit, tUnit);
      integerbits = DotNetEx.XMath.Integerbits((long)value);
      return integerbits <= tRange.Option.DigitsMax;
    }

    public void Update(TTemperatureRange srcRange, TemperatureUnit newTUnit, int newDigits)
    {
      Update(this, srcRange, newTUnit, newDigits);
    }

    public static void Update(TTemperatureRange destRange, TTemperatureRange srcRange, TemperatureUnit newTUnit, int newDigits)
    {
      // A null or Empty destination is left untouched; srcRange is read without that check.
      if (IsNullOrEmpty(destRange)) return;
      // The lock object is static, so Update calls on every range run one at a time.
      lock (s_SyncObj)
      {
        double lrv = srcRange.LRV;
        double urv = srcRange.URV;
        double lowLimit = srcRange.Option.LowLimit;
        double highLimit = srcRange.Option.HighLimit;
        TemperatureUnit srcTUnit = srcRange.TUnit;
        lrv = Unit.Convert(lrv, srcTUnit, newTUnit);
        urv = Unit.Convert(urv, srcTUnit, newTUnit);
        // The swaps keep LRV <= URV and lowLimit <= highLimit whatever the conversion does to
        // their order.
        if (lrv > urv)
        {
          double temp;
          temp = lrv; lrv = urv; urv = temp;
        }
        lowLimit = Unit.Convert(lowLimit, srcTUnit, newTUnit);
        highLimit = Unit.Convert(highLimit, srcTUnit, newTUnit);
        if (lowLimit > highLimit)
        {
          double temp;
          temp = lowLimit; lowLimit = highLimit; highLimit = temp;
        }

        destRange.LRV = lrv;
        destRange.URV = urv;
        // Setting TUnit also writes the inherited Unit.
        destRange.TUnit = newTUnit;
        destRange.Digits = newDigits;
        // Limits are passed in newTUnit to the two-argument SetRangeLimit, which
        // TTemperatureRangeOption does not define itself. The shared Empty option is skipped, so
        // it is not changed here.
        if (destRange.Option != TTemperatureRangeOption.Empty) destRange.Option.SetRangeLimit(lowLimit, highLimit);
      }
    }
    public static (double lowLimit_C, double highLimit_C) CalculateOverrangeLimits(TemperatureUnit tUnit, double lrv, double urv)
    {
      double lowLimit_C = double.NegativeInfinity;
      double highLimit_C = double.PositiveInfinity;

      double c_lrv = TemperatureUnit.ConvertToCelsius(lrv, tUnit);
      double c_urv = TemperatureUnit.ConvertToCelsius(urv, tUnit);
      // The lower limit moves down by 10% of |LRV| but not below -273.15 °C, and the upper limit
      // moves up by 10% of |URV|. For example, LRV -50 gives -55, LRV -260 gives -286 which is
      // clamped to -273.15, URV 200 gives 220, and URV -20 gives -18.
      lowLimit_C = Math.Max(c_lrv - Math.Abs(c_lrv) * 0.1, -273.15);
      highLimit_C = c_urv + Math.Abs(c_urv) * 0.1;

      return (lowLimit_C, highLimit_C);
    }
  }
}
