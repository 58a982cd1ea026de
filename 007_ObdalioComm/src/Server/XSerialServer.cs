/*
 * Listens on one serial port and passes each arrival of bytes to a protocol, which cuts them into
 * requests that are then dispatched. Bytes accumulate in one receive buffer across events, so a
 * request split over several reads is joined before parsing, and the protocol removes what it
 * consumed. The constructor subscribes the handler, Start opens the port and Stop closes it.
 */
using System.IO.Ports;
using System.Collections.Generic;
using Obdalio.Comm.Client;
namespace Obdalio.Comm.Server
{
    /// <summary>
    /// 串口服务器类
    /// </summary>
    public class XSerialServer
    {
        /// <summary>
        /// 通信协议对象
        /// </summary>
        public IProtocol Protocol { get; set; }

        /// <summary> 串口客户端对象 </summary>
        public XSerialClient SerialClient { get; private set; }
        /// <summary> 接收缓存区 </summary>
        private List<byte> _ReceivedBuffer = new List<byte>();

        /// <summary>
        /// 串口服务器 构造函数
        /// </summary>
        /// <param name="protocol">通信协议对象</param>
        /// <param name="portName">串口名称</param>
        /// <param name="baudRate">波特率</param>
        /// <param name="dataBits">数据位</param>
        /// <param name="stobBits">停止位</param>
        /// <param name="parity">校验位</param>
        public XSerialServer(IProtocol protocol, string portName, int baudRate, int dataBits, StopBits stobBits, Parity parity)
        {
            Protocol = protocol;
            SerialClient = new XSerialClient(portName, baudRate, parity, dataBits, stobBits);
            SerialClient.OnDataReceived += SerialClient_OnDataReceived;
        }

        /// <summary>
        /// 启动串口服务器
        /// </summary>
        public void Start()
        {
            SerialClient.Connect();
        }

        /// <summary>
        /// 停止串口服务器
        /// </summary>
        public void Stop()
        {
            SerialClient.Disconnect();
        }


        /// <summary>
        /// 串口数据接收事件方法
        /// </summary>
        /// <param name="client">客户端</param>
        private void SerialClient_OnDataReceived(ICommClient client)
        {
            int available = client.Available;
            if (available > 0)
            {
                byte[] buffer = new byte[available];
                int rcvnum = client.Receive(buffer, 0, available);
                if (rcvnum > 0)
                {
                    // The old length is the offset where new bytes begin, so the protocol scans
                    // only the new data while still counting the kept tail as part of the first
                    // request.
                    int offset = _ReceivedBuffer.Count;
                    _ReceivedBuffer.AddRange(buffer);

                    // Read once into a local so that a Protocol cleared from another thread cannot
                    // turn null between the check and the two calls.
                    var protocol = Protocol;
                    if (protocol != null)
                    {
                        IRequest[] requests = protocol.OnReceive(SerialClient, _ReceivedBuffer, offset);
                        protocol.Dispatcher?.Invoke(requests);
                    }
                }
            }
        }

        /// <summary>
        /// 重新添加串口数据接收事件
        /// </summary>
        public void AddOnDataReceived()
        {
            // Removing first makes this repeatable: removing an unsubscribed handler does nothing,
            // and the handler is never attached twice, which would parse each arrival twice.
            SerialClient.OnDataReceived -= SerialClient_OnDataReceived;
            SerialClient.OnDataReceived += SerialClient_OnDataReceived;
        }

        /// <summary>
        /// 移除串口数据接收事件
        /// </summary>
        public void RemoveOnDataReceived()
        {
            SerialClient.OnDataReceived -= SerialClient_OnDataReceived;
        }
    }
}
