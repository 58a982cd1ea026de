/*
 * Holds one set of live readings: pressure in its reported unit plus a kPa equivalent,
 * temperature-corrected and raw pressure, and two temperatures. The constructor sets every value
 * from a five-slot array, and the private setters leave them read-only from outside.
 */
using Obdalio.Core;

namespace Obdalio.Business.PressureModule
{
    /// <summary>
    /// As a struct, default(PMLiveData) has zero values and null pressure units, unlike the kPa
    /// fallback the constructor applies.
    /// </summary>
    public struct PMLiveData
    {
        public float Pressure
        {
            get { return _Pressure; }
            private set { _Pressure = value; }
        }
        public PressureUnit PressureUnit
        {
            get { return _PressureUnit; }
            private set { _PressureUnit = value; }
        }

        public float TemperatureCorrectedPressure
        {
            get { return _TemperatureCorrectedPressure; }
            private set { _TemperatureCorrectedPressure = value; }
        }

        public PressureUnit TemperatureCorrectedPressureUnit
        {
            get { return _TemperatureCorrectedPressureUnit; }
            private set { _TemperatureCorrectedPressureUnit = value; }
        }

        public float RawPressure
        {
            get { return _RawPressure; }
            private set { _RawPressure = value; }
        }

        public PressureUnit RawPressureUnit
        {
            get { return _RawPressureUnit; }
            private set { _RawPressureUnit = value; }
        }

        public float TMPTemperature
        {
            get { return _TMPTemperature; }
            private set { _TMPTemperature = value; }
        }
        public TemperatureUnit TMPTemperatureUnit
        {
            get { return _TMPTemperatureUnit; }
            private set { _TMPTemperatureUnit = value; }
        }

        public float ADTemperature
        {
            get { return _ADTemperature; }
            private set { _ADTemperature = value; }
        }
        public TemperatureUnit ADTemperatureUnit
        {
            get { return _ADTemperatureUnit; }
            private set { _ADTemperatureUnit = value; }
        }

        private float _Pressure;
        private PressureUnit _PressureUnit;
        private float _TemperatureCorrectedPressure;
        private PressureUnit _TemperatureCorrectedPressureUnit;
        private float _RawPressure;
        private PressureUnit _RawPressureUnit;
        private float _TMPTemperature;
        private TemperatureUnit _TMPTemperatureUnit;
        private float _ADTemperature;
        private TemperatureUnit _ADTemperatureUnit;

        public float PressurekPa { get => _PressurekPa; private set => _PressurekPa = value; }
        private float _PressurekPa;

        /// <summary>
        /// pv must hold at least five values, in the order pressure, temperature-corrected
        /// pressure, raw pressure, TMP temperature, AD temperature; a shorter array throws
        /// IndexOutOfRangeException. Only the main pressure takes the given unit (kPa when null)
        /// and gets a kPa conversion through ConverttoKPa. The corrected and raw pressures are
        /// always labelled kPa and both temperatures C, whatever the device reported.
        /// </summary>
        public PMLiveData(float[] pv, PressureUnit pUnit)
        {
            _Pressure = pv[0];
            _PressureUnit = pUnit ?? PressureUnit.kPa;
            _PressurekPa = PressureUnit.ConverttoKPa(pv[0], _PressureUnit);
            _TemperatureCorrectedPressure = pv[1];
            _TemperatureCorrectedPressureUnit = PressureUnit.kPa;
            _RawPressure = pv[2];
            _RawPressureUnit = PressureUnit.kPa;
            _TMPTemperature = pv[3];
            _TMPTemperatureUnit = TemperatureUnit.C;
            _ADTemperature = pv[4];
            _ADTemperatureUnit = TemperatureUnit.C;
        }
    }
}
