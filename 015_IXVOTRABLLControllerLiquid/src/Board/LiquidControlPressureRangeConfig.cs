/*
 * Turns a pressure-range setting (low limit, high limit, control byte) into a byte array with a
 * CRC16 CCITT-FALSE checksum at the end, and reads such an array back. GetBytes writes the payload
 * and then its checksum. Parse reads the same payload offsets and ignores anything after the first
 * nine bytes.
 */
using System.Collections.Generic;
using Obdalio.Check.CRC;
using Obdalio.DotNetEx;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    public class LiquidControlPressureRangeConfig
    {
        /// <summary>
        /// 最低压控可达压力，单位 kPa_Abs
        /// </summary>
        public float PressureAbility_LowLimit_kPa_Abs { get; set; }

        /// <summary>
        /// 最高压控可达压力，单位 kPa_Abs
        /// </summary>
        public float PressureAbility_HighLimit_kPa_Abs { get; set; }

        /// <summary>
        /// 控制参数
        /// </summary>
        public byte ControlParameter { get; set; }

        /// <summary>
        /// Layout: low limit at bytes 0–3, high limit at 4–7, control byte at 8, then the CRC
        /// value. A null config gives an empty array.
        /// </summary>
        public static byte[] GetBytes(LiquidControlPressureRangeConfig config)
        {
            List<byte> bytes = new List<byte>();
            if (config != null)
            {
                bytes.AddRange(XBitConverter.GetBytes(config.PressureAbility_LowLimit_kPa_Abs, false));
                bytes.AddRange(XBitConverter.GetBytes(config.PressureAbility_HighLimit_kPa_Abs, false));
                bytes.Add(config.ControlParameter);

                //以这样的方式保存时，需要附上CRC值，方便读取时数据的有效性的验证
                ushort valueCRC = (ushort)CRC16.CCITT_FALSE.CheckSum(bytes.ToArray());

                // The checksum covers only the nine payload bytes, so it has to be appended after
                // they are all in place.
                bytes.AddRange(XBitConverter.GetBytes(valueCRC, false));
            }
            return bytes.ToArray();
        }

        public static LiquidControlPressureRangeConfig Parse(byte[] bytes)
        {
            // Nine bytes is the payload length without the CRC, so an array holding only the
            // payload also parses.
            if (bytes == null || bytes.Length < 9)
                return null;
            else
            {
                // The offsets and the false flag match GetBytes, so a round trip gives back the
                // same values.
                float limitLow = XBitConverter.ToSingle(bytes, 0, false);
                float limitHigh = XBitConverter.ToSingle(bytes, 4, false);
                byte controlParameter = bytes[8];


                return new LiquidControlPressureRangeConfig()
                {
                    PressureAbility_LowLimit_kPa_Abs = limitLow,
                    PressureAbility_HighLimit_kPa_Abs = limitHigh,
                    ControlParameter = controlParameter,
                };
            }
        }
    }
}
