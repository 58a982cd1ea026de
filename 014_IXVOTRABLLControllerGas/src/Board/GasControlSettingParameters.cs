using IXVOTRA.BLL.Controller.Calculator;
using Obdalio.Core;
using Obdalio.DotNetEx;

namespace IXVOTRA.BLL.Controller.Gas.Board
{
    /// <summary>
    /// Control settings sent to the gas board (CPPI 618), twin of LiquidControlSettingParameters.
    /// Telegram: u8 pressure type (0 gauge, 1 absolute), f32 vessel volume in mL (big-endian), 5 bytes.
    /// </summary>
    public class GasControlSettingParameters
    {
        public GasControlSettingParameters()
        {
        }

        public GasControlSettingParameters(ControlOption ctrlOption)
        {
            PressureType = ctrlOption.PressureType;
            Volume_mL = (float)VesselVolumeConverter.GetVolumeValue(ctrlOption.VolumeType, ctrlOption.VolumeML_Fixed);
        }

        public PressureType PressureType { get; set; } = PressureType.Gauge;

        public float Volume_mL { get; set; }

        public byte[] Telegram
        {
            get
            {
                var bytes = new List<byte> { (byte)(PressureType == PressureType.Absolute ? 1 : 0) };
                bytes.AddRange(XBitConverter.GetBytes(Volume_mL, false));
                return bytes.ToArray();
            }
        }
    }
}
