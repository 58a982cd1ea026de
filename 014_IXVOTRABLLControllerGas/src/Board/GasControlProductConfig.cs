using Obdalio.Check.CRC;
using Obdalio.DotNetEx;

namespace IXVOTRA.BLL.Controller.Gas.Board
{
    /// <summary>
    /// Product pressure range kept by the gas board (CPPI 511 write, 512 read), twin of LiquidControlPressureRangeConfig:
    /// f32 low limit kPa abs, f32 high limit kPa abs, u8 control parameter, CRC16-CCITT-FALSE of those 9 bytes.
    /// </summary>
    public class GasControlProductConfig
    {
        public float PressureAbility_LowLimit_kPa_Abs { get; set; }

        public float PressureAbility_HighLimit_kPa_Abs { get; set; }

        public byte ControlParameter { get; set; }

        public static byte[] GetBytes(GasControlProductConfig config)
        {
            var bytes = new List<byte>();
            if (config != null)
            {
                bytes.AddRange(XBitConverter.GetBytes(config.PressureAbility_LowLimit_kPa_Abs, false));
                bytes.AddRange(XBitConverter.GetBytes(config.PressureAbility_HighLimit_kPa_Abs, false));
                bytes.Add(config.ControlParameter);
                bytes.AddRange(XBitConverter.GetBytes((ushort)CRC16.CCITT_FALSE.CheckSum(bytes.ToArray()), false));
            }
            return bytes.ToArray();
        }

        public static GasControlProductConfig Parse(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 9)
                return null;
            return new GasControlProductConfig
            {
                PressureAbility_LowLimit_kPa_Abs = XBitConverter.ToSingle(bytes, 0, false),
                PressureAbility_HighLimit_kPa_Abs = XBitConverter.ToSingle(bytes, 4, false),
                ControlParameter = bytes[8],
            };
        }
    }
}
