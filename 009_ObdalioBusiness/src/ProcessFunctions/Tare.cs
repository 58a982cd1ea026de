/*
 * Subtracts a configured tare value from each reading, and CalculateReverseTare adds it back. The
 * configured value is converted from the config unit into this function's unit, and any change to
 * it calls Clear.
 */
using Obdalio.Business.Config;
using Obdalio.Business.Pressure;
using Obdalio.Core;
using Obdalio.DotNetEx;
using Obdalio.Protocols;

namespace Obdalio.Business.ProcessFunctions
{
    /// <summary>
    /// 扣重
    /// </summary>
    public class Tare : ProcessFunction
    {
        public Business.Config.TareConfig Config { get; set; } = new Business.Config.TareConfig();

        double _TareValue = 0;
        public Tare(TVar targetVar, Unit unit) : base(targetVar: targetVar, unit: unit, targetVarMonitored: true)
        {
        }

        protected override double GetProcessedValue(double value)
        {
            return CalculateTare(value, _TareValue);
        }

        /// <summary>
        /// Stores the value every time but clears only when it differs, so reapplying the same
        /// configuration keeps the current state.
        /// </summary>
        public void SetConfig(double tareValue)
        {
            bool needClear = false;
            if (!this._TareValue.IsEqual(tareValue))
                needClear = true;
            this._TareValue = tareValue;

            if (needClear)
            {
                Clear();
            }
        }
        public void SetConfig(Business.Config.TareConfig config)
        {
            this.Config = config;
            this.Enable = config.Enable;
            double value = Units.Convert(config.TareValue, config.Unit, this.Unit);
            SetConfig(value);
        }
        public double GetTareValue()
        {
            return _TareValue;
        }
        /// <summary>
        /// Example: a reading of 105 with a tare of 5 gives 100, and CalculateReverseTare turns 100
        /// back into 105.
        /// </summary>
        public static double CalculateTare(double value, double tareValue)
        {
            return value - tareValue;
        }
        public static double CalculateReverseTare(double value, double tareValue)
        {
            return value + tareValue;
        }
    }
}
