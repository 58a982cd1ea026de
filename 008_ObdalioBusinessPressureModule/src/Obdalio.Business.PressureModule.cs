/*
 * Converts a pressure module's primary range between paired units by table lookup: psi with bar,
 * and inH2O@4C with mbar. Four parallel static tables list the same steps in each unit, so a
 * value's index in one table picks its counterpart at the same index in the partner table.
 * Initialize fills two shared dictionaries keyed by unit id, and both public methods call it
 * before reading them. The support check confirms that each functional item's limits are table
 * entries. The transfer sends the converted limits through the module's command object: the main
 * range first and then, for multirange channels, the two sub-ranges. A small option class carries
 * auto-range and range-limit settings.
 */
namespace Obdalio.Business.PressureModule
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Obdalio.Core;
    using Obdalio.Business.PressureModule.Commands;
    
    public class TelveriaPressureModulePrimaryRangeMap
    {
        /// <summary>
        /// Index-aligned with _BarRangeMap: both have 36 entries, and position i in one matches
        /// position i in the other, so 30 psi at index 11 maps to 2 bar. Both arrays must keep the
        /// same length and order when edited.
        /// </summary>
        private static double[] _PSIRangeMap = new double[]
        {
            -15,-13.5,-13,-10,-5,-2,0,2,5,10,15,30,35,50,100,150,200,300,500,600,1000,1500,2000,3000,3600,5000,6000,10000,15000,20000,25000,30000,36000,40000,50000,60000
        };

        private static double[] _BarRangeMap = new double[]
        {
            -1,-0.95,-0.9,-0.7,-0.35,-0.16,0,0.16,0.35,0.7,1,2,2.5,3.5,7,10,14,20,35,40,70,100,140,200,250,350,400,700,1000,1400,1600,2000,2500,2800,3500,4200
        };

        /// <summary>
        /// Index-aligned with _mBarRangeMap, 32 entries each; for example 10 inH2O at index 21 maps
        /// to 25 mbar at index 21.
        /// </summary>
        private static double[] _InH2ORangeMap = new double[]
        {
            -400,-380,-300,-200,-150,-100,-50,-30,-20,-10,-5,-2,-1,-0.5,-0.25,0,0.25,0.5,1,2,5,10,20,30,50,100,150,200,300,400,800,1000
        };

        private static double[] _mBarRangeMap = new double[]
        {
            -1000,-950,-700,-500,-350,-250,-125,-75,-50,-25,-10,-5,-2.5,-1.25,-0.62,0,0.62,1.25,2.5,5,10,25,50,75,125,250,350,500,700,1000,2000,2500
        };

        /// <summary>
        /// Psi -> Bar
        /// </summary>
        public static double[] PSIRangeMap => _PSIRangeMap;

        /// <summary>
        /// Bar -> Psi
        /// </summary>
        public static double[] BarRangeMap => _BarRangeMap;

        /// <summary>
        /// InH2ORangeMap -> mBar
        /// </summary>
        public static double[] InH2ORangeMap => _InH2ORangeMap;

        /// <summary>
        /// mBarRangeMap -> InH2O@4C
        /// </summary>
        public static double[] mBarRangeMap => _mBarRangeMap;

        /// <summary>
        /// Maps the psi and bar unit ids to the table in that same unit; it is used to find a
        /// value's index, not its converted value.
        /// </summary>
        private static Dictionary<int, double[]> _PrimaryRangePsiDic = new Dictionary<int, double[]>();
        public static Dictionary<int, double[]> PrimaryRangePsiDic => _PrimaryRangePsiDic;

        /// <summary>
        /// Maps the inH2O@4C and mbar unit ids to the table in that same unit, again only for
        /// finding a value's index.
        /// </summary>
        private static Dictionary<int, double[]> _PrimaryRangeInH2ODic = new Dictionary<int, double[]>();

        public static Dictionary<int, double[]> PrimaryRangeInH2ODic => _PrimaryRangeInH2ODic;

        /// <summary>
        /// 初始化映射
        /// </summary>
        public static void Initialize()
        {
            // The Count checks make repeated calls harmless; without them a second call would
            // throw on Add because the keys already exist.
            if (_PrimaryRangePsiDic.Count == 0)
            {
                /*PSI*/
                _PrimaryRangePsiDic.Add(PressureUnit.psi.Id, PSIRangeMap);
                /*Bar*/
                _PrimaryRangePsiDic.Add(PressureUnit.bar.Id, BarRangeMap);
            }

            if (_PrimaryRangeInH2ODic.Count == 0)
            {
                /*inH2O@4C*/
                _PrimaryRangeInH2ODic.Add(PressureUnit.inH2O_4C.Id, InH2ORangeMap);
                /*mbar*/
                _PrimaryRangeInH2ODic.Add(PressureUnit.mbar.Id, mBarRangeMap);
            }

        }

        /// <summary>
        /// pm主量程变送支持性
        /// </summary>
        public static bool IsPressureModuleSupportPrimaryRangeTransfer(TelveriaPressureModule pm)
        {
            if (pm == null)
                return false;

            // Fills the lookup dictionaries; if they were empty, no unit would be found and the
            // result would be false.
            Initialize();
            bool result = true;
            // Each functional item needs a unit in one of the dictionaries and limits whose parsed
            // text equals a table entry exactly. The first item that fails ends the loop with
            // false, and a channel with no functional items yields true.
            foreach (var functionalItem in pm.Channel.FunctionalItems)
            {
                if (PrimaryRangePsiDic.ContainsKey(functionalItem.Range.Unit.Id) &&
                     double.TryParse(functionalItem.Range.LRVText, out double lrv) &&
                    double.TryParse(functionalItem.Range.URVText, out double urv))
                {
                    // Contains compares doubles exactly, so "30" and "30.0" pass but a limit such
                    // as 29.99 fails.
                    if ((PrimaryRangePsiDic[functionalItem.Range.Unit.Id]).Contains(lrv)
                        && (PrimaryRangePsiDic[functionalItem.Range.Unit.Id]).Contains(urv))
                    {
                        continue;
                    }
                    else
                    {
                        result = false;
                        break;
                    }
                }
                else if (PrimaryRangeInH2ODic.ContainsKey(functionalItem.Range.Unit.Id) &&
                             double.TryParse(functionalItem.Range.LRVText, out double lrv1) &&
                            double.TryParse(functionalItem.Range.URVText, out double urv1))
                {
                    if ((PrimaryRangeInH2ODic[functionalItem.Range.Unit.Id]).Contains(lrv1)
                        && (PrimaryRangeInH2ODic[functionalItem.Range.Unit.Id]).Contains(urv1))
                    {
                        continue;
                    }
                    else
                    {
                        result = false;
                        break;
                    }
                }
                else
                {
                    // Reached when the unit is in neither dictionary or either limit text does not
                    // parse.
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// pm主量程变送
        /// </summary>
        public static bool PrimaryRangeTransfer(TelveriaPressureModule pm, PressureUnit desUnit)
        {
            bool result = false;
            if (pm == null) return false;
            Initialize();

            // For a multirange channel the main range is re-ranged with isReload false, and the
            // sub-ranges are sent only if that succeeds, because && skips the second call on
            // failure.
            if (pm.Channel.IsMultirange)
            {
                result = ChannelRangeTransfer(pm, desUnit, false) && MultiRangeTransfer(pm, desUnit);
            }
            else
            {
                result = ChannelRangeTransfer(pm, desUnit);
            }

            return result;
        }

        /// <summary>
        /// 量程变送
        /// </summary>
        private static bool ChannelRangeTransfer(TelveriaPressureModule pm, PressureUnit desUnit, bool isReload = true)
        {
            if (pm != null)
            {
                // Unlike the TryParse calls in the support check, double.Parse throws a
                // FormatException on non-numeric text instead of returning false.
                double urv = double.Parse(pm.Channel.Range.URVText);
                double lrv = double.Parse(pm.Channel.Range.LRVText);
                if (PrimaryRangePsiDic.ContainsKey(pm.Channel.Range.Unit.Id))
                {
                    // The index comes from the current unit's own table, while the value is read
                    // from the partner table. For example, a bar range of 0 to 7 gives indexes 6
                    // and 14, which read from the psi table as 0 and 100.
                    double[] map = pm.Channel.Range.Unit.Id == PressureUnit.psi.Id ? BarRangeMap : PSIRangeMap;
                    int urvIndex = Array.IndexOf(PrimaryRangePsiDic[pm.Channel.Range.Unit.Id], urv);
                    int lrvIndex = Array.IndexOf(PrimaryRangePsiDic[pm.Channel.Range.Unit.Id], lrv);
                    if (urvIndex != -1 && lrvIndex != -1)
                    {
                        //获取映射关系
                        float urvEx = Convert.ToSingle(map[urvIndex]);
                        // Both limits are narrowed to float for ReRange, the info text it returns
                        // is discarded, and desUnit is passed through unchanged.
                        float lrvEx = Convert.ToSingle(map[lrvIndex]);

                        // Only TelveriaPressureModuleCommands can re-range. Any other command type
                        // falls through to false.
                        if (pm.Commands is TelveriaPressureModuleCommands cmd)
                        {
                            return cmd.ReRange(pm.Feature.Category, lrvEx, urvEx, desUnit, out string info, isReload);
                        }
                    }

                }
                else if (PrimaryRangeInH2ODic.ContainsKey(pm.Channel.Range.Unit.Id))
                {
                    // Same scheme as above for the inH2O@4C and mbar pair: index from the unit's
                    // own table, value from the partner table.
                    double[] map = pm.Channel.Range.Unit.Id == PressureUnit.inH2O_4C.Id ? mBarRangeMap : InH2ORangeMap;
                    int urvIndex = Array.IndexOf(PrimaryRangeInH2ODic[pm.Channel.Range.Unit.Id], urv);
                    int lrvIndex = Array.IndexOf(PrimaryRangeInH2ODic[pm.Channel.Range.Unit.Id], lrv);
                    if (urvIndex != -1 && lrvIndex != -1)
                    {
                        //获取映射关系
                        float urvEx = Convert.ToSingle(map[urvIndex]);
                        float lrvEx = Convert.ToSingle(map[lrvIndex]);

                        if (pm.Commands is TelveriaPressureModuleCommands cmd)
                        {
                            return cmd.ReRange(pm.Feature.Category, lrvEx, urvEx, desUnit, out string info, isReload);
                        }
                    }

                }
            }
            // Reached for a null module, a unit in neither dictionary, a limit missing from its
            // table, or a commands object of another type.
            return false;
        }


        private static bool MultiRangeTransfer(TelveriaPressureModule pm, PressureUnit desUnit)
        {
            if (pm != null)
            {
                // Two slots hold the lower limit, upper limit and accuracy of up to two
                // sub-ranges, in the order the functional items are enumerated.
                float[] urv = new float[2];
                float[] lrv = new float[2];
                byte[] accuracy = new byte[2];
                byte index = 0;
                foreach (var functionalItem in pm.Channel.FunctionalItems)
                {
                    double urvV = double.Parse(functionalItem.Range.URVText);
                    double lrvV = double.Parse(functionalItem.Range.LRVText);
                    if (PrimaryRangePsiDic.ContainsKey(functionalItem.Range.Unit.Id))
                    {
                        double[] map = functionalItem.Range.Unit.Id == PressureUnit.psi.Id ? BarRangeMap : PSIRangeMap;
                        int urvIndex = Array.IndexOf(PrimaryRangePsiDic[functionalItem.Range.Unit.Id], urvV);
                        int lrvIndex = Array.IndexOf(PrimaryRangePsiDic[functionalItem.Range.Unit.Id], lrvV);
                        if (urvIndex != -1 && lrvIndex != -1)
                        {
                            //获取映射关系
                            urv[index] = Convert.ToSingle(map[urvIndex]);
                            lrv[index] = Convert.ToSingle(map[lrvIndex]);
                            accuracy[index] = TelveriaPressureModuleAccuracy.AnalyzeAccuracyInteger(functionalItem.Range.Accuracy);

                        }
                        // The slot index advances for each item in a supported unit even when its
                        // limits are not found, leaving that slot at zero; items in other units
                        // take no slot. With only two slots, a third supported item whose limits
                        // are found would index past the arrays.
                        index += 1;
                    }

                    else if (PrimaryRangeInH2ODic.ContainsKey(functionalItem.Range.Unit.Id))
                    {
                        double[] map = functionalItem.Range.Unit.Id == PressureUnit.inH2O_4C.Id ? mBarRangeMap : InH2ORangeMap;
                        int urvIndex = Array.IndexOf(PrimaryRangeInH2ODic[functionalItem.Range.Unit.Id], urvV);
                        int lrvIndex = Array.IndexOf(PrimaryRangeInH2ODic[functionalItem.Range.Unit.Id], lrvV);
                        if (urvIndex != -1 && lrvIndex != -1)
                        {
                            //获取映射关系
                            urv[index] = Convert.ToSingle(map[urvIndex]);
                            lrv[index] = Convert.ToSingle(map[lrvIndex]);
                            accuracy[index] = TelveriaPressureModuleAccuracy.AnalyzeAccuracyInteger(functionalItem.Range.Accuracy);

                        }
                        index += 1;

                    }


                }

                // Returns false when the commands object is not TelveriaPressureModuleCommands,
                // even though the slots have been filled.
                if (pm.Commands is TelveriaPressureModuleCommands cmd)
                {
                    // Sends both sub-ranges at once, along with the channel's PType and the two
                    // accuracy bytes; each slot's values are in the partner unit of its item.
                    return cmd.TransferMultiRange(lrv[0], urv[0], lrv[1], urv[1], desUnit, pm.Channel.PType, accuracy[0], accuracy[1]);
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Pressure modeul option
    /// </summary>
    public class PressureModuleOption
    {
        /// <summary>
        /// Auto range type.
        /// </summary>
        public Pressure.AutoRangeType AutoRangeType { get; private set; } = Pressure.AutoRangeType.single;

        /// <summary>
        /// Pressure range evince type.
        /// </summary>
        public Pressure.PressureRangeLimitType PressureRangeLimitType { get; private set; } = Pressure.PressureRangeLimitType.Normal;

        /// <summary>
        /// Keeps the defaults of single auto-range and Normal limit type; the setters are private,
        /// so an option cannot change after construction.
        /// </summary>
        public PressureModuleOption() { }

        /// <summary>
        /// Chains to the two-argument constructor with Normal as the limit type.
        /// </summary>
        public PressureModuleOption(Pressure.AutoRangeType autoRangeType) : this(autoRangeType, Pressure.PressureRangeLimitType.Normal) { }

        public PressureModuleOption(Pressure.AutoRangeType autoRangeType, Pressure.PressureRangeLimitType pressureRangeLimitType)
        {
            this.AutoRangeType = autoRangeType;
            this.PressureRangeLimitType = pressureRangeLimitType;
        }
    }
}
