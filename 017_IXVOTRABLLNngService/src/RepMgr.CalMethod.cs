/*
 * Handles calibration requests that arrive as NNG messages for a pressure module chosen by its
 * module index. CalStart aborts any running calibration and saves the controller's pressure type.
 * It then matches the module's range and pressure type, turns off tare, height correction and
 * target limit, and fills the shared calibration state on ServiceManager before starting the
 * module's calibration. WriteCalPoint sends points converted to kPa. CalAbort and
 * CalSubmitWithDate end the session, restore the saved pressure type and reset that shared state
 * to null or -1. Handlers with a try block answer false instead of throwing.
 */
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using System;
using System.Linq;
using Obdalio.Business;
using Obdalio.Business.Pressure;
using Obdalio.Business.PressureModule;
using Obdalio.Business.ProcessFunctions;
using Obdalio.Core;
using Obdalio.Message.NNG;
using Obdalio.Message.NNG.CommMsg;

namespace IXVOTRA.BLL.NngService;

internal partial class RepMgr
{
	/// <summary>
	/// Replies false when the module index matches no module, when a range or control-option step
	/// fails, when the module's start command fails, or when any step throws.
	/// </summary>
	private static NngBooleanModel CalStart(NngCommMsg msg)
	{
		try
		{
			NngCalModule NngCalModule = msg.GetNngModel<NngCalModule>();
			TelveriaPressureModule pressureModuleByModuleIndex = ServiceManager.GetPressureModuleByModuleIndex(NngCalModule.ModuleIndex);
			if (pressureModuleByModuleIndex != null)
			{
				// Passes the same message on, so CalAbort reads the same NngCalModule, clears any
				// earlier session and sets LiveDataRunningMode to 0 before it becomes 1 here. Its
				// result is ignored. It must run before the next line, because CalAbort resets
				// CalibrationBeforePType to -1 and would erase the value saved there.
				CalAbort(msg);
				ServiceManager.Controller.Board.LiveDataRunningMode = 1;
				ServiceManager.CalibrationBeforePType = ServiceManager.Controller.PressureType;

				#region 测试模块匹配
				// On a liquid board only IPMH and the first external module get range matching,
				// which selects the chosen functional item and fixes its range. Other modules skip
				// straight to the pressure-type check.
				if (ServiceManager.Controller.Board.IsLiquidControl)
				{
					if (pressureModuleByModuleIndex == LiquidControlBoard.Instance.IPMH ||
						pressureModuleByModuleIndex == LiquidControlBoard.Instance.ExternalModules[0])
					{
						if (SetRangeSelectedIndex(pressureModuleByModuleIndex.Channel.SelectedPressureFunctionalItem.LogicalId) &&
							SetRangeSelectionMode(RangeSelectionMode.ToRangeFixed, true))
						{
						}
						else
						{
							return new NngBooleanModel(false);
						}
					}
				}
				else
				{
					// On a GC1000 board every module except the ATM reference is handled here. The
					// pressure type is switched first so that selecting the item's logical id can
					// succeed, and the range mode is then left on Auto.
					if (GasControlBoard.Instance.Feature.BoardCategory == ControlBoardCategory.GC1000 &&
						pressureModuleByModuleIndex != GasControlBoard.Instance.ATMRefModule)
					{
						if (pressureModuleByModuleIndex.Channel.SelectedPressureFunctionalItem.InnerRange.PType != ServiceManager.Controller.PressureType)
						{
							var option = ServiceManager.Controller.ControlOption.Clone();
							option.PressureType = pressureModuleByModuleIndex.Channel.SelectedPressureFunctionalItem.InnerRange.PType;
							// 修改PTYPE后，会更换可用模块，然后执行设置选择的序列号，确保所要校准的序列号肯定可以设置成功。
							if (!ServiceManager.Controller.SetControlOption(option, false))
							{
								return new NngBooleanModel(false);
							}
						}

						if (SetRangeSelectedIndex(pressureModuleByModuleIndex.Channel.SelectedPressureFunctionalItem.LogicalId) &&
							SetRangeSelectionMode(RangeSelectionMode.Auto, true))
						{
						}
						else
						{
							return new NngBooleanModel(false);
						}
					}
					else
					{
						// For the first external module only the range mode is fixed; the selected
						// index is not changed.
						if (pressureModuleByModuleIndex == GasControlBoard.Instance.ExternalModules[0])
						{
							// 表示正在校准真空，那么需要在选择的序列号是真空的情况下，固定序列号。
							if (SetRangeSelectionMode(RangeSelectionMode.ToRangeFixed, true))
							{
							}
							else
							{
								return new NngBooleanModel(false);
							}
						}
						else if (pressureModuleByModuleIndex == GasControlBoard.Instance.IPMH ||
							pressureModuleByModuleIndex == GasControlBoard.Instance.IPML)
						{
							// For IPMH with an external pressure source, the functional item with
							// the highest URV is chosen and output V5 is switched off before it is
							// selected. If FunctionalItems is empty, item is null and the
							// resulting exception makes the reply false.
							if (pressureModuleByModuleIndex == GasControlBoard.Instance.IPMH &&
								NngCalModule.IsInternalPressureSouce == false)
							{
								var item = pressureModuleByModuleIndex.Channel.FunctionalItems.OrderByDescending(p => p.URV).FirstOrDefault();
								var ctFlow = GetGasControlOutput();
								ctFlow.V5 = false;
								SetGasControlOutput(ctFlow);

								if (SetRangeSelectedIndex(item.LogicalId) &&
									SetRangeSelectionMode(RangeSelectionMode.Auto, true))
								{
								}
								else
								{
									return new NngBooleanModel(false);
								}
							}
							else
							{
								if (SetRangeSelectedIndex(pressureModuleByModuleIndex.Channel.SelectedPressureFunctionalItem.LogicalId) &&
									SetRangeSelectionMode(RangeSelectionMode.ToRangeFixed, true))
								{
								}
								else
								{
									return new NngBooleanModel(false);
								}
							}
						}
					}
				}
				#endregion

				// 修改PTYPE时会根据当前的PTYPE是否与所选的序列号功能匹配
				if (pressureModuleByModuleIndex.Channel.SelectedPressureFunctionalItem.InnerRange.PType != ServiceManager.Controller.PressureType)
				{
					// This check runs after range matching on every path. On the GC1000 path the
					// type has normally been switched already, so this finds nothing to change.
					var option = ServiceManager.Controller.ControlOption.Clone();
					option.PressureType = pressureModuleByModuleIndex.Channel.SelectedPressureFunctionalItem.InnerRange.PType;
					if (!ServiceManager.Controller.SetControlOption(option, false))
					{
						return new NngBooleanModel(false);
					}
				}

				#region 关闭Tare, HeightCorrection, TargetLimit

				// The setup is read once, and each of the three features is disabled and written
				// back with its own call.
				var setup = GetNngControlSetupInfo();

				setup.Tare.Enabled = false;
				SetTare(setup.Tare);

				setup.HeightCorrection.Enabled = false;
				SetHeightCorrection(setup.HeightCorrection);

				setup.TargetLimit.Enabled = false;
				SetTargetLimit(setup.TargetLimit);

				#endregion 关闭Tare, HeightCorrection, TargetLimit

				#region 构建领域模型需要的对象

				ServiceManager.CalibrationPM = pressureModuleByModuleIndex;
				// The calibration item is built fresh with a new Guid over the channel's
				// UnionRange, not over the selected item's range, with 8 digits. It takes the
				// logical id of the selected functional item.
				ServiceManager.CalibrationPFItem = new PressureFunctionalItem(Guid.NewGuid(), null, new TPressureRange(pressureModuleByModuleIndex.Channel.UnionRange));
				ServiceManager.CalibrationPFItem.InitializeProcessVariableManager();
				ServiceManager.CalibrationPFItem.InitializeProcessFunctionManager();
				ServiceManager.CalibrationPFItem.SetParameters(pressureModuleByModuleIndex.Channel.SelectedPressureFunctionalItem.InnerRange.PType, pressureModuleByModuleIndex.Channel.PUnit, 8);
				ServiceManager.CalibrationPFItem.LogicalId = pressureModuleByModuleIndex.Channel.SelectedFunctionalItem.LogicalId;

				// The module index is cast straight to BoardPMType, so the two sets of values must
				// line up.
				ServiceManager.CalibrationPMType = (BoardPMType)NngCalModule.ModuleIndex;
				ServiceManager.CalibrationControlStability = new Stability(PressureUnit.kPa);
				ServiceManager.CalibrationControlStability.Enable = true;

				// The control stability band is Stability percent of the union span in kPa. For
				// example, 0.01 with a 700 kPa span gives 0.01 × 0.01 × 700 = 0.07 kPa. Zero or
				// very small results are raised to 0.00005 kPa.
				var convert = NngCalModule.Stability * 0.01 * pressureModuleByModuleIndex.Channel.UnionRange.Span_kPa;
				if (convert < 0.00005)
					convert = 0.00005;
				ServiceManager.CalibrationControlStability.SetConfig(Obdalio.Business.ProcessFunctions.StabilityType.Span, convert, NngCalModule.StabilitySecond);

				ServiceManager.CalibrationVentStability = new Stability(PressureUnit.kPa);
				ServiceManager.CalibrationVentStability.Enable = true;
				// The vent stability uses an unbounded span band with a 3-second setting.
				ServiceManager.CalibrationVentStability.SetConfig(Obdalio.Business.ProcessFunctions.StabilityType.Span, double.PositiveInfinity, 3);

				// 设置所有的PressureModule单位一致
				var unit = pressureModuleByModuleIndex.Channel.PUnit;
				// Every online module on the board is given the unit of the module being
				// calibrated. SetPMPressureUnit leaves each module's pressure type and digits as
				// they were.
				if (ServiceManager.Controller.Board.IsLiquidControl)
				{
					if (LiquidControlBoard.Instance.IPMH.IsOnline)
					{
						SetPMPressureUnit(LiquidControlBoard.Instance.IPMH, unit);

					}
					if (LiquidControlBoard.Instance.IsExternalModuleOnline)
					{
						SetPMPressureUnit(LiquidControlBoard.Instance.ExternalModules[0], unit);

					}
				}
				else
				{
					if (GasControlBoard.Instance.IPMH.IsOnline)
					{
						SetPMPressureUnit(GasControlBoard.Instance.IPMH, unit);
					}
					if (GasControlBoard.Instance.IPML.IsOnline)
					{
						SetPMPressureUnit(GasControlBoard.Instance.IPML, unit);
					}
					if (GasControlBoard.Instance.IsExternalModuleOnline)
					{
						SetPMPressureUnit(GasControlBoard.Instance.ExternalModules[0], unit);
					}
				}


				#endregion 构建领域模型需要的对象

				var succ = false;
				// A single-point calibration sends no start command to the module, so success
				// depends only on the steps above.
				if (NngCalModule.IsSinglePointCal)
				{
					succ = true;
				}
				else
					succ = NngCalModule.IsMultiRange ? pressureModuleByModuleIndex.PMCommands.CalStart_MultiRange(NngCalModule.Role) : pressureModuleByModuleIndex.PMCommands.CalStart(NngCalModule.Role);

				if (succ == false)
				{
					return new NngBooleanModel(false);
				}
				else
				{
					return new NngBooleanModel(true);
				}
			}
			else
				return new NngBooleanModel(false);
		}
		catch (Exception)
		{
			return new NngBooleanModel(false);
		}
	}
	/// <summary>
	/// Changes only the unit, keeping the channel's PType and the digits of its selected functional
	/// item.
	/// </summary>
	private static void SetPMPressureUnit(TelveriaPressureModule pm, PressureUnit unit)
	{
		pm.Channel.SetParameters(pm.Channel.PType, unit, pm.Channel.SelectedPressureFunctionalItem.Digits);
	}

