/*
 * Wraps a TVar whose unit must be a temperature unit, keeping TUnit and the inherited Unit the
 * same: TUnit's setter also writes base.Unit, and the Unit override forwards only TemperatureUnit
 * values. UpdateValue and Reset convert incoming readings into the target unit, and Value_C
 * converts the stored value back to Celsius.
 */
using TemperatureUnit = Obdalio.Core.TemperatureUnit;
using Unit = Obdalio.Core.Unit;

namespace Obdalio.Business.Temperature
{
  public class TTemperatureVar : TVar
  {
    private TemperatureUnit _TUnit;
    public virtual TemperatureUnit TUnit
    {
      get => _TUnit; 
      protected set { _TUnit = value; base.Unit = value; }
    }
    public override Unit Unit
    {
      get => TUnit; 
      // A unit that is not a TemperatureUnit is ignored, leaving the current unit in place.
      protected set { if (value is TemperatureUnit) TUnit = value as TemperatureUnit; }
    }
    public double Value_C => TemperatureUnit.ConvertToCelsius(this.Value, this.TUnit);
    public TTemperatureVar() 
    {
      TUnit = TemperatureUnit.C;
    }
    public TTemperatureVar(TemperatureUnit tUnit, int digits, int decimals, double value):base(Unit.Empty, digits, decimals, value) 
    {
      TUnit = tUnit;
    }
    public TTemperatureVar(TemperatureUnit tUnit, int digits, int decimals): this(tUnit, digits, decimals, double.NaN)
    {
    }

    public TTemperatureVar(TTemperatureRange range) : base(range)
    {
      TUnit = range.TUnit;
    }
    public override void CopyFrom(TVar srcVar)
    {
      // Sources of any other TVar type leave this variable unchanged.
      if(srcVar is TTemperatureVar)
      {
        TTemperatureVar src = (TTemperatureVar)srcVar;
        this.Reset(src.Unit, src.Digits, src.Decimals, src.Value);
        this.TUnit = src.TUnit;
      }
    }

    public void UpdateValue(double srcValue, TemperatureUnit srcUnit)
    {
      // srcValue is converted from srcUnit into TUnit before it is stored; the variable's own unit
      // does not change.
      Value = Unit.Convert(srcValue, srcUnit, TUnit);
    }

    public void Reset(TemperatureUnit targetUnit, int targetDigits, int targetDecimals, double srcValue, TemperatureUnit srcUnit)
    {
      TUnit = targetUnit;
      Value = Unit.Convert(srcValue, srcUnit, targetUnit);
      Digits = targetDigits;
      Decimals = targetDecimals;
    }
  }
}
