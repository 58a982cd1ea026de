/*
 * Holds an on/off switch, off by default, and a duration in seconds, defaulting to 120, as
 * unchecked auto-properties.
 */
using Newtonsoft.Json;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.ConfigCenter.Config.Controller
{
    public class VentConvertMeasureConfig
    {
        /// <summary>
        /// 是否启用换气与测量转换
        /// </summary>
        public bool Enable { get; set; } = false;
        /// <summary>
        /// 吹扫时长
        /// </summary>
        public int DwellSeconds { get; set; } = 120;
    }
}
