/*
 * Channel that tracks its selected humidity item in a typed field and forwards range changes,
 * initialisation and readings to it. After each reading it copies the item's over-range and
 * stability flags onto the channel. SetFunctionalItems must select a humidity item before HUnit,
 * SetInnerRange or SetProcessValues are used, since all three dereference that typed selection.
 */
using System;
using Obdalio.Core;

namespace Obdalio.Business.Humidity
{
    /// <summary>
    /// 表示一个湿度通道类
    /// </summary>
    public class HumidityChannel : BaseChannel
    {
        /// <summary>
        /// Typed copy of the base selection. It is only updated when the selected item is a
        /// HumidityFunctionalItem.
        /// </summary>
        private HumidityFunctionalItem _SelectedHumidityFunctionalItem;

        /// <summary>
        /// 当前选择的湿度功能项对象
        /// </summary>
        public HumidityFunctionalItem SelectedHumidityFunctionalItem { get => _SelectedHumidityFunctionalItem; protected set { _SelectedHumidityFunctionalItem = value; } }
        /// <summary>
        /// 单位
        /// </summary>
        public HumidityUnit HUnit { get => (HumidityUnit)SelectedHumidityFunctionalItem.Range.Unit; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id">通道ID</param>
        /// <param name="chType">通道类型</param>
        /// <param name="name">通道名称</param>
        /// <param name="module">所属模块</param>
        public HumidityChannel(Guid id, ChannelType chType, String name, IModule module)
            : base(id, chType, SignalCategory.Humidity, name, module)
        {
        }

        /// <summary>
        /// 设置功能项
        /// </summary>
        /// <param name="items"></param>
        /// <param name="selectIndex"></param>
        public override void SetFunctionalItems(IFunctionalItem[] items, int selectIndex)
        {
            // The base call sets SelectedFunctionalItem, which is then checked for the humidity
            // type.
            base.SetFunctionalItems(items, selectIndex);
            var currentItem = SelectedFunctionalItem as HumidityFunctionalItem;
            if (currentItem != null)
            {
                // If the newly selected item is not a humidity item, the previous typed selection
                // stays in place.
                SelectedHumidityFunctionalItem = currentItem;
            }
        }

        /// <summary>
        /// 设置内部测量量程。
        /// </summary>
        /// <param name="range"></param>
        public void SetInnerRange(TRange range)
        {
            // Only the selected item gets the new range. Other humidity items keep theirs.
            SelectedHumidityFunctionalItem.SetInnerRange(range);
        }

        /// <summary>
        /// 初始化所有功能项过程变量管理。此方法用于模块硬件驱动存在后，重新设置每个湿度功能项的过程变量。
        /// </summary>
        public void InitializeProcessVariableManager()
        {
            // Each item creates only the variables it lacks, so this can be called again after the
            // hardware driver appears.
            foreach (var func in this.FunctionalItems) func.InitializeProcessVariableManager();
        }

        /// <summary>
        /// 初始化所有功能项的过程函数管理。此方法应该在湿度功能项的过程变量初始化后调用。
        /// </summary>
        public void InitializeProcessFunctionManager()
        {
            foreach (var func in this.FunctionalItems) func.InitializeProcessFunctionManager();
        }

        /// <summary>
        /// 使用混合过程数值
        /// </summary>
        /// <param name="hUnit"></param>
        /// <param name="processValues"></param>
        /// <returns></returns>
        public bool SetProcessValues(HumidityUnit hUnit, params double[] processValues)
        {
            // The readings go to the selected item only. The flags are copied afterwards so they
            // describe that same reading.
            var success = SelectedHumidityFunctionalItem.SetProcessValues(hUnit, processValues);
            IsOverRange = SelectedHumidityFunctionalItem.IsOverRange;
            IsStabled = SelectedHumidityFunctionalItem.IsStabled;
            return success;
        }
    }
}