	/// <summary>
	/// Both values are read in the channel's unit and converted to kPa. Modules that support direct
	/// writes get the point written with both values; in the multi-range case the points count is
	/// set first and its result is ignored. Other modules use CalPointByStep, which receives only
	/// refValue along with the selected item's inner range unit.
	/// </summary>
	private static NngBooleanModel WriteCalPoint(NngCommMsg msg)
	{
		var ret = false;
		try
		{
			NngWritePoint NngWritePoint = msg.GetNngModel<NngWritePoint>();
			TelveriaPressureModule pressureModuleByModuleIndex = ServiceManager.GetPressureModuleByModuleIndex(NngWritePoint.ModuleIndex);

			if (pressureModuleByModuleIndex != null)
			{
				float refValue = 0.0f;
				float calValue = 0.0f;

				refValue = UnitConvert(Convert.ToSingle(NngWritePoint.RefValue), pressureModuleByModuleIndex.Channel.PUnit, PressureUnit.kPa);
				calValue = UnitConvert(Convert.ToSingle(NngWritePoint.CalValue), pressureModuleByModuleIndex.Channel.PUnit, PressureUnit.kPa);

				if (pressureModuleByModuleIndex.Feature.IsCalibrationDataWriteDirectSupport)
				{
					if (NngWritePoint.IsMultiRange)
					{
						pressureModuleByModuleIndex.PMCommands.SetCalPointsCount_MultiRange(
											NngWritePoint.Role, NngWritePoint.PointsCount);
						ret = pressureModuleByModuleIndex.PMCommands.WriteCalData_MultiRange(
									NngWritePoint.Role, NngWritePoint.PointsCount, NngWritePoint.PointIndex, refValue, calValue);
					}
					else
						ret = pressureModuleByModuleIndex.PMCommands.WriteCalData(
										NngWritePoint.Role, NngWritePoint.PointsCount, NngWritePoint.PointIndex, refValue, calValue);
				}
				else
				{
					ret = pressureModuleByModuleIndex.PMCommands.CalPointByStep(
						NngWritePoint.Role,
						NngWritePoint.PointsCount,
						NngWritePoint.PointIndex,
						refValue,
						(PressureUnit)pressureModuleByModuleIndex.Channel.SelectedPressureFunctionalItem.InnerRange.Unit);
				}
			}
			else
				ret = false;
		}
		catch (Exception)
		{
			ret = false;
		}

		return new NngBooleanModel(ret);
	}

