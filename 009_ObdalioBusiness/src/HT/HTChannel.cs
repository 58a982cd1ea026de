/*
 * Maps a combined humidity/temperature channel onto its functional items by dispatching on each
 * item's concrete type: humidity items get the humidity range, unit and values, and temperature
 * items get the temperature ones. SetFunctionalItems switches the channel's Signal to match the
 * selected item. InitializeProcessVariableManager must run before
 * InitializeProcessFunctionManager: it first creates each item's variables, then cross-links the
 * last humidity item and the last temperature item so each can read the other's SV variable as
 * "TV". SetProcessValues then pushes one batch of readings into every item.
 */
using System;
using Obdalio.Business.Humidity;
using Obdalio.Business.Temperature;
using Obdalio.Core;

namespace Obdalio.Business.HT
{
    /// <summary>
    /// 表示一个温湿复合模块的湿度或温度通道类
    /// </summary>
    public class HTChannel : BaseChannel
    {
        #region 变量
        /// <summary>
        /// Backing field for IsOverRange. Nothing in this class sets it from the items' results.
        /// </summary>
        private bool _IsOverRange;
        #endregion

        /// <summary>
        /// Reads the unit from the selected item's range. It assumes an item has already been
        /// selected through SetFunctionalItems.
        /// </summary>
        public Unit Unit { get => SelectedFunctionalItem.Range.Unit; }

        /// <summary>
        /// 是否超过量程
        /// </summary>
        public bool IsOverRange
        {
            get { return _IsOverRange; }
            set
            {
                // Assigns only when the value changes. No notification or other side effect is
                // tied to the change.
                if (_IsOverRange != value)
                {
                    _IsOverRange = value;
                }
            }
        }

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id">通道ID</param>
        /// <param name="chType">通道类型</param>
        /// <param name="name">通道名称</param>
        /// <param name="module">所属模块</param>
        public HTChannel(Guid id, ChannelType chType, String name, IModule module)
            : base(id, chType, SignalCategory.Humidity, name, module)
        { }

        #endregion

        /// <summary>
        /// Empty override. Resetting this channel has no effect here.
        /// </summary>
        public override void Reset()
        {
        }

        /// <summary>
        /// 设置功能项
        /// </summary>
        /// <param name="items"></param>
        /// <param name="selectIndex"></param>
        public override void SetFunctionalItems(IFunctionalItem[] items, int selectIndex)
        {
            // The base call must run first, because the type checks below read the
            // SelectedFunctionalItem it sets.
            base.SetFunctionalItems(items, selectIndex);
            var currentItem = SelectedFunctionalItem as HumidityFunctionalItem;
            if (currentItem != null)
            {
                // The constructor starts Signal as Humidity. This switches it to match whichever
                // kind of item is selected.
                this.Signal = SignalCategory.Humidity;
            }
            else
            {
                // If the selected item is neither humidity nor temperature, Signal keeps its
                // previous value.
                var currentTempItem = SelectedFunctionalItem as TemperatureFunctionalItem;
                if (currentTempItem != null)
                {
                    this.Signal = SignalCategory.Temperature;
                }
            }
        }

        /// <summary>
        /// 获取功能项的量程描述
        /// </summary>
        /// <returns></returns>
        public string GetSelectFunctionItemInnerRangeText()
        {
            var currentItem = SelectedFunctionalItem as HumidityFunctionalItem;
            if (currentItem != null)
            {
                // Humidity items expose RangeText directly. Temperature items are read through
                // their InnerRange instead.
                return currentItem.RangeText;
            }
            else
            {
                var currentTempItem = SelectedFunctionalItem as TemperatureFunctionalItem;
                if (currentTempItem != null)
                {
                    return currentTempItem.InnerRange.RangeText;
                }
            }
            // Placeholder text when nothing is selected or the selected item is of some other
            // type.
            return "----";
        }

        #region SinglechannelSpecified

        /// <summary>
        /// 设置内部湿度和温度测量量程
        /// </summary>
        /// <param name="hRange"></param>
        /// <param name="tRange"></param>
        public void SetInnerRange(TRange hRange, TTemperatureRange tRange)
        {
            // Unlike HumidityChannel.SetInnerRange, this applies to every item, not only the
            // selected one. Each item receives the range that matches its type.
            foreach (var function in FunctionalItems)
            {
                var functionHumidityItem = function as HumidityFunctionalItem;
                if (functionHumidityItem != null)
                {
                    functionHumidityItem.SetInnerRange(hRange);
                }
                else
                {
                    var functionTempItem = function as TemperatureFunctionalItem;
                    if (functionTempItem != null)
                    {
                        functionTempItem.SetInnerRange(tRange);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// 初始化所有功能项过程变量管理。此方法用于模块硬件驱动存在后，重新设置每个湿度功能项的过程变量。
        /// </summary>
        public void InitializeProcessVariableManager()
        {
            // These keep the last item of each type found in the loop. Only those two items are
            // cross-linked afterwards.
            HumidityFunctionalItem hItem = null;
            TemperatureFunctionalItem tItem = null;
            foreach (var function in FunctionalItems)
            {
                if (function is HumidityFunctionalItem)
                {
                    hItem = function as HumidityFunctionalItem;
                    hItem.InitializeProcessVariableManager();
                }
                else if (function is TemperatureFunctionalItem)
                {
                    tItem = function as TemperatureFunctionalItem;
                    tItem.InitializeProcessVariableManager();
                }
            }
            // Cross-linking needs both kinds of item. It runs only after both have initialised,
            // because their SV references are created during that step.
            if (hItem != null && tItem != null)
            {
                // The humidity item registers a reference named "TV" to the temperature item's SV
                // variable. The next line does the reverse.
                hItem.VarMgr.Ref.AddRefVar("TV", tItem.VarMgr.Ref.GetReferedName("SV"), tItem.VarMgr.Ref.SV);
                tItem.VarMgr.Ref.AddRefVar("TV", hItem.VarMgr.Ref.GetReferedName("SV"), hItem.VarMgr.Ref.SV);
            }
        }

        /// <summary>
        /// 初始化所有功能项的过程函数管理。此方法应该在湿度功能项的过程变量初始化后调用。
        /// </summary>
        public void InitializeProcessFunctionManager()
        {
            // Must follow InitializeProcessVariableManager, because the functions bind to
            // variables created there.
            foreach (var func in this.FunctionalItems) func.InitializeProcessFunctionManager();
        }

        /// <summary>
        /// 使用混合过程数值
        /// </summary>
        /// <param name="hUnit"></param>
        /// <param name="tUnit"></param>
        /// <param name="humidityProcessValues"></param>
        /// <param name="temperatureProcessValues"></param>
        /// <returns></returns>
        public bool SetProcessValues(HumidityUnit hUnit, double[] humidityProcessValues, TemperatureUnit tUnit, double[] temperatureProcessValues)
        {
            // Every item receives the array for its own type, not just the selected item. Items of
            // any other type are skipped.
            foreach (var item in FunctionalItems)
            {
                var functionItemH = item as HumidityFunctionalItem;
                if (functionItemH != null)
                {
                    functionItemH.SetProcessValues(hUnit, humidityProcessValues);
                }
                else
                {
                    var functionItemT = item as TemperatureFunctionalItem;
                    if (functionItemT != null)
                    {
                        functionItemT.SetProcessValues(tUnit, temperatureProcessValues);
                    }
                }
            }
            // The items' own return values are not checked, so the result is true even if an
            // item's update fails.
            return true;
        }

    }
}
