using Obdalio.Core;
using Obdalio.DotNetEx;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    /// <summary>
    /// Calibration points of the liquid board's barometer (CPPI 525 write, 527 read for a role):
    /// u8 role, u8 point count n, then n pairs of f32 reference kPa abs and f32 measured kPa abs (big-endian).
    /// </summary>
    public class BMPCalData
    {
        public CalibrationRole Role { get; set; }

        public List<(float Reference_kPa, float Measured_kPa)> Points { get; } = new List<(float, float)>();

        public byte[] Telegram
        {
            get
            {
                var bytes = new List<byte> { (byte)Role, (byte)Points.Count };
                foreach (var (reference, measured) in Points)
                {
                    bytes.AddRange(XBitConverter.GetBytes(reference, false));
                    bytes.AddRange(XBitConverter.GetBytes(measured, false));
                }
                return bytes.ToArray();
            }
        }

        public static bool TryParse(CalibrationRole role, byte[] block, out BMPCalData data)
        {
            data = new BMPCalData { Role = role };
            if (block == null || block.Length < 2 || block[0] != (byte)role || block.Length != 2 + block[1] * 8)
                return false;
            for (int i = 2; i < block.Length; i += 8)
                data.Points.Add((XBitConverter.ToSingle(block, i, false), XBitConverter.ToSingle(block, i + 4, false)));
            return true;
        }
    }
}
