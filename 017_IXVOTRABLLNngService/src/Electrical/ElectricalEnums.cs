namespace IXVOTRA.BLL.Electrical.Enums
{
    /// <summary>
    /// Measurement item of the electrical module; sent as its number (W:EITEM).
    /// </summary>
    public enum MeasurementItem : byte
    {
        NoneSensor = 0,
        Current = 1,
        Temperature = 2,
    }

    /// <summary>
    /// Calibration item: the three channels (CH1 1V, CH2 10V, CH3 22mA) and the ranges written with
    /// temperature-compensation or memory data.
    /// </summary>
    public enum CalibrationItem : byte
    {
        CH1 = 1,
        CH2 = 2,
        CH3 = 3,
        Voltage_1V = 4,
        Voltage_10V = 5,
        Current_22mA = 6,
    }

    /// <summary>
    /// Kind of a calibration record; None when the module holds no record.
    /// </summary>
    public enum CalibrationDataType : byte
    {
        None = 0,
        SI = 1,
        User = 2,
        TemperatureCompensation = 3,
        Memory = 4,
    }
}
