namespace IXVOTRA.DataCenter.Data.SystemStatus
{
    /// <summary>The liquid board's accumulator pressure and when it was measured.</summary>
    public class Accumulator
    {
        public double Pressure_kPa { get; set; } = double.NaN;
        public DateTime UpdateDateTime { get; set; } = DateTime.MinValue;
    }
}
