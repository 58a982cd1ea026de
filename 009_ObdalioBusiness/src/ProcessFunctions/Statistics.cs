/*
 * Tracks a running minimum, maximum, mean and per-second rate of change for each reading passed
 * through, and returns the reading unchanged. A NaN reading resets everything, and the sample
 * counter is reset before it can overflow. TareValue exposes the value of an attached Tare while
 * that tare is enabled, and is NaN otherwise.
 */
using System;
using Obdalio.Business.Config;
using Obdalio.Core;
using Obdalio.DotNetEx;
using Obdalio.Protocols;

namespace Obdalio.Business.ProcessFunctions
{
    public class Statistics : ProcessFunction
    {
        private uint _Count = 0;
        SampleData _LastSecondAverage = null;
        double _CurrentSecondAverage = double.NaN;
        uint _CurrnetSecondCount = 0;

        Tare _Tare = null;

        /// <summary>
        /// 变化率，单位秒
        /// </summary>
        public double ChangeRate { get; private set; } = double.NaN;
        public double MinValue { get; private set; } = double.NaN;
        public double MaxValue { get; private set; } = double.NaN;
        public double Average { get; private set; } = double.NaN;
        /// <summary>
        /// 皮重值，以当前工程单位输出
        /// </summary>
        public double TareValue
        {
            get
            {
                if (_Tare != null && _Tare.Enable)
                {
                    return _Tare.GetTareValue();
                }
                else
                {
                    return double.NaN;
                }
            }
        }

        public Statistics(Unit unit) : base(targetVar: null, unit: unit, targetVarMonitored: false)
        {
            Enable = true;
        }

        protected override void Clear()
        {
            _Count = 0;
            _LastSecondAverage = null;
            _CurrentSecondAverage = double.NaN;
            _CurrnetSecondCount = 0;
            ChangeRate = double.NaN;
            MinValue = double.NaN;
            MaxValue = double.NaN;
            Average = double.NaN;

            base.Clear();
        }
        protected override double GetProcessedValue(double value)
        {
            if (double.IsNaN(value))
            {
                Clear();
                return value;
            }

            // Resets all statistics when the counter reaches uint.MaxValue, so the mean restarts
            // instead of overflowing.
            if (_Count == uint.MaxValue)
                Clear();
            SampleData currentSampleData = new SampleData(value);
            // The first sample seeds minimum, maximum and mean and becomes the rate reference;
            // ChangeRate stays NaN until at least one second has passed.
            if (_Count == 0)
            {
                ChangeRate = double.NaN;
                MinValue = value;
                MaxValue = value;
                Average = value;
                _LastSecondAverage = currentSampleData;
                _CurrentSecondAverage = 0;
                _CurrnetSecondCount = 0;
            }
            else
            {
                // Samples are averaged within the current window. Once at least one second
                // separates this sample from the reference, ChangeRate is the window average minus
                // the reference value, divided by the elapsed seconds, and the window average
                // becomes the new reference. Example: a reference of 10 at 0 s and a window
                // average of 12 at 2 s give 1 per second.
                double totalValue = (_CurrentSecondAverage * _CurrnetSecondCount) + value;
                _CurrentSecondAverage = totalValue / (_CurrnetSecondCount + 1);
                double spanSeconds = TimeSpan.FromMilliseconds(currentSampleData.TickCount_Milliseconds - _LastSecondAverage.TickCount_Milliseconds).TotalSeconds;
                if (spanSeconds >= 1)
                {
                    //即使有一定的误差，比如间隔时间大于1秒，也不做微观的时间误差处理，以免增加系统负担
                    double valueSpan = _CurrentSecondAverage - _LastSecondAverage.Value;
                    ChangeRate = valueSpan / spanSeconds;
                    _LastSecondAverage = new SampleData(_CurrentSecondAverage, currentSampleData.TickCount_Milliseconds);
                    _CurrentSecondAverage = 0;
                    _CurrnetSecondCount = 0;
                }
                else
                {
                    _CurrnetSecondCount++;
                }

                if (value.IsLess(MinValue))
                    MinValue = value;
                else if (value.IsGreater(MaxValue))
                    MaxValue = value;

                // Incremental mean: an average of 4 over 3 samples plus a new 8 gives (12 + 8) / 4
                // = 5.
                double ave = (Average * _Count) + value;
                Average = ave / (_Count + 1);
            }

            _Count++;

            return value;
        }
        public void SetTare(Tare tare)
        {
            this._Tare = tare;
        }
    }
}
