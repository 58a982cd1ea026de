/*
 * Holds five pressure readings the board returns for the calibration command, filled by the static
 * Parse from a received byte block. All setters except the atmospheric one are private, so Parse
 * is the only way the other four values change.
 */
using Obdalio.DotNetEx;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    /// <summary>
    /// 使用校准命令，下位机返回的压力参数（表征差压变送器原始值或换算后的值）
    /// </summary>
    public class CalibrationLiveData
    {
        /// <summary>
        /// Backing fields start at 0 and keep their last parsed value until the next Parse call.
        /// </summary>
        private float _IPMHRaw;
        private float _IPMLRaw;
        private float _ATM_Raw;
        private float _pumpSourcePinRaw;
        private float _superchargeFrontPctlRaw;
        /// <summary>
        /// CPS中高量程压力值kPa(计算值）
        /// </summary>
        public float IPMHRaw_kPa
        {
            get { return _IPMHRaw; }
            private set { _IPMHRaw = value; }
        }
        /// <summary>
        /// CPS中低量程压力值kPa(计算值）
        /// </summary>
        public float IPMLRaw_kPa
        {
            get { return _IPMLRaw; }
            private set { _IPMLRaw = value; }
        }
        /// <summary>
        /// 大气压kPa(计算值）
        /// </summary>
        public float ATM_Raw_kPa
        {
            get { return _ATM_Raw; }
            set { _ATM_Raw = value; }
        }
        /// <summary>
        /// 动力源压力传感器压力kPa（计算值）
        /// </summary>
        public float PumpSourcePinRaw
        {
            get { return _pumpSourcePinRaw; }
            private set { _pumpSourcePinRaw = value; }
        }
        /// <summary>
        /// 增压泵进口压力kPa(计算值）
        /// </summary>
        public float SuperchargeFrontPctlRaw
        {
            get { return _superchargeFrontPctlRaw; }
            private set { _superchargeFrontPctlRaw = value; }
        }
        /// <summary>
        /// 解析数据块，填充CalibrationLiveData对象
        /// </summary>
        /// <param name="calLiveData">标定数据</param>
        /// <param name="block">数据块</param>
        /// <param name="startIndex">开始解析位置，已经包含了命令模式1个字节的偏移量</param>
        public static void Parse(CalibrationLiveData calLiveData, byte[] block, int startIndex)
        {
            // A null target is ignored silently, and block is not length-checked here, so the five
            // reads need 20 bytes starting at startIndex.
            if (calLiveData != null)
            {
                // Five consecutive 4-byte floats are read in fixed order at offsets 0, 4, 8, 12
                // and 16 from startIndex. For example, startIndex 1 reads bytes 1-4, 5-8, 9-12,
                // 13-16 and 17-20.
                calLiveData.IPMHRaw_kPa = XBitConverter.ToSingle(block, startIndex, false);
                calLiveData.IPMLRaw_kPa = XBitConverter.ToSingle(block, startIndex + 4, false);
                calLiveData.ATM_Raw_kPa = XBitConverter.ToSingle(block, startIndex + 8, false);
                calLiveData.PumpSourcePinRaw = XBitConverter.ToSingle(block, startIndex + 12, false);
                calLiveData.SuperchargeFrontPctlRaw = XBitConverter.ToSingle(block, startIndex + 16, false);
            }
        }
    }
}
