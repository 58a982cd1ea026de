/*
 * Checks the client against the service in two ways. A source scan uses regular expressions to
 * require that every `MethodName` the client references is registered by a service handler. A live
 * test drives one call per API class through `ClientManager` against a `ServiceFixture` board
 * simulator.
 */
using System.IO.Ports;
using System.Text.RegularExpressions;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.Service.Tests;
using Obdalio.Core;

namespace IXVOTRA.Client.Tests;

public class ClientTests
{
    static string Root()
    {
        var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "IXVOTRA.sln"))) dir = dir.Parent!;
        return dir.FullName;
    }

    /// <summary>
    /// Collects capture group 1 of every match in every .cs file under the folder's src tree.
    /// </summary>
    static HashSet<string> Names(string folder, string pattern) => new(
        Directory.GetFiles(Path.Combine(Root(), folder, "src"), "*.cs", SearchOption.AllDirectories)
            .SelectMany(f => Regex.Matches(File.ReadAllText(f), pattern).Cast<Match>().Select(m => m.Groups[1].Value)));

    /// <summary>
    /// Both sides match a request by MethodName.ToString(): every name the client (022) sends must
    /// be registered by the service (017), which is read from source.
    /// </summary>
    [Fact]
    public void EveryRequestTheClientSendsHasAServiceHandler()
    {
        var sent = Names("022_IXVOTRANngClient", @"MethodName\.\s*(\w+)");
        // The optional prefix also matches qualified forms such as `X.MethodName.Foo`.
        var handled = Names("017_IXVOTRABLLNngService", @"RegisterMessageHandler\(\s*(?:[\w.]*\.)?MethodName\.(\w+)");
        // Both sets must be large, so a pattern that matched nothing cannot pass the next
        // assertion with an empty difference.
        Assert.True(sent.Count > 300 && handled.Count > 300);
        Assert.Empty(sent.Except(handled).OrderBy(n => n));
    }

    /// <summary>
    /// One call per API class through ClientManager's clients against the service on the board
    /// simulator; each answer carries what the service holds, and live data follows the setpoint.
    /// </summary>
    [Fact]
    public void EachApiClassReachesTheService()
    {
        using var s = new ServiceFixture();
        // Must run before any API class is used.
        ClientManager.InitializeSync();
        var board = s.Controller.Board;

        Assert.Equal(board.SerialNumber, SystemAPI.GetProductInfo().Controller.SN);
        Assert.Equal(board.ControllingModule.SN, ModuleAPI.GetModuleInfoByIndex((int)BoardPMType.Controlling).SN);
        Assert.True(ControllerAPI.SetTarget(150, PressureUnit.kPa.Id, PressureType.G).IsSuccess);
        // Polls until the live value is within 1 kPa of the 150 kPa setpoint. A null reply counts
        // as 0.
        Assert.True(ServiceFixture.Until(() => Math.Abs((ControllerAPI.GetLiveData()?.Value ?? 0) - 150) < 1));
        Assert.True(ControllerAPI.SetVent());
        Assert.Equal(5, APPAPI.GetCalculateAutoStepPoints(RangeSelectionMode.Manual, s.Controller.SelectedControllingFuncItem.LogicalId,
            StepMode.PointCount, 5, 0, 100, PressureUnit.kPa.Id).StepPoints.Points.Count);
        Assert.Equal("EM0001", ElectricalAPI.GetElectricalInfo(s.ElectricalLink).SN);

        Assert.True(ServiceAPI.SetPressureAltitude(new NngHeightCorrection { Height = 123.5, Gravity = 9.8, Density = 1.2, TemperatureUnitId = TemperatureUnit.C.Id }));
        Assert.Equal(123.5, ServiceAPI.GetPressureAltitude().Height);
        // The expected value is computed locally with the same inputs. The two argument lists
        // order them differently (height 1000 and reading 200 swap places with temperature 20).
        Assert.Equal(200 - Obdalio.Business.ProcessFunctions.HeightCorrection.CalculateHeightCorrection(false, PressureType.G, 200, 1.2, 9.8, 1000, 20, 101.3, false),
            ServiceAPI.GetHeightCorrectionValue(false, PressureType.G, 1000, 1.2, 9.8, 20, 200, 101.3, false), 6);
        Assert.True(PersonalizationAPI.SetTheme(ThemeType.Dark));
        Assert.Equal(ThemeType.Dark, PersonalizationAPI.GetTheme());
        Assert.True(ScreenCheckAPI.ScreenCheckWriteTestResult(new NngIntgerArrayModel { Count = 4, IntgerArrayValue = new[] { 1, 2, 1, 2 } }));
        Assert.Equal(new[] { 1, 2, 1, 2 }, ScreenCheckAPI.ScreenCheckReadTestResult().IntgerArrayValue);
        // Data bits, stop bits and parity are set as well, but only the baud rate is read back.
        Assert.True(CommunicationAPI.SetRS232(new NngRS232 { BaudRate = 9600, DataBits = 7, COMStopBits = StopBits.Two, COMParity = Parity.Even }));
        Assert.Equal(9600, CommunicationAPI.GetRS232().BaudRate);
    }
}
