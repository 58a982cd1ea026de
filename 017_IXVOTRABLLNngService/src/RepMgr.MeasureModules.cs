/*
 * Builds the measurement-setup records a client uses to show which pressure modules are fitted,
 * what span each covers and which one holds a given range. GetBoardMeasureSetupInfoModules checks
 * whether the active controller is the liquid or the gas board and, for each module that reports
 * online, hands it to CreateMeasureSetupInfoModule with a type tag and a flag.
 * CreateMeasureSetupInfoModule reads the module's channel, works out the display unit text, the
 * widest span over all of the channel's functional items, and the module's own range, which it
 * reads from the device for multirange channels. Values are rounded to the selected item's decimal
 * count.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Text;
using global::System.Threading.Tasks;
using global::Obdalio.Message.NNG;
using global::Obdalio.Message.NNG.CommMsg;
using global::IXVOTRA.NngComm.BusinessModel;
using global::IXVOTRA.NngComm.BusinessModel.Module;
using global::IXVOTRA.ConfigCenter.Config;
using global::Obdalio.Business;
using global::Obdalio.Core;
using global::Obdalio.Business.PressureModule;
using global::IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        /// <summary>
        /// Returns null for a null item, an empty list when the controller is neither the liquid
        /// nor the gas type, and otherwise one entry per online module in a fixed order: high
        /// internal module, low internal module (gas only), first external module, then the
        /// atmospheric reference module.
        /// </summary>
        private static List<NngMeasureSetupInfoModule> GetBoardMeasureSetupInfoModules(Obdalio.Business.Pressure.PressureFunctionalItem pfunctionalItem)
        {
            if (pfunctionalItem == null)
                return null;
            List<NngMeasureSetupInfoModule> lsModule = new List<NngMeasureSetupInfoModule>();
            // Board singletons are chosen by the runtime type of ServiceManager.Controller, so
            // each branch reads only its own board's modules.
            if (ServiceManager.Controller is Controller.Liquid.LiquidController)
            {
                if (Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH.IsOnline)
                {
                    // Selected is true when this module's channel owns a functional item whose Id
                    // equals the requested item's Id, so at most the module holding that range is
                    // flagged.
                    lsModule.Add(CreateMeasureSetupInfoModule(Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH, BoardPMType.LIPMH,
                                            Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH.Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id == pfunctionalItem.Id) != null));
                }
                if (Controller.Liquid.Board.LiquidControlBoard.Instance.IsExternalModuleOnline)
                {
                    // Only ExternalModules[0] is reported, even if the board holds more than one
                    // external module.
                    lsModule.Add(CreateMeasureSetupInfoModule(Controller.Liquid.Board.LiquidControlBoard.Instance.ExternalModules[0], BoardPMType.EPM,
                                            Controller.Liquid.Board.LiquidControlBoard.Instance.ExternalModules[0].Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id == pfunctionalItem.Id) != null));
                }
                if (Controller.Liquid.Board.LiquidControlBoard.Instance.ATMRefModule.IsOnline)
                {
                    // The reference module is tagged IAM when IsInnerModule is true and OAM
                    // otherwise.
                    lsModule.Add(CreateMeasureSetupInfoModule(Controller.Liquid.Board.LiquidControlBoard.Instance.ATMRefModule, Controller.Liquid.Board.LiquidControlBoard.Instance.ATMRefModule.IsInnerModule ? BoardPMType.IAM : BoardPMType.OAM,
                                            Controller.Liquid.Board.LiquidControlBoard.Instance.ATMRefModule.Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id == pfunctionalItem.Id) != null));
                }
            }
            else if (ServiceManager.Controller is Controller.Gas.GasController)
            {
                if (Controller.Gas.Board.GasControlBoard.Instance.IPMH.IsOnline)
                {
                    lsModule.Add(CreateMeasureSetupInfoModule(Controller.Gas.Board.GasControlBoard.Instance.IPMH, BoardPMType.LIPMH,
                                            Controller.Gas.Board.GasControlBoard.Instance.IPMH.Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id == pfunctionalItem.Id) != null));
                }
                if (Controller.Gas.Board.GasControlBoard.Instance.IPML.IsOnline)
                {
                    lsModule.Add(CreateMeasureSetupInfoModule(Controller.Gas.Board.GasControlBoard.Instance.IPML, BoardPMType.LIPML,
                                            Controller.Gas.Board.GasControlBoard.Instance.IPML.Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id == pfunctionalItem.Id) != null));
                }
                if (Controller.Gas.Board.GasControlBoard.Instance.IsExternalModuleOnline)
                {
                    lsModule.Add(CreateMeasureSetupInfoModule(Controller.Gas.Board.GasControlBoard.Instance.ExternalModules[0], BoardPMType.EPM,
                                            Controller.Gas.Board.GasControlBoard.Instance.ExternalModules[0].Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id == pfunctionalItem.Id) != null));
                }
                if (Controller.Gas.Board.GasControlBoard.Instance.ATMRefModule.IsOnline)
                {
                    lsModule.Add(CreateMeasureSetupInfoModule(Controller.Gas.Board.GasControlBoard.Instance.ATMRefModule, Controller.Gas.Board.GasControlBoard.Instance.ATMRefModule.IsInnerModule ? BoardPMType.IAM : BoardPMType.OAM,
                                            Controller.Gas.Board.GasControlBoard.Instance.ATMRefModule.Channel.PressureFunctionalItems.FirstOrDefault(o => o.Id == pfunctionalItem.Id) != null));
                }
            }
            return lsModule;
        }
        
        /// <summary>
        /// lsSelected is copied unchanged into Selected; every range value in the result is
        /// expressed in the channel's current unit (pm.Channel.PUnit).
        /// </summary>
        public static NngMeasureSetupInfoModule CreateMeasureSetupInfoModule(TelveriaPressureModule pm, BoardPMType pmType, bool lsSelected)
        {
            double minrange = pm.Channel.SelectedFunctionalItem.LRV;
            double maxrange = pm.Channel.SelectedFunctionalItem.URV;
            int dec = pm.Channel.SelectedFunctionalItem.Decimals;
            PressureUnit selectedUnit = pm.Channel.PUnit;
            int unitid = selectedUnit.Id;
            // The ".a" suffix is added only when the channel is absolute and the unit is of the
            // AbsoluteOrAmbient kind, e.g. a unit named "kPa" is shown as "kPa.a".
            string unittext = ((pm.Channel.PType == PressureType.Absolute) && (selectedUnit.PUnitType == PressureUnitType.AbsoluteOrAmbient)) ? $"{selectedUnit.Name}.a" : selectedUnit.Name;
            // Widens the selected item's span to cover every functional item on the channel, each
            // converted into the selected unit first; e.g. selected 0..700 kPa plus another item
            // at -100..2000 kPa gives ModuleLRV -100 and ModuleURV 2000.
            foreach (var item in pm.Channel.PressureFunctionalItems)
            {
                var ri = UnitConvert(item.LRV, item.PUnit, selectedUnit);
                if (ri < minrange)
                {
                    minrange = ri;
                }
                var ro = UnitConvert(item.URV, item.PUnit, selectedUnit);
                if (ro > maxrange)
                {
                    maxrange = ro;
                }
            }
            double oranLrv = 0, oranUrv = 0;
            // For a multirange channel the module range is queried from the device; if GetRange
            // returns false, OranLRV and OranURV stay 0.
            if (pm.Channel.IsMultirange)
            {
                if(pm.PMCommands.GetRange(out float lower, out float upper, out int unitId, out PressureType pType,out double uncertainty))
                {
                    oranLrv = UnitConvert(lower, Units.GetUnitById(unitId), selectedUnit);
                    oranUrv = UnitConvert(upper, Units.GetUnitById(unitId), selectedUnit);
                    // When the device range and the channel use different pressure types, both
                    // ends are shifted by a fixed 100 kPa expressed in the selected unit:
                    // subtracted when the device range is absolute, added when the channel is
                    // absolute.
                    if(pm.Channel.PType!=pType && pType==PressureType.Absolute)
                    {
                        oranLrv -= UnitConvertFromKPa(100.0, selectedUnit);
                        oranUrv -= UnitConvertFromKPa(100.0, selectedUnit);
                    }
                    else if (pm.Channel.PType != pType && pm.Channel.PType== PressureType.Absolute)
                    {
                        oranLrv += UnitConvertFromKPa(100.0, selectedUnit);
                        oranUrv += UnitConvertFromKPa(100.0, selectedUnit);
                    }
                }
            }
            else
            {
                // Non-multirange channels take the channel's stored Range directly, with no unit
                // conversion or absolute/gauge shift.
                oranUrv = pm.Channel.Range.URV;
                oranLrv = pm.Channel.Range.LRV;
            }
            // The module span uses Math.Round while the module's own range goes through
            // XMath.RoundRangeValue; both use the selected item's decimal count.
            return new NngMeasureSetupInfoModule
            {
                PMType = pmType,
                RangeId = pm.Channel.SelectedPressureFunctionalItem.Id.ToString(),
                Selected = lsSelected,
                UnitTex = unittext,
                PUnitId = unitid,
                ModuleLRV = Math.Round(minrange, dec),
                ModuleURV = Math.Round(maxrange, dec),
                OranLRV = Obdalio.DotNetEx.XMath.RoundRangeValue(oranLrv, dec),
                OranURV = Obdalio.DotNetEx.XMath.RoundRangeValue(oranUrv, dec)
            };
        }
    }
}