	/// <summary>
	/// The abort result is returned even though teardown continues. If restoring the pressure type
	/// fails, the method returns false early and the shared calibration state is left in place.
	/// </summary>
	private static NngBooleanModel CalAbort(NngCommMsg msg)
	{
		var ret = false;
		try
		{
			NngCalModule NngCalModule = msg.GetNngModel<NngCalModule>();
			TelveriaPressureModule pressureModuleByModuleIndex = ServiceManager.GetPressureModuleByModuleIndex(NngCalModule.ModuleIndex);

			if (pressureModuleByModuleIndex != null)
			{
				ret = NngCalModule.IsMultiRange ? pressureModuleByModuleIndex.PMCommands.CalAbort_MultiRange(NngCalModule.Role) : pressureModuleByModuleIndex.PMCommands.CalAbort(NngCalModule.Role);
				ServiceManager.Controller.Board.LiveDataRunningMode = 0;
				// A value of -1 means no pressure type was saved, as after a previous teardown, so
				// nothing is restored.
				if (ServiceManager.CalibrationBeforePType != (PressureType)(-1) && ServiceManager.CalibrationBeforePType != ServiceManager.Controller.PressureType)
				{
					var option = ServiceManager.Controller.ControlOption.Clone();
					option.PressureType = ServiceManager.CalibrationBeforePType;
					if (!ServiceManager.Controller.SetControlOption(option, false))
						return new NngBooleanModel(false);
				}

				ControllerConfigHelper.LoadControlOptionConfig();
				ServiceManager.CalibrationPFItem = null;
				ServiceManager.CalibrationBeforePType = (PressureType)(-1);
				ServiceManager.CalibrationPMType = (BoardPMType)(-1);
				ServiceManager.CalibrationControlStability = null;
				ServiceManager.CalibrationVentStability = null;
				ServiceManager.CalibrationPM = null;
			}
			else
				ret = false;
		}
		catch (Exception)
		{
			ret = false;
		}
		return new NngBooleanModel(ret);
	}

