/*
 * Static helpers for pressure ranges: default calibration points in kPa for one range or for all
 * fixed ranges of a channel, and conversion of a value between absolute and non-absolute bases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obdalio.Core;
using Obdalio.DotNetEx;

namespace Obdalio.Business.Pressure
{
    public static class PressureHelper
    {
        /// <summary>
        /// 获取压力量程的默认标定点
        /// </summary>
        /// <param name="pRange"></param>
        /// <returns></returns>
        public static List<double> GetDefaultCalibrationPointsWithkPa(TPressureRange pRange)
        {
            List<double> result = new List<double>();

            if(pRange.PType == PressureType.Absolute)
            {
                double lrv = PressureUnit.ConverttoKPa(pRange.LRV, pRange.PUnit); // 低量程限
                // Example: absolute 0 to 200 kPa gives the points 60 and 200, because any lower
                // value below 10 kPa is replaced by 60.
                if (lrv < 10) lrv = 60; // 低量程限值太小，手动输入可能会有误差，特殊处理
                result.Add(lrv);
                result.Add(PressureUnit.ConverttoKPa(pRange.URV, pRange.PUnit));
            }
            else
            {
                double lrv = PressureUnit.ConverttoKPa(pRange.LRV, pRange.PUnit);
                // Example: -100 to 100 kPa gives -90, 0 and 100. Zero is added only when the range
                // spans zero, and that sign test uses the limits in the range's own unit.
                if (lrv < -90) lrv = -90; // 低量程限值太小，手动输入可能会有误差，特殊处理

                result.Add(lrv);
                if (pRange.LRV < 0 && pRange.URV > 0) result.Add(0);
                result.Add(PressureUnit.ConverttoKPa(pRange.URV, pRange.PUnit));
            }
            return result;
        }

        /// <summary>
        /// 获取压力量程的默认标定点
        /// </summary>
        /// <param name="pressureChannel"></param>
        /// <returns></returns>
        public static List<double> GetDefaultCalibrationPointsWithkPa(PressureChannel pressureChannel)
        {
            List<double> result = new List<double>();

            // A null channel, or one with no items, gives an empty list.
            if(pressureChannel == null || pressureChannel.PressureFunctionalItems == null || pressureChannel.PressureFunctionalItems.Length == 0)
            {
                return result;
            }

            foreach (var item in pressureChannel.PressureFunctionalItems)
            {
                // Auto-range items add no points.
                if (item.IsAutoRange)
                {
                    continue;
                }

                var pvs = GetDefaultCalibrationPointsWithkPa(item.InnerRange);
                result.AddRange(pvs);
            }   

            // Points from all ranges are sorted, and adjacent values that XMath.IsEqual treats as
            // equal collapse into one, so shared points such as 0 appear once.
            result.Sort((x, y)=> { return XMath.Compare(x, y); });

            var lst = new List<double>();

            foreach (var item in result)
            {
                if (lst.Count == 0 || !XMath.IsEqual(lst.Last(), item))
                {
                    lst.Add(item);
                }
            }

            return lst;
        }

        /// <summary>
        /// 转换压力基准
        /// </summary>
        /// <param name="value"></param>
        /// <param name="sourcePUnit"></param>
        /// <param name="sourcePType"></param>
        /// <param name="targetPType"></param>
        /// <param name="atmosphere_kPa">大气压力</param>
        /// <returns></returns>
        public static double ConvertPType(double value, PressureUnit? sourcePUnit, PressureType sourcePType, PressureType targetPType, double atmosphere_kPa)
        {
            // With no source unit the value is returned unchanged, as it also is when both types
            // are absolute or both are not.
            if (sourcePUnit != null)
            {
                // Example: 150 kPa absolute with a 100 kPa atmosphere gives 50; the atmosphere is
                // first converted into the source unit.
                if (sourcePType == PressureType.Absolute && targetPType != PressureType.Absolute)
                {
                    // a -> g
                    double atm = PressureUnit.ConvertFromKPa(atmosphere_kPa, sourcePUnit);
                    value = value - atm;
                }
                else if (sourcePType != PressureType.Absolute && targetPType == PressureType.Absolute)
                {
                    double atm = PressureUnit.ConvertFromKPa(atmosphere_kPa, sourcePUnit);
                    value = value + atm;
                }
            }

            return value;

        }
    }
}
