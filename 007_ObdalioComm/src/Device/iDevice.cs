using System.IO.Ports;
using System.Net;
using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;

namespace Obdalio.Comm.Device
{
    /// <summary>
    /// 设备模型的虚基类
    /// </summary>
    public abstract class iDevice
    {
        /// <summary> 设备通信客户端 </summary>
        public ICommClient Client { get { return _Client; } set { _Client = value; } }
        /// <summary> 数据调度器 </summary>
        public IDispatcher Dispatcher { get { return _Dispatcher; } set { _Dispatcher = value; } }
        /// <summary> 设备通信客户端对象 </summary>
        private ICommClient _Client = null;
        /// <summary> 数据调度器对象 </summary>
        private IDispatcher _Dispatcher = null;

        /// <summary>
        /// 初始化一个新的Device类的实例
        /// </summary>
        public iDevice()
        {
        }

        /// <summary>
        /// 初始化一个新的Device类的实例
        /// </summary>
        /// <param name="ip">IP地址</param>
        /// <param name="port"></param>
        public iDevice(IPAddress ip, int port)
        {
            Client = new XTcpClient(new IPEndPoint(ip, port));
        }

        /// <summary> 初始化串口设备类的实例 </summary>
        /// <param name="portName">串口名称</param>
        /// <param name="baudrate">波特率</param>
        /// <param name="parity">校验类型</param>
        /// <param name="databits">数据位</param>
        /// <param name="stopBits">停止位</param>
        public iDevice(string portName, int baudrate, Parity parity, int databits, StopBits stopBits)
        {
            Client = new XSerialClient(portName, baudrate, parity, databits, stopBits);
        }
    }
}