	/// <summary>
	/// Submits the calibration with the module's SWVersion, role and date, then runs the same
	/// teardown as CalAbort with the same early false return.
	/// </summary>
	private static NngBooleanModel CalSubmitWithDate(NngCommMsg msg)
	{
		var ret = false;
		try
		{
			NngCalSubmitWithDate calSubmit = msg.GetNngModel<NngCalSubmitWithDate>();
			TelveriaPressureModule pressureModuleByModuleIndex = ServiceManager.GetPressureModuleByModuleIndex(calSubmit.ModuleIndex);

			if (pressureModuleByModuleIndex != null)
			{
				ret = calSubmit.IsMultiRange ? pressureModuleByModuleIndex.PMCommands.CalSubmitWithDatet_MultiRange(pressureModuleByModuleIndex.SWVersion, calSubmit.Role, calSubmit.Date) : pressureModuleByModuleIndex.PMCommands.CalSubmitWithDate(pressureModuleByModuleIndex.SWVersion, calSubmit.Role, calSubmit.Date);
				ServiceManager.Controller.Board.LiveDataRunningMode = 0;
				if (ServiceManager.CalibrationBeforePType != (PressureType)(-1) && ServiceManager.CalibrationBeforePType != ServiceManager.Controller.PressureType)
				{
					var option = ServiceManager.Controller.ControlOption.Clone();
					option.PressureType = ServiceManager.CalibrationBeforePType;
					if (!ServiceManager.Controller.SetControlOption(option, false))
						return new NngBooleanModel(false);
				}

				ControllerConfigHelper.LoadControlOptionConfig();
				ServiceManager.CalibrationPFItem = null;
				ServiceManager.CalibrationBeforePType = (PressureType)(-1);
				ServiceManager.CalibrationPMType = (BoardPMType)(-1);
				ServiceManager.CalibrationControlStability = null;
				ServiceManager.CalibrationVentStability = null;
				ServiceManager.CalibrationPM = null;
			}
			else
				ret = false;
		}
		catch (Exception)
		{
			ret = false;
		}

		return new NngBooleanModel(ret);
	}

