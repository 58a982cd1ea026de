/*
 * Handles two requests: setting pressure switch test limits on the controller board, and filling
 * in conversion coefficients for a list of pressure units. The switch handler turns the requested
 * bounds into corrected kPa values and sends them with a derived deadband to the liquid or gas
 * board. The converter, registered with the NNG reply service, returns the model it received with
 * names and coefficients filled in.
 */
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using Obdalio.Message.NNG.CommMsg;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.APP;
using IXVOTRA.NngComm.BusinessModel.Module;
using Obdalio.Core;
using Obdalio.Platform.Aaeon;
using IXVOTRA.BLL.Electrical;
using IXVOTRA.BLL.Diagnosis;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.ExtInterface;
using Obdalio.Business;
using Obdalio.Business.PressureModule;
using IXVOTRA.BLL.AuthoriaztionManager;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        #region 设置压力开关测试参数、设置压力单位换算

        private static NngBooleanModel SetPressureSwichTestParameters(NngCommMsg msg)
        {
            NngPressureSwitchTestInfo info = msg.GetNngModel<NngPressureSwitchTestInfo>();
            // Both limits pass through the reverse height and tare correction, using the board
            // type, current pressure type, controlling functional item and absolute atmosphere in
            // kPa, yielding the kPa values sent to the board.
            double LowPoint = ControllerHelper.CalculateReverseCorrectedValue_kPa_ForHeightAndTare(ServiceManager.Controller.Board.IsLiquidControl, ServiceManager.Controller.PressureType, ServiceManager.Controller.SelectedControllingFuncItem, info.pressureLower, ServiceManager.Controller.Board.GetAtmosphere_kPa_Abs());
            double UpperPoint = ControllerHelper.CalculateReverseCorrectedValue_kPa_ForHeightAndTare(ServiceManager.Controller.Board.IsLiquidControl, ServiceManager.Controller.PressureType, ServiceManager.Controller.SelectedControllingFuncItem, info.PressureUpper, ServiceManager.Controller.Board.GetAtmosphere_kPa_Abs());
            // The deadband is one tenth of the span between the corrected limits, taken as an
            // absolute value so their order does not matter; for example 100 and 300 kPa give 20
            // kPa.
            float Deadband = (float)(Math.Abs(UpperPoint - LowPoint) / 10);
            bool result;
            // Both boards take the same arguments, with the limits narrowed to float.
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                result = LiquidControlBoard.Commands.SetSwichTestParameters(info.state, info.mode, (float)LowPoint, (float)UpperPoint, Deadband);
            }
            else
            {
                result = GasControlBoard.Commands.SetSwichTestParameters(info.state, info.mode, (float)LowPoint, (float)UpperPoint, Deadband);
            }

            return new NngBooleanModel(result);
        }


        //设置压力单位换算
        private static void InitHandler_APP_PressureUnitConverter()
        {
            RepService.RegisterMessageHandler(MethodName.NNG_METHOD_SET_PRESSURE_UNIT_CONVERTER, GetPressureUnitsConvert);
        }

        private static NngPressureUnitConvert GetPressureUnitsConvert(NngCommMsg msg)
        {
            NngPressureUnitConvert pressureUnits = new NngPressureUnitConvert();
            pressureUnits = msg.GetNngModel<NngPressureUnitConvert>();
            // The reference unit is looked up by id and its name is written back into the reply.
            Unit RefUnit = Units.GetUnitById(pressureUnits.RefUnit.UnitId);
            pressureUnits.RefUnit.UnitName = RefUnit.Name;
            // Each target's coefficient is the reference coefficient converted from the reference
            // unit to that unit; for example a reference coefficient of 1 in kPa gives 0.01 for
            // bar.
            for (int i = 0; i < pressureUnits.Units.Count; i++)
            {
                Unit ToUnit = Units.GetUnitById(pressureUnits.Units[i].UnitId);
                pressureUnits.Units[i].Coefficient = UnitConvert(pressureUnits.RefUnit.Coefficient, RefUnit, ToUnit);
                pressureUnits.Units[i].UnitName = ToUnit.Name;
            }
            return pressureUnits;
        }
        #endregion
    }
}
