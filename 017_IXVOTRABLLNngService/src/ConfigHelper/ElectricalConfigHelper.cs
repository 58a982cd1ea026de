/*
 * Syncs the device's electrical measurement category with the stored user setting, and stores a
 * new category. LoadingElectricalConfig compares the stored category with the live one. Only when
 * they differ does it send a command, using the item and config byte that
 * GetMeasurementItemAndConfigInfo maps from the category. SetElectricalCategory only rewrites the
 * stored config, so the device picks up a new category the next time LoadingElectricalConfig runs.
 */
using Obdalio.Business.PressureModule;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.ConfigCenter.Config.Electrical;
using Obdalio.Business.Config;
using Obdalio.Core;
using Obdalio.Business;
using Obdalio.Business.Pressure;
using Obdalio.Business.ProcessFunctions;
using IXVOTRA.BLL.Electrical.Enums;
using IXVOTRA.BLL.Electrical;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.NngService.ConfigHelper
{
    /// <summary>
    /// Electrical Config Helper
    /// </summary>
    public class ElectricalConfigHelper
    {

        #region Electrical
        ///<summary>
        /// Loading Electrical Config
        /// </summary>
        internal static void LoadingElectricalConfig(IXVOTRA.BLL.Electrical.Electrical electrical)
        {
            //加载电气量测量配置类别
            ElectricalConfig config = UserConfigManager.GetElectricalConfig();
            // Skipping a matching category means no command is sent when the device already
            // reports the stored one.
            if (electrical.Livedata.Category != config.Category)
            {
                // For a category with no mapping, the call returns false and no command is sent,
                // so the device keeps its current category.
                if (GetMeasurementItemAndConfigInfo(config.Category, out MeasurementItem item, out byte configInfo))
                {
                    electrical.Commands.SetMeasurementItem(item, configInfo);
                }
            }
        }
        /// <summary>
        /// Maps a category to a measurement item plus a config byte: two categories go to
        /// Temperature with 0x00 and 0x01, and two go to Current with 0x02 and 0x01.
        /// </summary>
        internal static bool GetMeasurementItemAndConfigInfo(ElectricalCategory category, out MeasurementItem item, out byte configInfo)
        {
            // The out parameters get defaults before the switch because C# requires them to be
            // assigned on every path, including the default branch that returns false.
            item = MeasurementItem.Current;
            configInfo = 0x02;
            switch (category)
            {
                case ElectricalCategory.外电加电控制器:
                    item = MeasurementItem.Temperature;
                    configInfo = 0x00;
                    break;
                case ElectricalCategory.外电加电压型:
                    item = MeasurementItem.Temperature;
                    configInfo = 0x01;
                    break;
                case ElectricalCategory.外电加电流型:
                    item = MeasurementItem.Current;
                    configInfo = 0x02;
                    break;
                case ElectricalCategory.内电加电压型:
                    item = MeasurementItem.Current;
                    configInfo = 0x01;
                    break;
                // Any other category, including a value outside the enum, returns false; callers
                // must then ignore the default Current/0x02 left in the outs.
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the whole stored electrical config, changes only Category and writes it back, so
        /// its other fields are kept; returns whatever the save reports.
        /// </summary>
        internal static bool SetElectricalCategory(ElectricalCategory category)
        {
            ElectricalConfig config = UserConfigManager.GetElectricalConfig();
            config.Category = category;
            return UserConfigManager.SetElectricalConfig(config);
        }
        #endregion

    }
}