	/// <summary>
	/// This method and the three after it have empty bodies, so calling them has no effect.
	/// </summary>
	private static void UnSetPMRangeFilter(TelveriaPressureModule pm)
	{
	}

	private static void UnSetPMRangeStability(TelveriaPressureModule pm)
	{
	}

	private static void ResetSetPMRangeFilter(TelveriaPressureModule pm)
	{
	}

	private static void ResetSetPMRangeStability(TelveriaPressureModule pm)
	{
	}

	/// <summary>
	/// Has no try block. A null model or an unknown module gives false.
	/// </summary>
	private static NngBooleanModel WriteCalPointCount_MultiRange(NngCommMsg arg)
	{
		var model = arg.GetNngModel<NngCalPointCount>();
		bool ret = false;
		if (model != null)
		{
			var pressureModuleByModuleIndex = ServiceManager.GetPressureModuleByModuleIndex(model.ModuleIndex);
			ret = pressureModuleByModuleIndex != null && pressureModuleByModuleIndex.PMCommands.SetCalPointsCount_MultiRange(model.Role, model.CalPointCount);
		}
		return new NngBooleanModel(ret);
	}

	/// <summary>
	/// Returns 0 when the model or module is missing. The command's return value is ignored, so the
	/// reply is whatever the out parameter holds.
	/// </summary>
	private static NngIntgerModel ReadCalPointCount_MultiRange(NngCommMsg arg)
	{
		var model = arg.GetNngModel<NngCalModule>();
		int ret = 0;
		if (model != null)
		{
			var pressureModuleByModuleIndex = ServiceManager.GetPressureModuleByModuleIndex(model.ModuleIndex);
			if (pressureModuleByModuleIndex != null)
				pressureModuleByModuleIndex.PMCommands.GetCalPointsCount_MultiRange(model.Role, out ret);
		}
		return new NngIntgerModel(ret);
	}
}
