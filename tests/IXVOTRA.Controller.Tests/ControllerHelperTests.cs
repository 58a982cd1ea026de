/*
 * Builds a pressure item with a 5 kPa tare and a liquid or gas height correction, then compares
 * ControllerHelper's forward correction with the value the item itself shows, and checks that the
 * reverse correction returns the input.
 */
using IXVOTRA.BLL.Controller;
using Obdalio.Business;
using Obdalio.Business.Config;
using Obdalio.Business.Pressure;
using Obdalio.Business.PressureModule;
using Obdalio.Core;

namespace IXVOTRA.Controller.Tests;

/// <summary>
/// The corrections the controller applies to targets and limits match what the item shows (forward) and
/// undo it (reverse), for liquid and gas columns with a tare.
/// </summary>
public class ControllerHelperTests
{
    static PressureFunctionalItem Item(bool isIdealGas) => Item(isIdealGas, out _);

    /// <summary>
    /// Links a module channel to one 0~700 kPa gauge item and initialises its variable and function
    /// managers first; the tare and height settings are then written through the item's function
    /// manager.
    /// </summary>
    static PressureFunctionalItem Item(bool isIdealGas, out PressureModule pm)
    {
        pm = new PressureModule("PM", false);
        var item = new PressureFunctionalItem(Guid.NewGuid(), pm.Channel, new TPressureRange("r", PressureType.G, PressureUnit.kPa, 0, 700, 6));
        pm.Channel.SetFunctionalItems(new IFunctionalItem[] { item });
        pm.Channel.InitializeProcessVariableManager();
        pm.Channel.InitializeProcessFunctionManager();
        item.FuncMgr.configHelper.SetTareConfig(new TareConfig(true, 5, PressureUnit.kPa));
        // The gas case uses a density of 1.293 and the liquid case 1000, both with g = 9.80665.
        item.FuncMgr.configHelper.SetHeightCorrectionConfig(new HeightCorrectionConfig(true, isIdealGas ? 1.293 : 1000, 9.80665, 1000), isIdealGas);
        return item;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ForwardGivesTheShownValueAndReverseUndoesIt(bool isLiquid)
    {
        // The item is built for gas when isLiquid is false, so each case compares like with like.
        var item = Item(!isLiquid, out var pm);
        pm.Channel.SetProcessValues(PressureType.G, PressureUnit.kPa, 200);
        double shown = item.VarMgr.Ref.PV.Value;

        double forward = ControllerHelper.CalculateForwardCorrectedValue_kPa_ForHeightAndTare(isLiquid, PressureType.G, item, 200, 100);
        Assert.Equal(shown, forward, 6);
        // 195 would be the tare alone, so the inequality shows that the column correction is
        // applied too.
        Assert.NotEqual(195, forward, 3);
        Assert.Equal(200, ControllerHelper.CalculateReverseCorrectedValue_kPa_ForHeightAndTare(isLiquid, PressureType.G, item, forward, 100), 6);
    }

    [Fact]
    public void LiquidColumnAndTareAreTakenOff()
    {
        // Water, 10 m: 98.0665 kPa, then the 5 kPa tare.
        Assert.Equal(200 - 5 - 98.0665, ControllerHelper.CalculateForwardCorrectedValue_kPa_ForHeightAndTare(true, PressureType.G, Item(false), 200, 100), 6);
    }
}
