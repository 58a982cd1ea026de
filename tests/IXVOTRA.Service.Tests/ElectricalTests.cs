using System.Net;
using System.Net.Sockets;
using IXVOTRA.BLL.Electrical;
using IXVOTRA.BLL.Electrical.Enums;
using IXVOTRA.Common.Enum;
using Obdalio.Comm.Client;
using Obdalio.Core;

namespace IXVOTRA.Service.Tests;

public class ElectricalTests : IDisposable
{
    readonly ElectricalSimulator.ElectricalSimulator _Simulator;
    readonly Electrical _Electrical;

    public ElectricalTests()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        _Simulator = new ElectricalSimulator.ElectricalSimulator(port);
        _Simulator.Start();
        _Electrical = new Electrical(new XTcpClient(IPAddress.Loopback, port), $"tcp://127.0.0.1:{port}");
    }

    public void Dispose()
    {
        _Electrical.Client.Disconnect();
        _Simulator.Stop();
    }

    [Fact]
    public void Initialize_ReadsIdentityAndLiveData()
    {
        Assert.True(_Electrical.Initialize());
        Assert.Equal("EM0001", _Electrical.SN);
        Assert.True(_Electrical.FirmwareVersion.CompareTo(new XVersion("V1.0.5.9")) > 0);
        Assert.Equal(ElectricalCategory.外电加电流型, _Electrical.Livedata.Category);
        Assert.Equal(12.0, _Electrical.Livedata.MeasuringValue, 6);
    }

    [Fact]
    public void MeasurementItemAndZero_ShowInLiveData()
    {
        Assert.True(_Electrical.Initialize());
        Assert.True(_Electrical.Commands.SetMeasurementItem(MeasurementItem.Temperature, 0x01));
        Assert.True(_Electrical.Commands.SetZero(true));
        Assert.True(_Electrical.RefreshLivedata());
        Assert.Equal(ElectricalCategory.外电加电压型, _Electrical.Livedata.Category);
        Assert.Equal(0.0, _Electrical.Livedata.MeasuringValue, 6);
        Assert.Equal(5.0, _Electrical.Livedata.ADValue, 6);
        Assert.True(_Electrical.Commands.SetMeasurementItem(MeasurementItem.NoneSensor, 2));
        Assert.True(_Electrical.RefreshLivedata());
        Assert.Equal(ElectricalCategory.NoneSensor, _Electrical.Livedata.Category);
    }

    [Fact]
    public void CalibrationData_RoundTripsAndClears()
    {
        Assert.True(_Electrical.Initialize());
        Assert.True(_Electrical.Commands.GetCalibrationData(CalibrationItem.CH3, CalibrationDataType.User, out var none));
        Assert.Equal(CalibrationDataType.None, none.DataType);

        var data = new ElectricalCalibrationData
        {
            Date = new DateTime(2026, 3, 4), Item = CalibrationItem.CH3, DataType = CalibrationDataType.User, PointNumber = 3,
            Points = new List<double> { -0.02, 0, 0.02 }, Actuals = new List<double> { -0.0199, 0.0001, 0.0201 }
        };
        Assert.True(_Electrical.Commands.SetCalibrationData(data));
        Assert.True(_Electrical.Commands.GetCalibrationData(CalibrationItem.CH3, CalibrationDataType.User, out var read));
        Assert.Equal(CalibrationDataType.User, read.DataType);
        Assert.Equal(data.Date, read.Date);
        Assert.Equal(3, read.PointNumber);
        Assert.Equal(data.Points, read.Points);
        Assert.Equal(data.Actuals, read.Actuals);

        Assert.True(_Electrical.Commands.ClearCalibrationData(CalibrationItem.CH3, CalibrationDataType.User));
        Assert.True(_Electrical.Commands.GetCalibrationData(CalibrationItem.CH3, CalibrationDataType.User, out var cleared));
        Assert.Equal(CalibrationDataType.None, cleared.DataType);
    }

    [Fact]
    public void RefusedCommand_IsFalse()
    {
        Assert.True(_Electrical.Initialize());
        Assert.False(_Electrical.Commands.SetMeasurementItem((MeasurementItem)9, 0));
    }
}
