/*
 * Splits a pressure channel's functional items into contiguous automatic-range segments and
 * switches between them as readings arrive. SetFunctionalItems filters the items and lets
 * InitializeAutoRange sweep their lower and upper range values, converted to one pressure type and
 * unit, into an ordered SplitInfos list. It may also append an automatic-range item, then selects
 * an item and computes UnionRange. Each SplitInfo widens its theoretical limits into actual
 * limits, so a reading must pass beyond a boundary before the selection moves, which stops the
 * range toggling near a boundary. SetProcessValues picks the segment from the first value, hands
 * all values to the selected item and copies its over-range and stability flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obdalio.Business.Methods;
using Obdalio.Business.ProcessFunctions;
using Obdalio.Core;
using Obdalio.DotNetEx;

namespace Obdalio.Business.Pressure
{
    public class PressureChannel : BaseChannel
    {
        /// <summary>
        /// 当前选择的直接功能项
        /// </summary>
        public PressureFunctionalItem SelectedPressureFunctionalItem
        {
            // Stays null until SetFunctionalItems or SetFunctionalItem selects a pressure item.
            // PUnit, PType, IsAbsolute, IsAvailableAsATM, Zero, UpdateAtmosphere and
            // SetProcessValues all read it, so they need a selection first.
            get => _SelectedPressureFunctionalItem;
            protected set
            {
                _SelectedPressureFunctionalItem = value;
            }
        }
        /// <summary>
        /// 示值压力单位
        /// </summary>
        public Core.PressureUnit PUnit => SelectedPressureFunctionalItem.PUnit;
        /// <summary>
        /// 示值压力类型
        /// </summary>
        public virtual Core.PressureType PType => SelectedPressureFunctionalItem.PType;
        /// <summary>
        /// 是否为绝对压，在进行归零、示值转换计算，以及通信传输时的区分
        /// </summary>
        public bool IsAbsolute => SelectedPressureFunctionalItem.IsAbsolute;
        /// <summary>
        ///  所有功能项
        /// </summary>
        public PressureFunctionalItem[] PressureFunctionalItems
        {
            get;
            private set;
        }

        /// <summary>
        /// 自动量程类型
        /// </summary>
        public AutoRangeType AutoRangeType { get; private set; } = AutoRangeType.NoFunctionalItem;

        /// <summary>
        /// 自动量程是否使能
        /// </summary>
        public bool IsAutoRangeEnabled
        {
            get;
            private set;
        } = false;

        /// <summary>
        /// Looks at the selected item's inner range type, not at the displayed PType, so an
        /// absolute sensor shown as gauge still qualifies.
        /// </summary>
        public bool IsAvailableAsATM
        {
            get
            {
                TPressureRange range = SelectedPressureFunctionalItem.InnerRange;
                return range.PType == Core.PressureType.Absolute;
            }
        }
        public bool AsSystemATM { get; private set; }
        /// <summary>
        /// Turning the flag on is ignored unless IsAvailableAsATM holds; turning it off always
        /// succeeds. While it is on, IsCanPressureTypeChange reports false.
        /// </summary>
        public void SetAsSystemATM(bool asATM)
        {
            if (asATM)
            {
                if (IsAvailableAsATM)
                    AsSystemATM = asATM;
            }
            else
            {
                AsSystemATM = asATM;
            }
        }
        public bool IsCanPressureTypeChange
        {
            get
            {
                return !AsSystemATM;
            }
        }

        /// <summary>
        /// Enabling sets SelectedSplitInfoIndex to -1, so the next SetProcessValues call makes a
        /// fresh pick starting from segment 0 instead of relying on an older index.
        /// </summary>
        public void SetIsAutoRangeEnabled(bool value)
        {
            if (this.IsAutoRangeEnabled != value)
            {
                if (value)
                {
                    SelectedSplitInfoIndex = -1;
                }
                this.IsAutoRangeEnabled = value;
            }
        }

        #region 自动量程

        /// <summary>
        /// 自动量程 分界点类型
        /// </summary>
        Core.PressureType _SplitPType = Core.PressureType.Gauge;
        /// <summary>
        /// 自动量程 分界点量程单位
        /// </summary>
        Core.PressureUnit _SplitPUnit = Core.PressureUnit.kPa;

        /// <summary>
        /// 所有分界分割信息
        /// </summary>
        public List<SplitInfo> SplitInfos { get; private set; } = new List<SplitInfo>();
        /// <summary>
        /// 已选择的分割点索引
        /// </summary>
        public int SelectedSplitInfoIndex { get; private set; } = -1;
        public bool IsMultirange { get; set; } = false;
        /// <summary>
        /// 对所有量程（含自动量程）
        /// 其ORANP类型
        /// </summary>
        public Core.PressureType ORANPType { get; set; } = Core.PressureType.Gauge;
        /// <summary>
        /// 对所有量程（含自动量程）
        /// 其ORANP单位
        /// </summary>
        public Core.PressureUnit ORANPUnit { get; set; } = Core.PressureUnit.kPa;
        /// <summary>
        /// Computed only at the end of SetFunctionalItems, with a 100 kPa atmosphere passed to
        /// CalculateUnionRange; later changes to ORANPType or ORANPUnit do not refresh it.
        /// </summary>
        public TPressureRange UnionRange { get; private set; } = TPressureRange.Empty;
        #region 自动量程实现

        /// <summary>
        /// 初始化自动量程的信息,
        /// 量程切换应是有回差的
        /// </summary>
        /// <param name="itemList"></param>
        private void InitializeAutoRange(List<PressureFunctionalItem> itemList)
        {
            // The split type and unit are captured here, so changing ORANPType or ORANPUnit
            // afterwards does not affect splitting until SetFunctionalItems runs again.
            _SplitPType = ORANPType;
            _SplitPUnit = ORANPUnit;
            // SplitInfos is replaced and the index reset before the item-count check. A null or
            // single-item list therefore leaves SplitInfos empty, and the value-based
            // SelectSplitInfo then returns without selecting.
            SplitInfos = new List<SplitInfo>();
            SelectedSplitInfoIndex = -1;

            //据此测试，允许直接在一个通道上添加自动量程功能（据此没有任何实际压力指示功能项），但不允许添加一个功能
            //或直接功能项个数为0时，添加自动量程功能项
            if (itemList == null || itemList.Count < 2)
                return;

            // originalRanges keep each item's own pressure type and unit, while ranges hold the
            // copies converted for splitting; both lists go to the automatic-range item.
            List<TPressureRange> originalRanges = new List<TPressureRange>();
            List<TPressureRange> ranges = new List<TPressureRange>();
            List<Endpoint> endpoints = new List<Endpoint>();
            //构建端点
            foreach (var item in itemList)
            {
                var originalRange = new TPressureRange(item.InnerRange);
                originalRanges.Add(originalRange);
                var range = new TPressureRange(item.InnerRange);
                ranges.Add(range);
                // Converts the copy to the split type and unit, using the first item's digit count
                // for every range. The LRV and URV endpoints below share this one object, which is
                // how a URV is matched back to its LRV in the active list.
                range.Update(range, _SplitPType, _SplitPUnit, itemList[0].InnerRange.Digits);
                endpoints.Add(new Endpoint(range, true, item));
                endpoints.Add(new Endpoint(range, false, item));
            }
            // The automatic-range item is appended after all endpoints exist, so it takes no part
            // in splitting. It still ends up in PressureFunctionalItems, because
            // SetFunctionalItems converts this same list to an array.
            if (AutoRangeType != AutoRangeType.NoFunctionalItem)
            {
                PressureFunctionalItem_AutoRange autoRangeItem = new PressureFunctionalItem_AutoRange(Guid.NewGuid(), this, originalRanges, ranges);
                itemList.Add(autoRangeItem);
            }
            //升端点序列
            endpoints.Sort((x, y) =>
            {
                // Orders endpoints by value alone; the sweep below walks them from lowest to
                // highest pressure.
                return x.GetValue().Compare(y.GetValue());
            }
            );
            // removedEndpoints holds the LRV endpoints of ranges whose lower value has been passed
            // but whose upper value has not, so it lists the ranges covering the current stretch.
            // Example: with A at 0..100 and B at 0..1000 kPa gauge, and A winning the comparer,
            // reaching 100 with {A,B} active emits SplitInfo(0,100,A), and reaching 1000 with {B}
            // active emits SplitInfo(100,1000,B).
            double preSplitPoint = double.NaN;
            var removedEndpoints = new List<Endpoint>();
            for (int i = 0; i < endpoints.Count; i++)
            {
                Endpoint endpoint = endpoints[i];
                double splitPoint = endpoint.GetValue();
                // A stretch is closed only at the first endpoint of each distinct value, so the
                // active set still describes the stretch from preSplitPoint up to this value;
                // repeated values only update the active set.
                if (i == 0 || !splitPoint.IsEqual(endpoints[i - 1].GetValue()))
                {
                    // No range covered the stretch just passed, so it is a gap. While SplitInfos
                    // is still empty nothing is emitted, so gaps before the first range are
                    // dropped.
                    if (removedEndpoints.Count == 0)
                    {
                        if (SplitInfos.Count > 0)
                        {
                            // For an absolute split type the gap is skipped by keeping the
                            // previous boundary, so the next segment starts where the last one
                            // ended.
                            if (_SplitPType == Core.PressureType.Absolute)
                            {
                                //绝对量程此时与负压量程是不并列的，取相应的URV
                                splitPoint = preSplitPoint;
                            }
                            else
                            {
                                // The value 0 kPa in the split unit divides vacuum from positive
                                // ranges. A gap wholly at or below it is absorbed by stretching
                                // the previous segment's URV, and a gap wholly at or above it is
                                // skipped. A gap straddling it stretches the previous segment to
                                // that value and starts the next segment there.
                                double atmKPa = PressureUnit.ConvertFromKPa(0, _SplitPUnit);
                                if (splitPoint.IsLessEqual(atmKPa))//真空负压量程
                                {
                                    SplitInfos.Last().SetTheoreticalURV(splitPoint);
                                }
                                else if (preSplitPoint.IsGreaterEqual(atmKPa))//常规压力量程
                                {
                                    splitPoint = preSplitPoint;
                                }
                                else//真空和正压量程之间的空白，大气压被当作一段量程
                                {
                                    SplitInfos.Last().SetTheoreticalURV(atmKPa);
                                    splitPoint = atmKPa;
                                }
                            }
                        }

                    }
                    else
                    {
                        // Several ranges overlap here. EndpointComparer picks the one with the
                        // smallest accuracy value, then the smallest span, so the finest range
                        // covers the stretch.
                        Endpoint minEndpoint = removedEndpoints[0];
                        //多个相同的量程，采用精度少的那个量程，
                        //但注意跨量程处理，比如设置了跨量正压量程与真空量程，需要在下面进行跨量程上下限端点的分割，
                        //此时两个等量的量程，选择真空和正压量程之间的空白，在这里不参与运算
                        if (removedEndpoints.Count > 1)
                        {
                            minEndpoint = removedEndpoints.Min(new EndpointComparer());
                        }
                        // If the chosen range is already the last segment's range, that segment is
                        // lengthened instead of adding a second one for the same range.
                        if (SplitInfos.Count > 0 && minEndpoint.Range == SplitInfos.Last().Range)
                        {
                            SplitInfos.Last().SetTheoreticalURV(splitPoint);
                        }
                        else
                        {
                            SplitInfo splitInfo = new SplitInfo(preSplitPoint, splitPoint, minEndpoint.Range, minEndpoint.PressureFunctionalItem);

                            double atmKPa = PressureUnit.ConvertFromKPa(0, _SplitPUnit);
                            // A segment starting exactly on the zero line after an earlier segment
                            // gets a wider overlap: the smaller span times HYSTERESIS_DOWNWARD is
                            // added to the previous actual URV and subtracted from this actual
                            // LRV. With both limits at 0 and spans of 100 and 1000, the previous
                            // actual URV becomes 2 and this actual LRV becomes -2.
                            if (splitInfo.TheoreticalLrv.IsEqual(atmKPa) && SplitInfos.Count > 0)//真空与正压量程之间的空白，也是一段量程
                            {
                                SplitInfo preSpliPointInfo = SplitInfos.Last();
                                double preSpan = Math.Abs(preSpliPointInfo.TheoreticalUrv - preSpliPointInfo.TheoreticalLrv);
                                double span = Math.Abs(splitInfo.TheoreticalUrv - splitInfo.TheoreticalLrv);
                                double minSpan = Math.Min(preSpan, span);
                                preSpliPointInfo.SetActualUrv(preSpliPointInfo.TheoreticalUrv + minSpan * SplitInfo.HYSTERESIS_DOWNWARD);
                                splitInfo.SetActualLrv(splitInfo.TheoreticalLrv - minSpan * SplitInfo.HYSTERESIS_DOWNWARD);
                            }
                            SplitInfos.Add(splitInfo);
                        }
                    }
                    preSplitPoint = splitPoint;
                }

                // After any segment is emitted, an LRV endpoint joins the active set and a URV
                // endpoint removes the entry for the same Range object; a URV with no matching
                // entry changes nothing.
                if (endpoint.IsLRV)
                {//LRV端点，加入
                    removedEndpoints.Add(endpoint);
                }
                else
                {//URV端点，有LRV端点，则移除；入没有LRV端点，即为未知，什么也不做，比如已进行了量程分割，但该量程的LRV的量程的URV测应该仍然作为一个量程进行量程分割,避免在数大量程中间利用测量量程的URV测切换到更大的量程来
                    int index = removedEndpoints.FindIndex((t) => { return t.Range == endpoint.Range; });
                    if (index >= 0)
                    {
                        removedEndpoints.RemoveAt(index);
                    }
                }
            }
        }
        /// <summary>
        /// 选择量程
        /// </summary>
        /// <param name="splitInfoIndex"></param>
        private void SelectSplitInfo(int splitInfoIndex)
        {
            // Acts only when the index changes and points into SplitInfos; invalid indices and
            // reselecting the current one are ignored.
            if (SelectedSplitInfoIndex != splitInfoIndex && splitInfoIndex >= 0 && SplitInfos != null && SplitInfos.Count > splitInfoIndex)
            {
                SelectedSplitInfoIndex = splitInfoIndex;
                // Without an automatic-range item, switching means selecting the segment's own
                // functional item on the channel. Several segments can share one item, so the item
                // is set only when it differs.
                if (AutoRangeType == Pressure.AutoRangeType.NoFunctionalItem)
                {
                    //注意共用功能项的情况
                    if (SelectedPressureFunctionalItem != SplitInfos[splitInfoIndex].PressureFunctionalItem)
                    {
                        SetFunctionalItem(SplitInfos[splitInfoIndex].PressureFunctionalItem);
                    }
                }
                else
                {
                    //此处不处理 IndependentFunctionalItem类型，因为暂不算法无法切换到某个功能项
                    //IndependentFunctionalItem类型时，当选择 SelectedPressureFunctionalItem为这样的类型时，才需要实现自动量程计算，进行量程的切换
                    if (SelectedPressureFunctionalItem is PressureFunctionalItem_AutoRange item)
                    {
                        // With an automatic-range item selected, that item is told which converted
                        // range to use and the channel's selection stays on it; in any other case
                        // only the index changes.
                        item.SelectRange(SplitInfos[splitInfoIndex].Range);
                    }
                }
            }
        }
        /// <summary>
        /// 选择所属分割点
        /// </summary>
        /// <param name="value"></param>
        private void SelectSplitInfo(double value, Core.PressureType pType, Core.PressureUnit pUnit)
        {
            if (SplitInfos == null || SplitInfos.Count < 1)
                return;

            // An index of -1, or one past the end of the list, starts the search at segment 0 and
            // marks the call as an initial pick.
            int preIndex = SelectedSplitInfoIndex;
            bool isInit = false;
            if (SelectedSplitInfoIndex < 0 || !(SplitInfos.Count > SelectedSplitInfoIndex))
            {
                isInit = true;
                preIndex = 0;
            }

            // The reading is brought into the split unit and type first, so it is compared with
            // ActualLrv and ActualUrv in the terms InitializeAutoRange used.
            value = Core.Unit.Convert(value, pUnit, _SplitPUnit);
            value = TPressureVar.ValueConvertWithPType(value, _SplitPUnit, pType, _SplitPType, 100d);

            int index = -1;
            // Above the current actual URV, the pick moves to the first higher segment whose
            // actual URV covers the value, or to the top segment if none does. Example: with
            // segments A at actual 0..105 and B at actual 102..1050, a reading of 104 in A stays
            // in A and 110 moves to B.
            if (value.IsGreater(SplitInfos[preIndex].ActualUrv))
            {
                for (int i = preIndex + 1; i < SplitInfos.Count; i++)
                {
                    if (value.IsLessEqual(SplitInfos[i].ActualUrv))
                    {
                        index = i;
                        break;
                    }
                }
                if (index == -1)
                {
                    index = SplitInfos.Count - 1;
                }
            }
            else if (value.IsLess(SplitInfos[preIndex].ActualLrv))
            {
                // Below the current actual LRV, the pick moves to the nearest lower segment whose
                // actual LRV is at or under the value, or to segment 0. In the example above, 103
                // in B stays in B and 101 drops to A.
                for (int i = preIndex - 1; i >= 0; i--)
                {
                    if (value.IsGreaterEqual(SplitInfos[i].ActualLrv))
                    {
                        index = i;
                        break;
                    }
                }
                if (index == -1)
                {
                    index = 0;
                }
            }
            else
            {
                // Inside the current actual limits nothing changes, unless this is the initial
                // pick, which selects preIndex.
                if (!isInit)
                {
                    return;
                }
                index = preIndex;
            }

            SelectSplitInfo(index);
        }

        #endregion 自动量程实现
        #endregion 自动量程
        #region Public
        private PressureFunctionalItem _SelectedPressureFunctionalItem;
        /// <summary>
        /// Starts with no items and nothing selected; the automatic-range mode is fixed here
        /// because AutoRangeType has only a private setter.
        /// </summary>
        public PressureChannel(Guid id, ChannelType chType, string name, IModule module, AutoRangeType autoRangeType) : 
            base(id, chType, SignalCategory.Pressure, name, module)
        {
            PressureFunctionalItems = new PressureFunctionalItem[0];
            FunctionalItems = PressureFunctionalItems;

            this.AutoRangeType = autoRangeType;
        }

        /// <summary>
        /// Keeps only pressure items and builds the split segments, which may append an
        /// automatic-range item. It then passes the resulting array with selectIndex to the base
        /// implementation, so selectIndex counts positions in this filtered array, with any
        /// appended item last.
        /// </summary>
        public override void SetFunctionalItems(IFunctionalItem[] items, int selectIndex)
        {
            //PressureFunctionalItems，需要行检查处理空间的回收再行
            List<PressureFunctionalItem> pfs = new List<PressureFunctionalItem>();
            foreach (var item in items)
            {
                if (item is PressureFunctionalItem pf)
                {
                    pfs.Add(pf);
                }
            }
            InitializeAutoRange(pfs);
            PressureFunctionalItems = pfs.ToArray();

            base.SetFunctionalItems(PressureFunctionalItems, selectIndex);
            // Reads SelectedFunctionalItem after the base call. InitUnionRange comes last so that
            // it covers the final PressureFunctionalItems, including any appended automatic-range
            // item.
            UpdateSelectedPressureFunctionalItem();
            InitUnionRange();
        }
        public override void SetFunctionalItem(IFunctionalItem item)
        {
            base.SetFunctionalItem(item);
            UpdateSelectedPressureFunctionalItem();
        }
        public override void SetFunctionalItem(int selectIndex)
        {
            base.SetFunctionalItem(selectIndex);
            UpdateSelectedPressureFunctionalItem();
        }

        private void UpdateSelectedPressureFunctionalItem()
        {
            // If the base selection is not a pressure item, the previous
            // SelectedPressureFunctionalItem stays in place.
            if (SelectedFunctionalItem is PressureFunctionalItem pf)
            {
                SelectedPressureFunctionalItem = pf;
            }
        }
        public string GetSelectFunctionItemInnerRangeText()
        {
            return SelectedPressureFunctionalItem.InnerRange.RangeText;
        }

        public void UpdateAtmosphere(double atm, Core.PressureUnit pUnit)
        {
            SelectedPressureFunctionalItem.UpdateAtmosphere(atm, pUnit);
        }

        public void InitializeProcessVariableManager()
        {
            foreach (var item in FunctionalItems)
                item.InitializeProcessVariableManager();
        }

        public void InitializeProcessFunctionManager()
        {
            foreach (var item in FunctionalItems)
                item.InitializeProcessFunctionManager();
        }

        public bool SetProcessValues(Core.PressureType pType, PressureUnit pUnit, params double[] processValues)
        {
            if ((AutoRangeType == AutoRangeType.NoFunctionalItem && IsAutoRangeEnabled) ||
                (AutoRangeType == AutoRangeType.IndependentFunctionalItem && SelectedPressureFunctionalItem.IsAutoRange))
            {
                //将同一通道的所有功能项通过不同功能项的压力类型、压力单位进行值转换，将输入值转换为同一的压力类型、压力单位
                SelectSplitInfo(processValues[0], pType, pUnit);
            }

            // Segment selection runs first, in NoFunctionalItem mode when auto-range is enabled or
            // in IndependentFunctionalItem mode when the selected item is itself an auto-range
            // item, so the reading is processed by the newly chosen item. Only processValues[0]
            // drives the choice.
            bool ret = SelectedPressureFunctionalItem.SetProcessValues(pType, pUnit, processValues);
            // The over-range and stability flags mirror the selected item after every call.
            IsOverRange = SelectedPressureFunctionalItem.IsOverRange;
            IsStabled = SelectedPressureFunctionalItem.IsStabled;
            return ret;
        }

        /// <summary>
        /// 通道级别的零点，即仅仅处理当前测量信值值的连接项，且仅仅零点值处理，
        /// 直接功能项的归零方法见 ProcessVariable.Zero(double refValue)
        /// </summary>
        /// <param name="refValue_kPa"></param>
        public virtual bool Zero(double refValue_kPa)
        {
            // A channel displaying absolute pressure is never zeroed here and returns false.
            if (this.PType == Core.PressureType.Absolute)
            {
                return false;
            }

            if (SelectedPressureFunctionalItem.InnerRange.PType == Core.PressureType.Absolute)
            {
                //绝对量程的零点值等于归零值，直接设置归零值作为当前量程的零点值，需要进行PType、PUint的转换
                SelectedPressureFunctionalItem.ZeroGaugePressureForAbsoluteRange(refValue_kPa);
                return true;
            }
            else if (SelectedPressureFunctionalItem.IsZeroLimitedMatched)
            {
                // Otherwise zeroing needs IsZeroLimitedMatched and a registered IZeroMethod, which
                // is called with 0 rather than refValue_kPa; if either is missing, the result is
                // false.
                IZeroMethod zeroMethod = MethodMgr.GetMethod<IZeroMethod>();
                if (zeroMethod != null)
                    return zeroMethod.Zero(0);
            }
            return false;
        }

        /// <summary>
        /// Pushes the same type, unit and digit count to every pressure item, including any
        /// automatic-range item; UnionRange is not recomputed.
        /// </summary>
        public void SetParameters(Core.PressureType newPType, Core.PressureUnit newPUnit, int newDigits)
        {
            foreach (var item in PressureFunctionalItems)
                item.SetParameters(newPType, newPUnit, newDigits);
        }

        private void InitUnionRange()
        {
            UnionRange = CalculateUnionRange(100);
        }

        /// <summary>
        /// The union range with gauge and absolute ranges shifted by the given atmosphere.
        /// </summary>
        public TPressureRange CalculateUnionRange(double atmosphere_kPa)
        {
            // Starts from infinities so that the first item sets the limits; with no items, LRV
            // stays at positive infinity and URV at negative infinity. Each item's range is
            // converted to ORANPType and ORANPUnit with the given atmosphere before its limits,
            // digits, decimals and digit bounds are folded in.
            double lrv = double.PositiveInfinity;
            double urv = double.NegativeInfinity;
            int maxDigits = int.MinValue;
            int maxDecimals = int.MinValue;
            int minDigitsMin = int.MaxValue;
            int maxDigitsMax = int.MinValue;
            TPressureRangeOption pressureRangeOption;
            foreach (PressureFunctionalItem pf in PressureFunctionalItems)
            {
                TPressureRange range = new TPressureRange(pf.InnerRange);
                range.Update(range, ORANPType, ORANPUnit, range.Digits, atmosphere_kPa);
                if (range.LRV.IsLess(lrv))
                {
                    lrv = range.LRV;
                }
                if (range.URV.IsGreater(urv))
                {
                    urv = range.URV;
                }
                if (range.Digits > maxDigits)
                {
                    maxDigits = range.Digits;
                }
                if (range.Decimals > maxDecimals)
                {
                    maxDecimals = range.Decimals;
                }
                if (range.PressureOption.DigitsMin < minDigitsMin)
                {
                    minDigitsMin = range.PressureOption.DigitsMin;
                }
                if (range.PressureOption.DigitsMax > maxDigitsMax)
                {
                    maxDigitsMax = range.PressureOption.DigitsMax;
                }
            }

            pressureRangeOption = new TPressureRangeOption(minDigitsMin, maxDigitsMax);

            var unionRange = new TPressureRange("", ORANPType, ORANPUnit, lrv, urv, maxDigits, TTextualAccuracy.Empty, pressureRangeOption);
            // Digits grows so the union shows as many decimals as the finest item. If the union
            // built with maxDigits shows 1 decimal while some item shows 3, Digits rises by 2.
            if (unionRange.Decimals < maxDecimals)
            {
                int deltaDecimals = maxDecimals - unionRange.Decimals;
                unionRange.Digits += deltaDecimals;
            }
            return unionRange;
        }
        #endregion Public
    }

    class Endpoint
    {
        public TPressureRange Range { get; private set; }
        public bool IsLRV { get; private set; }
        public PressureFunctionalItem PressureFunctionalItem { get; set; }

        public Endpoint(TPressureRange range, bool isLRV, PressureFunctionalItem pressureFunctionalItem)
        {
            this.Range = range;
            IsLRV = isLRV;
            PressureFunctionalItem = pressureFunctionalItem;
        }
        /// <summary>
        /// Returns the lower or upper value of the shared converted range, in the split type and
        /// unit.
        /// </summary>
        public double GetValue()
        {
            if (IsLRV)
                return Range.LRV;
            else
                return Range.URV;
        }
    }
    class EndpointComparer : IComparer<Endpoint>
    {
        /// <summary>
        /// Orders by accuracy value, then by span, smaller first; Min with this comparer picks the
        /// finest of the overlapping ranges.
        /// </summary>
        public int Compare(Endpoint x, Endpoint y)
        {
            int f = x.Range.GetAccuracyAbsValue().Compare(y.Range.GetAccuracyAbsValue());
            if (f != 0)
            {
                return f;
            }
            return x.Range.Span.Compare(y.Range.Span);
        }
    }
    /// <summary>
    /// One automatic-range segment. Its theoretical limits come from the sweep, and its actual
    /// limits add hysteresis, so switching happens only beyond them.
    /// </summary>
    public class SplitInfo
    {
        public static readonly double HYSTERESIS_UPWARD = 0.05;
        public static readonly double HYSTERESIS_DOWNWARD = 0.02;
        public double TheoreticalLrv { get; private set; }
        public double TheoreticalUrv { get; private set; }
        public TPressureRange Range { get; set; }
        public PressureFunctionalItem PressureFunctionalItem { get; set; }
        public double ActualLrv { get; private set; }
        public double ActualUrv { get; private set; }

        public SplitInfo(double theoreticalLrv, double theoreticalUrv, TPressureRange range, PressureFunctionalItem pressureFunctionalItem)
        {
            TheoreticalLrv = theoreticalLrv;
            TheoreticalUrv = theoreticalUrv;
            Range = range;
            PressureFunctionalItem = pressureFunctionalItem;
            CalculateActualLrv();
            CalculateActualUrv();
        }

        public void SetTheoreticalURV(double theoreticalUrv)
        {
            TheoreticalUrv = theoreticalUrv;
            CalculateActualUrv();
        }
        public void SetActualLrv(double actualLrv)
        {
            ActualLrv = actualLrv;
        }
        public void SetActualUrv(double actualUrv)
        {
            ActualUrv = actualUrv;
        }

        /// <summary>
        /// Positive lower limits move up by 2% and negative ones down by 5%: 100 gives 102, -100
        /// gives -105, and 0 stays 0.
        /// </summary>
        private void CalculateActualLrv()
        {
            double hysteresis = HYSTERESIS_DOWNWARD;
            if (TheoreticalLrv.IsLess(0))
                hysteresis = HYSTERESIS_UPWARD;
            ActualLrv = TheoreticalLrv + TheoreticalLrv * hysteresis;
        }

        /// <summary>
        /// Positive upper limits move up by 5% and negative ones down by 2%: 100 gives 105, -100
        /// gives -102, and 0 stays 0. SetTheoreticalURV reruns this and overwrites any value set
        /// through SetActualUrv.
        /// </summary>
        private void CalculateActualUrv()
        {
            double hysteresis = HYSTERESIS_UPWARD;//回差
            if (TheoreticalUrv.IsLess(0))
                hysteresis = HYSTERESIS_DOWNWARD;//回差
            ActualUrv = TheoreticalUrv + TheoreticalUrv * hysteresis;
        }

    }
}
