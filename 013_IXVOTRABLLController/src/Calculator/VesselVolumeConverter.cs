/*
 * Maps a vessel volume type to a number: the fixed volume in mL for Fixed, 0 for
 * InfinitProvengind, and -2 for None or any other value.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.Controller.Calculator
{
    public class VesselVolumeConverter
    {
        public static double GetVolumeValue(VesselVolumeType volumeType, double volume_mL_fixed)
        {
            double vValue = 0;

            switch (volumeType)
            {
                case VesselVolumeType.None:
                    return -2;
                case VesselVolumeType.Fixed:
                    vValue = volume_mL_fixed;
                    break;
                case VesselVolumeType.InfinitProvengind:
                    // -0 is integer negation of 0, so the stored double is positive 0.
                    vValue = -0;
                    break;
                default:
                    return -2;
            }

            return vValue;
        }
    }
}
