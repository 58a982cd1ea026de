using Newtonsoft.Json;
using IXVOTRA.Common.Enum;
using ICSharpCode.SharpZipLib.Zip;
using System.CodeDom;

namespace IXVOTRA.ConfigCenter.Config.Electrical
{
    /// <summary>
    /// 电子单元配置类
    /// </summary>
    public class ElectricalConfig
    {
        /// <summary>
        /// 电子单元类型
        /// </summary>
        public ElectricalCategory Category { get; set; } = ElectricalCategory.四通道类型Ⅱ;

        /// <summary>
        ///通道数
        /// </summary>
        public int Digitals_22mA{ get; set; } = 6;

        /// <summary>
        ///通道数
        /// </summary>
        public int Digitals_1V { get; set; } = 6;
        /// <summary>
        ///通道数
        /// </summary>
        public int Digitals_10V { get; set; } = 6;

    }
}
