using System;
using System.Collections.Generic;
using System.Linq;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.Controller.Calculator
{
    /// <summary>
    /// Keeps timed pressure samples (kPa, with the running status) for the last bufferSeconds and reports
    /// the peak-to-peak change over a recent window.
    /// </summary>
    public class PressureChangeRateCalculator
    {
        readonly int _BufferSeconds;
        readonly List<(long tick, double kPa, ControllerRunningStatus status)> _Samples = new List<(long, double, ControllerRunningStatus)>();

        public PressureChangeRateCalculator(int bufferSeconds) => _BufferSeconds = bufferSeconds;

        public void AddSample(double pressure_kPa, ControllerRunningStatus status) => AddSample(pressure_kPa, status, Environment.TickCount64);

        public void AddSample(double pressure_kPa, ControllerRunningStatus status, long tickMilliseconds)
        {
            if (double.IsNaN(pressure_kPa)) return;
            lock (_Samples)
            {
                _Samples.Add((tickMilliseconds, pressure_kPa, status));
                _Samples.RemoveAll(s => tickMilliseconds - s.tick > _BufferSeconds * 1000L);
            }
        }

        /// <summary>Max minus min over the last seconds; 0 with fewer than two samples.</summary>
        public double CalculatePeaktoPeakPressurekPa(int seconds) => PeakToPeak(seconds, null);

        /// <summary>As above, counting only samples taken in status.</summary>
        public double CalculatePeaktoPeakPressurekPa(int seconds, ControllerRunningStatus status) => PeakToPeak(seconds, status);

        double PeakToPeak(int seconds, ControllerRunningStatus? status)
        {
            lock (_Samples)
            {
                if (_Samples.Count == 0) return 0;
                long last = _Samples[_Samples.Count - 1].tick;
                var values = _Samples.Where(s => last - s.tick <= seconds * 1000L && (status == null || s.status == status)).Select(s => s.kPa).ToList();
                return values.Count < 2 ? 0 : values.Max() - values.Min();
            }
        }
    }
}
