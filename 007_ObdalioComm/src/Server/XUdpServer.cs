/*
 * Receives UDP datagrams on one local address and port on a background thread and gives each
 * datagram to the protocol as a separate buffer. Each buffer comes with a reply client bound to
 * the same socket and the sender's endpoint. Start launches the thread, which creates and binds
 * the socket itself. Stop sets the exit flag and closes the socket to unblock the waiting Receive.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Linq;
using Obdalio.Comm.Client;
namespace Obdalio.Comm.Server
{
    /// <summary>
    /// UDP服务类
    /// </summary>
    public class XUdpServer
    {
        /// <summary>
        /// 本地监听的端口,该端口也用于发送
        /// </summary>
        public int Port { get; private set; }
        /// <summary>
        /// 本地监听的IP地址
        /// </summary>
        public IPAddress LocalIP { get { return _LocalIP; } private set { _LocalIP = value; } }
        /// <summary>
        /// 通信协议对象
        /// </summary>
        public IProtocol Protocol { get; set; }

        /// <summary> 守护/监控线程对象 </summary>
        private Thread _OngoingThread = null;
        /// <summary> 守护/监控线程退出标识 </summary>
        private bool _IsThreadExit = false;
        /// <summary> 本机监听的IP地址 </summary>
        private IPAddress _LocalIP = IPAddress.Any;
        /// <summary> 当前监听使用的UdpClient </summary>
        private UdpClient _UdpClient = null;


        /// <summary>
        /// 初始化一个新的XUdpServer类的实例
        /// </summary>
        /// <param name="port">监听的端口</param>
        public XUdpServer(IProtocol protocol, IPAddress localIP, int port)
        {
            Protocol = protocol;
            LocalIP = localIP;
            Port = port;
        }

        /// <summary>
        /// 初始化一个新的XUdpServer类的实例
        /// </summary>
        /// <param name="port">监听的端口</param>
        public XUdpServer(IProtocol protocol, int port) :
            this(protocol, IPAddress.Any, port)
        { }

        /// <summary>
        /// 启动Udp服务器
        /// </summary>
        public void Start()
        {
            // A second Start does nothing while the thread reference is still set.
            if (_OngoingThread == null)
            {
                _IsThreadExit = false;
                _OngoingThread = new Thread(Ongoing);
                _OngoingThread.IsBackground = true;
                _OngoingThread.Start();
            }
        }

        /// <summary>
        /// 中断Udp服务器
        /// </summary>
        public void Stop()
        {
            try
            {
                _IsThreadExit = true;
                // Closing the socket makes the blocked Receive throw; the catch swallows it, and
                // the loop then sees the exit flag. Without the close, the thread would keep
                // waiting for another datagram.
                _UdpClient?.Close();
                _OngoingThread?.Join(200);
            }
            finally
            {
                _OngoingThread = null;
            }
        }

        /// <summary>
        /// 监控方法
        /// </summary>
        private void Ongoing()
        {
            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);   //远程请求端,用于缓存请求的远程IPEndPoint
            UdpClient udpClient = new UdpClient(new IPEndPoint(LocalIP, Port));   //本地监听端口
            _UdpClient = udpClient;
            while (!_IsThreadExit)
            {
                try
                {
                    // remote is overwritten by each Receive, so at this point it names the sender
                    // of this datagram.
                    byte[] buffer = udpClient.Receive(ref remote);   //接收数据缓存在buffer中,同时把请求端的IPEndPoint缓存在remote中
                    if (buffer != null && buffer.Length > 0)   //检查数据是否有效
                    {
                        // Replies go out through the listening socket, so they leave from the same
                        // local port the request arrived on.
                        XUdpClient client = new XUdpClient(udpClient, remote);
                        var protocol = Protocol;
                        if (protocol != null)
                        {
                            // A fresh list and offset 0 each time mean nothing carries over
                            // between datagrams, so a request must fit in one datagram and any
                            // unparsed tail is dropped.
                            IRequest[] requests = protocol.OnReceive(client, buffer.ToList(), 0);
                            protocol.Dispatcher?.Invoke(requests);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            if (udpClient != null)
                udpClient.Close();
        }
    }
}
