/*
 * Sends one or more requests per handler group through the fixture's request socket, as clients
 * do. It checks the replies against the gas controller and board simulator the fixture runs. All
 * tests share that one service and controller, so several vent the controller or restore in
 * finally blocks the settings they change.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.APP;
using IXVOTRA.NngComm.BusinessModel.ConfigBackup;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Electrical;
using IXVOTRA.NngComm.BusinessModel.ExtensionInterface;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngComm.BusinessModel.Remote;
using IXVOTRA.NngComm.BusinessModel.SysData;
using Obdalio.Core;
using Obdalio.Protocols.Cppi;

namespace IXVOTRA.Service.Tests;

/// <summary>One request per handler group through RepService, on the gas controller and the board simulator.</summary>
[Collection("Service")]
public class DispatchTests
{
    readonly ServiceFixture _S;

    public DispatchTests(ServiceFixture fixture) => _S = fixture;

    [Fact]
    public void AutoStep_PointsAreClippedToTheControlRange()
    {
        // A range up to 1e6 kPa lies far above the control range, so the reply is expected to clip
        // RangeUpper to ControlRangeUpper. It should spread the five points up to that clipped
        // value.
        var r = _S.Call<NngCalculateAutoStepPointsResult>(MethodName.APP_AutoStep_CalculateAutoStepPoints, new NngCalculateAutoStepPointsParameter
        {
            SelectedRangeLogicalId = _S.Controller.SelectedControllingFuncItem.LogicalId,
            StepMode = StepMode.PointCount, StepValue = 5, RangeLower = 0, RangeUpper = 1e6, PUnitId = PressureUnit.kPa.Id,
        });
        Assert.True(r.IsSuccess);
        Assert.Equal(r.ControlRangeUpper, r.RangeUpper);
        Assert.True(r.RangeUpper > 0 && r.RangeUpper < 1e6);
        Assert.Equal(5, r.StepPoints.Points.Count);
        Assert.Equal(r.RangeUpper, r.StepPoints.Points.Last().PointValue, 3);
    }

    [Fact]
    public void Controller_SetpointControlsAndVentReturns_LiveDataIsPublished()
    {
        // Subscribing before the setpoint is sent lets the first live-data message after it be
        // caught. The returned function waits for it only at the end.
        var live = ServiceFixture.Subscribe(ConfigDefine.ModuleSubTcpURI, Topic.LiveData);
        // A NaN target is refused, while 150 kPa gauge starts control. The wait then allows time
        // for the simulated pressure to come within 1 kPa of it.
        Assert.False(_S.Call<NngResultModel>(MethodName.SetTarget, new NngSetTarget { TargetValue = double.NaN, UnitId = PressureUnit.kPa.Id, PType = PressureType.G }).IsSuccess);
        Assert.True(_S.Call<NngResultModel>(MethodName.SetTarget, new NngSetTarget { TargetValue = 150, UnitId = PressureUnit.kPa.Id, PType = PressureType.G }).IsSuccess);
        Assert.True(ServiceFixture.Until(() => _S.Controller.Status == ControllerRunningStatus.Control && Math.Abs(_S.Controller.Board.FinalPressure_kPa - 150) < 1));
        Assert.True(_S.Ok(MethodName.SetVent));
        Assert.True(ServiceFixture.Until(() => _S.Controller.Status == ControllerRunningStatus.Vent && Math.Abs(_S.Controller.Board.FinalPressure_kPa) < 1));
        Assert.NotNull(live()?.GetNngModel<NngLiveData>());
    }

    [Fact]
    public void Controller_AskedDwellIsKeptAndAStableVentTurnsIntoMeasure()
    {
        try
        {
            // A two-second dwell is asked for and must be read back unchanged. The wait for
            // Measure gets 30 s instead of the default 15.
            Assert.True(_S.Ok(MethodName.SetVentConvertMeasure, new NngVentConvertMeasure { Enable = true, DwellSeconds = 2 }));
            Assert.Equal(2, _S.Call<NngControlSetupInfo>(MethodName.GetControlSetupInfo).VentConvertMeasure.DwellSeconds);
            Assert.True(_S.Ok(MethodName.SetVent));
            Assert.True(ServiceFixture.Until(() => _S.Controller.Status == ControllerRunningStatus.Vent));
            Assert.True(ServiceFixture.Until(() => _S.Controller.Status == ControllerRunningStatus.Measure, 30000));
        }
        finally
        {
            // Turns the conversion off again so it does not carry into other tests sharing the
            // controller.
            _S.Ok(MethodName.SetVentConvertMeasure, new NngVentConvertMeasure { Enable = false, DwellSeconds = 10 });
        }
    }

    [Fact]
    public void Controller_SealedVentPressureInPsiIsKeptInKPa()
    {
        double before = _S.Controller.ControlOption.AutoVentPressurekPa;
        try
        {
            Assert.True(_S.Ok(MethodName.SetVentPressure, new NngVentPressure { PType = PressureType.Sealed, UnitId = PressureUnit.psi.Id, VentPressureValue = 16 }));
            // The expected value is the psi-to-kPa conversion minus 100. For example, 16 psi is
            // about 110.32 kPa, so the stored vent pressure is about 10.32 kPa.
            Assert.Equal(Units.Convert(16, PressureUnit.psi, PressureUnit.kPa) - 100, _S.Controller.ControlOption.AutoVentPressurekPa, 3);
        }
        finally
        {
            // The old value was read in kPa, so it is written back as gauge kPa.
            _S.Ok(MethodName.SetVentPressure, new NngVentPressure { PType = PressureType.G, UnitId = PressureUnit.kPa.Id, VentPressureValue = before });
        }
    }

    [Fact]
    public void Controller_PressureTypeChangesInMeasureOnly()
    {
        Assert.True(_S.Call<NngResultModel>(MethodName.SetTarget, new NngSetTarget { TargetValue = 100, UnitId = PressureUnit.kPa.Id, PType = PressureType.G }).IsSuccess);
        Assert.True(ServiceFixture.Until(() => _S.Controller.Status == ControllerRunningStatus.Control));
        // While the controller is controlling, a change to absolute is refused.
        Assert.False(_S.Ok(MethodName.SetPressureType, new NngSetPType { PType = PressureType.A }));
        Assert.True(_S.Ok(MethodName.SetMeasure, new NngCtrlStatusOption()));
        // The wait reads the board's live status rather than the controller's before the change is
        // tried again.
        Assert.True(ServiceFixture.Until(() => _S.Controller.Board.BoardLiveData.ControlStatus == ControllerRunningStatus.Measure));
        Assert.True(_S.Ok(MethodName.SetPressureType, new NngSetPType { PType = PressureType.A }));
        Assert.Equal(PressureType.A, _S.Controller.ControlOption.PressureType);
        Assert.True(_S.Ok(MethodName.SetPressureType, new NngSetPType { PType = PressureType.G }));
    }

    [Fact]
    public void ManualStep_BeyondTheRangeAnswersOverRange()
    {
        // A 1e6 kPa setpoint is accepted, yet the move to the next step answers
        // SetPoint_OverRange. Venting comes before the checks, so a failed assertion still leaves
        // the controller vented.
        Assert.True(_S.Call<NngResultModel>(MethodName.SetTarget, new NngSetTarget { TargetValue = 1e6, UnitId = PressureUnit.kPa.Id, PType = PressureType.G }).IsSuccess);
        var r = _S.Call<NngResultModel>(MethodName.SetMoveToTheNext);
        Assert.True(_S.Ok(MethodName.SetVent));
        Assert.False(r.IsSuccess);
        Assert.Equal((int)APIResultCode.SetPoint_OverRange, r.Code);
    }

    [Fact]
    public void Module_UnitChangeReachesTheController()
    {
        // A change to the current range's unit is expected to reach the controller's pressure
        // unit. kPa is restored for the tests that follow.
        Assert.True(_S.Ok(MethodName.SetCurrentRangeUnit, new NngIntgerModel(PressureUnit.psi.Id)));
        Assert.Equal(PressureUnit.psi, _S.Controller.PressureUnit);
        Assert.True(_S.Ok(MethodName.SetCurrentRangeUnit, new NngIntgerModel(PressureUnit.kPa.Id)));
        Assert.Equal(PressureUnit.kPa, _S.Controller.PressureUnit);
    }

    [Fact]
    public void Calibration_RecordIsSavedReadAndDeleted()
    {
        var type = new NngCalibrationRecordType { Value = CalibrationRecordType.PressureSource, IsMfr = false };
        var record = new NngCalibrationRecord { RecordType = type, Name = "0~2000 kPa", CalibrationDate = "2026-01-02" };
        record.CalibrationValues.Add(new NngCalibrationValues { IndicatingValues = 100.02, StandardValues = 100 });
        // The record is saved as a user record. Reading the manufacturer kind of the same type
        // must give nothing, and deleting the user kind leaves none.
        Assert.True(_S.Ok(MethodName.SaveCalibrationRecord, record));
        var read = _S.Call<NngCalibrationRecords>(MethodName.ReadCalibrationRecords, type).CalRecords.Single();
        Assert.Equal("0~2000 kPa", read.Name);
        Assert.Equal(100.02, read.CalibrationValues.Single().IndicatingValues);
        Assert.Empty(_S.Call<NngCalibrationRecords>(MethodName.ReadCalibrationRecords, new NngCalibrationRecordType { Value = CalibrationRecordType.PressureSource, IsMfr = true }).CalRecords);
        Assert.True(_S.Ok(MethodName.DeleteCalibrationRecords, type));
        Assert.Empty(_S.Call<NngCalibrationRecords>(MethodName.ReadCalibrationRecords, type).CalRecords);
    }

    [Fact]
    public void Calibration_PMHStartsTakesItsPointsAndSubmitsWithDate()
    {
        // User calibration of the PMH module with the internal source. The module's own point list
        // decides how many points are written.
        var pm = new NngCalModule { ModuleIndex = (int)BoardPMType.PMH, Role = CalibrationRole.User, Stability = 0.05, StabilitySecond = 15, IsInternalPressureSouce = true };
        var points = _S.Call<NngModuleCalPointList>(MethodName.ReadModuleCalPointList, pm).PointList;
        Assert.NotEmpty(points);
        Assert.True(_S.Ok(MethodName.CalStart, pm));
        for (int i = 0; i < points.Count; i++)
            Assert.True(_S.Ok(MethodName.WriteCalPoint, new NngWritePoint { ModuleIndex = pm.ModuleIndex, Role = pm.Role, PointIndex = i + 1, PointsCount = points.Count, RefValue = points[i], CalValue = points[i] }));
        // Submitting with a date stores it, and GetCalDate returns the same string. The saved list
        // holds as many points as were written.
        Assert.True(_S.Ok(MethodName.CalSubmitWithDate, new NngCalSubmitWithDate { ModuleIndex = pm.ModuleIndex, Role = pm.Role, Date = "2026-03-04" }));
        Assert.Equal(points.Count, _S.Call<NngCalPointList>(MethodName.ReadCalPointList, pm).PointList.Count);
        Assert.Equal("2026-03-04", _S.Call<NngStringModel>(MethodName.GetCalDate, pm).StringValue);
    }

    [Fact]
    public void System_ProductInfoComesFromTheBoardAndModules()
    {
        var info = _S.Call<NngProductInfo>(MethodName.GetProductInfo);
        Assert.Equal(_S.Controller.Board.SerialNumber, info.Controller.SN);
        // The firmware version must begin with the prefix the simulated board reports, and the
        // controlling module's serial must be among the listed modules.
        Assert.StartsWith("IXVOTRA-HP", info.Controller.FirmwareVersion);
        Assert.Contains(info.Modules, m => m.SN == _S.Controller.Board.ControllingModule.SN);
    }

    [Fact]
    public void Personalization_ThemeIsStored_UnknownRefused()
    {
        Assert.True(_S.Ok(MethodName.SetTheme, new NngStringModel(ThemeType.Dark.ToString())));
        // Only names of the theme enumeration are accepted, so the refused value leaves Dark
        // stored.
        Assert.False(_S.Ok(MethodName.SetTheme, new NngStringModel("Blue")));
        Assert.Equal("Dark", _S.Call<NngStringModel>(MethodName.GetTheme).StringValue);
    }

    [Fact]
    public void Communication_GpibAddressIsSavedAndPublished()
    {
        // The subscription comes first so the publish caused by SetGPIBInfo is not missed.
        var published = ServiceFixture.Subscribe(ConfigDefine.SystemSubTcpURI, Topic.GPIB);
        Assert.True(_S.Ok(MethodName.SetGPIBInfo, new NngGPIBInfo { Address = 17 }));
        Assert.Equal(17, published()?.GetNngModel<NngGPIBInfo>().Address);
    }

    [Fact]
    public void Electrical_ModuleOnItsLinkIsReported()
    {
        // The electrical simulator answers on the fixture's link with its serial. A port with no
        // module gives a reply whose serial is null.
        var info = _S.Call<NngEletricalInfo>(MethodName.GetElectricalInfo, new NngStringModel(_S.ElectricalLink));
        Assert.Equal("EM0001", info.SN);
        Assert.Null(_S.Call<NngEletricalInfo>(MethodName.GetElectricalInfo, new NngStringModel("COM9")).SN);
    }

    [Fact]
    public void Electrical_CalibrationChannelsCarryTheirUnit()
    {
        // The last channel reports mA. Channel 3's user calibration points are -20, 0 and 20, and
        // its history carries the mA unit as well.
        Assert.Equal(ElectricUnit.mA, _S.Call<NngElectricalCalibrationChannelInfos>(MethodName.GetElectricalCalibrationChannels, new NngStringModel(_S.ElectricalLink)).Channels.Last().Unit);
        var channel3 = new NngElectricalCalibrationParameter { ElectricalUsbDeviceID = _S.ElectricalLink, ChannelType = ElectricalCalibrationChannelType.Channel3, Role = NngCalibrationRole.User };
        Assert.Equal(new List<double> { -20, 0, 20 }, _S.Call<NngElectricalCalibrationPoints>(MethodName.GetElectricalCalibrationPoints, channel3).Points);
        Assert.Equal("mA", _S.Call<NngElectricalHistoricalCalibrationData>(MethodName.GetElectricalHistoricalCalibrationData, channel3).Channel.Unit.Name);
    }

    [Fact]
    public void ExtendInterface_DOOptionIsStored()
    {
        Assert.True(_S.Ok(MethodName.SetExtendInterfaceDOOption, new NngExtendInterfaceDOOption { Type = ExtendInterfaceType.DO2, OutputMode = ExtendInterfaceOutputMode.CPSOutput }));
        Assert.Equal(ExtendInterfaceOutputMode.CPSOutput, _S.Call<NngExtendInterfaceDOOption>(MethodName.GetExtendInterfaceDOOption, new NngExtendInterfaceType { Type = ExtendInterfaceType.DO2 }).OutputMode);
        // The option is stored for DO2, but an option for DRV1 is refused.
        Assert.False(_S.Ok(MethodName.SetExtendInterfaceDOOption, new NngExtendInterfaceDOOption { Type = ExtendInterfaceType.DRV1 }));
    }

    [Fact]
    public void Thresholds_SlewRateLimitsAreKeptInKPa()
    {
        // The limits are sent in bar and read back in the controller's current unit. For example,
        // 10 bar reads back as 1000 kPa when that unit is kPa.
        Assert.True(_S.Ok(MethodName.SetSlewRateLimit, new NngSlewRateThreshold { SlewRateLower = 1, SlewRateUpper = 10, PressureUnitId = PressureUnit.bar.Id }));
        var t = _S.Call<NngSlewRateThreshold>(MethodName.GetSlewRateLimit);
        Assert.Equal(Units.Convert(10, PressureUnit.bar, _S.Controller.PressureUnit), t.SlewRateUpper, 3);
        // A temperature unit id is refused for a pressure limit.
        Assert.False(_S.Ok(MethodName.SetSlewRateLimit, new NngSlewRateThreshold { PressureUnitId = TemperatureUnit.C.Id }));
    }

    [Fact]
    public void Remote_TelegramIsForwardedToTheBoard()
    {
        // The telegram is sent as the hyphen-separated hex string that BitConverter.ToString
        // produces. The reply comes back Base64-encoded, and its data block must begin with the
        // firmware prefix.
        var request = new iCppiTelegram(1, 241).Telegram;
        var r = _S.Call<NngRemoteForwardResponse>(MethodName.Remote_ForwardController, new NngRemoteForwardRequest { Cmd = BitConverter.ToString(request) });
        Assert.True(r.IsSuccess);
        var reply = new iCppiTelegram(Convert.FromBase64String(r.ResponseData));
        Assert.StartsWith("IXVOTRA-HP", System.Text.Encoding.ASCII.GetString(reply.Block));
    }

    [Fact]
    public void ScreenCheck_GoBackIsPublished()
    {
        // GoBack is expected to publish a menu-page message on the screen-check publisher.
        var published = ServiceFixture.Subscribe(ConfigDefine.ScSubTcpURI, Topic.MenuPage);
        Assert.True(_S.Ok(MethodName.GoBack));
        Assert.NotNull(published());
    }

    [Fact]
    public void ConfigBackup_RestoreBringsBackTheSavedSettings()
    {
        // The backup is taken while the theme is Light. After a switch to Dark, restoring b1 must
        // bring Light back, and restoring a name never backed up fails.
        Assert.True(_S.Ok(MethodName.SetTheme, new NngStringModel("Light")));
        Assert.True(_S.Ok(MethodName.ConfigBackup, new NngConfigBackup { Name = "b1", Role = PasswordRole.User }));
        Assert.True(_S.Ok(MethodName.SetTheme, new NngStringModel("Dark")));
        Assert.True(_S.Ok(MethodName.ConfigRestore, new NngConfigBackup { Name = "b1", Role = PasswordRole.User }));
        Assert.Equal("Light", _S.Call<NngStringModel>(MethodName.GetTheme).StringValue);
        Assert.False(_S.Ok(MethodName.ConfigRestore, new NngConfigBackup { Name = "none", Role = PasswordRole.User }));
    }
}
