/*
 * Checks that ControlBoard.CreateCommClient reads a link setting: a tcp URL gives a TCP client
 * aimed at that host and port, and a "port,baud" string gives a serial client.
 */
using System.Net;
using IXVOTRA.BLL.Controller.Board;
using Obdalio.Comm.Client;

namespace IXVOTRA.Controller.Tests;

public class BoardLinkTests
{
    [Fact]
    public void TheLinkSettingNamesATcpOrASerialLink()
    {
        var tcp = Assert.IsType<XTcpClient>(ControlBoard.CreateCommClient("tcp://localhost:5025/"));
        Assert.Equal(new IPEndPoint(IPAddress.Loopback, 5025), tcp.RemoteEP);
        var serial = Assert.IsType<XSerialClient>(ControlBoard.CreateCommClient("COM9,9600"));
        Assert.Equal(("COM9", 9600), (serial.Name, serial.Client.BaudRate));
    }
}
