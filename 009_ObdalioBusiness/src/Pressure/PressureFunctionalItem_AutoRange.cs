/*
 * Auto-range variant that holds parallel lists of inner and display ranges, where each index pairs
 * a sensor range with its display form. SelectRange switches both to the pair at one index, and
 * UpdatePRange reshapes every display range from its matching inner range, so InnerRanges needs at
 * least as many entries as PRanges.
 */
using System;
using System.Collections.Generic;
using Obdalio.Protocols;
using Obdalio.Core;
using Obdalio.Comm;
using Obdalio.Business.ProcessFunctions;

namespace Obdalio.Business.Pressure
{
    /// <summary>
    /// 自动量程功能项
    /// </summary>
    public class PressureFunctionalItem_AutoRange : PressureFunctionalItem
    {
        public List<TPressureRange> InnerRanges { get;private set; } = new List<TPressureRange>();
        public List<TPressureRange> PRanges { get;private set; } = new List<TPressureRange>();

        public PressureFunctionalItem_AutoRange(Guid id, IChannel? channel, List<TPressureRange> innerRanges, List<TPressureRange> pRanges) :
            base(id, channel, TPressureRange.Empty)
        {
            InnerRanges = innerRanges;
            PRanges = pRanges;
            IsAutoRange = true;

            // Starts on the first pair; an empty PRanges list throws here.
            SelectRange(PRanges[0]);
        }

        protected override void UpdatePRange(PressureType newPType, PressureUnit newPUnit, int newDigits)
        {
            for (int i = 0; i < PRanges.Count; i++)
            {
                PRanges[i].Update(InnerRanges[i], newPType, newPUnit, newDigits);
            }
        }

        /// <summary>
        /// 选择要使用的压力量程范围
        /// 会更新 InnerRange 和 Prange 以及相关配置，此方法不过过多不能进行耗时操作
        /// </summary>
        /// <param name="pRange"></param>
        public void SelectRange(TPressureRange pRange)
        {
            int index = PRanges.IndexOf(pRange);
            // A range not found in PRanges is ignored.
            if (index >= 0)
            {
                if (PRange != PRanges[index])
                {
                    InnerRange = InnerRanges[index];
                    // PRange is set to the list element itself, so the UpdatePRange loop also
                    // reshapes the active display range.
                    PRange = PRanges[index];
                }
            }
        }
    }

}
