/*
 * Temperature channel that hands its work to one selected TemperatureFunctionalItem.
 * SetFunctionalItems must run first: it lets the base class pick the selected item and, when that
 * item is a TemperatureFunctionalItem, caches it in SelectedPressureFunctionalItem. TUnit,
 * SetInnerRange and SetProcessValues all go through that cached item, while the two Initialize
 * methods fan out to every item in FunctionalItems.
 */
using System;

namespace Obdalio.Business.Temperature
{
    /// <summary>
    /// 温度通道
    /// </summary>
    public class TemperatureChannel : BaseChannel
    {

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id">通道ID（和驱动程序、模块中的某一个物理通道对应）</param>
        /// <param name="chType">通道类型</param>
        /// <param name="name">通道名称</param>
        /// <param name="module">通道所属的模块</param>
        public TemperatureChannel(Guid id, ChannelType chType, string name, IModule module)
            : base(id, chType, SignalCategory.Temperature, name, module)
        {

        }

        /* 重载 */
        /// <summary>
        /// 复位
        /// </summary>
        public override void Reset()
        {
        }

        /* 附加功能 */
        private TemperatureFunctionalItem _SelectedPressureFunctionalItem;
        /// <summary>
        /// 当前选择的温度功能
        /// </summary>
        /// <remarks>
        /// 代理自SelectedFunctionalItem
        /// </remarks>
        public TemperatureFunctionalItem SelectedPressureFunctionalItem
        {
            get => _SelectedPressureFunctionalItem;
            protected set
            {
                _SelectedPressureFunctionalItem = value;
            }
        }

        /// <summary>
        /// 温度单位
        /// </summary>
        public Core.TemperatureUnit TUnit
        {
            // Throws NullReferenceException until SetFunctionalItems has selected a
            // TemperatureFunctionalItem; the same precondition holds for SetInnerRange and
            // SetProcessValues.
            get => SelectedPressureFunctionalItem.TUnit;
        }

        private bool _IsOverRange;
        /// <summary>
        /// 超出了传感器的硬量程范围
        /// </summary>
        public bool IsOverRange
        {
            get { return _IsOverRange; }
            set
            {
                if (_IsOverRange != value)
                {
                    _IsOverRange = value;
                }
            }
        }

        public override void SetFunctionalItems(IFunctionalItem[] items, int selectIndex)
        {
            base.SetFunctionalItems(items, selectIndex);

            // If the selected item is not a TemperatureFunctionalItem, or none is selected, the
            // cached item keeps its previous value rather than being cleared.
            TemperatureFunctionalItem tfi = SelectedFunctionalItem as TemperatureFunctionalItem;
            if (tfi != null)
            {
                SelectedPressureFunctionalItem = tfi;
            }
        }

        /// <summary>
        /// 设置内部量程
        /// </summary>
        public void SetInnerRange(TTemperatureRange range)
        {
            SelectedPressureFunctionalItem.SetInnerRange(range);
        }

        /// <summary>
        /// 初始化处理变量管理器
        /// </summary>
        public void InitializeProcessVariableManager()
        {
            // Runs on every item, not just the selected one, so an item selected later already has
            // its variables.
            foreach (IFunctionalItem fi in FunctionalItems)
                fi.InitializeProcessVariableManager();
        }

        /// <summary>
        /// 初始化处理功能管理器
        /// </summary>
        public void InitializeProcessFunctionManager()
        {
            // Like the variable pass, this covers all items; it has to follow
            // InitializeProcessVariableManager because each item's Filter, Tare and Scale
            // functions are built around VarMgr entries looked up by name.
            foreach (IFunctionalItem fi in FunctionalItems)
                fi.InitializeProcessFunctionManager();
        }

        /// <summary>
        /// 设置过程值
        /// </summary>
        /// <param name="tUnit">单位</param>
        /// <param name="processValues">过程值，Channel ADC校准时processVals[0]为Sensor Trimmed</param>
        /// <returns>更新了过程值返回true，没有更新返回false</returns>
        public bool SetProcessValues(Core.TemperatureUnit tUnit, params double[] processValues)
        {
            // The returned flag comes straight from the item, whose SetProcessValues returns true
            // on every path.
            return SelectedPressureFunctionalItem.SetProcessValues(tUnit, processValues);
        }
    }
}
