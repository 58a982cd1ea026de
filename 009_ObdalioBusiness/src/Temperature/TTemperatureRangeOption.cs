/*
 * Keeps a temperature range option's limits in two forms: in Celsius in LowLimit_C/HighLimit_C,
 * and in the display unit TUnit in the inherited LowLimit/HighLimit. The public SetRangeLimit and
 * Convert both derive the unit-side limits from Celsius values through ConvertFromCelsius. They
 * then store everything through the private overload, so each unit change starts from the Celsius
 * pair rather than from a previously converted value.
 */
using TemperatureUnit = Obdalio.Core.TemperatureUnit;

namespace Obdalio.Business.Temperature
{
  public class TTemperatureRangeOption : TRangeOption
  {
    /// <summary>
    /// Shared instance; TTemperatureRange.Update checks for it and then leaves its limits alone.
    /// </summary>
    public static readonly TTemperatureRangeOption Empty = new(0, 0);


    private double _LowLimit_C;
    private double _HighLimit_C;
    private TemperatureUnit _TUnit;


    public virtual double LowLimit_C { get => _LowLimit_C; 
      protected set { _LowLimit_C = value; } 
    }
    public virtual double HighLimit_C
    {
      get => _HighLimit_C;
      protected set { _HighLimit_C = value; }
    }
    public virtual TemperatureUnit TUnit { get => _TUnit; 
      protected set { _TUnit = value; }
    }



    public TTemperatureRangeOption(int minDigits, int maxDigits) : base(minDigits, maxDigits)
    {
      LowLimit_C = double.NegativeInfinity;
      HighLimit_C = double.PositiveInfinity;
      TUnit = TemperatureUnit.C;
    }
    /// <summary>
    /// The base receives the source's unit-side limits and digits, then the Celsius pair and unit
    /// are copied, so the copy matches the source in both forms.
    /// </summary>
    public TTemperatureRangeOption(TTemperatureRangeOption option) : base(option.LowLimit, option.HighLimit, option.DigitsMin, option.DigitsMax)
    {
      LowLimit_C = option.LowLimit_C;
      HighLimit_C = option.HighLimit_C;
      TUnit = option.TUnit;
    }


    private void SetRangeLimit(TemperatureUnit tUnit, double lowLimit_C, double highLimit_C, double lowLimit, double highLimit)
    {
      TUnit = tUnit;
      LowLimit_C = lowLimit_C;
      HighLimit_C = highLimit_C;
      LowLimit = lowLimit;
      HighLimit = highLimit;
    }

    public void SetRangeLimit(TemperatureUnit tUnit, double lowLimit_C, double highLimit_C)
    {
      double lowLimit = TemperatureUnit.ConvertFromCelsius(lowLimit_C, tUnit);
      double highLimit = TemperatureUnit.ConvertFromCelsius(highLimit_C, tUnit);
      SetRangeLimit(tUnit, lowLimit_C, highLimit_C, lowLimit, highLimit);
    }

    public void Convert(TemperatureUnit tUnit)
    {
      double lowLimit = TemperatureUnit.ConvertFromCelsius(LowLimit_C, tUnit);
      double highLimit = TemperatureUnit.ConvertFromCelsius(HighLimit_C, tUnit);
      SetRangeLimit(tUnit, LowLimit_C, HighLimit_C, lowLimit, highLimit);
    }
  }
}
