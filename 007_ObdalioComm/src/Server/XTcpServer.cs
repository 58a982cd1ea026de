/*
 * Accepts TCP connections on one address and port, keeps up to 32 live sessions, and gives each
 * its own background thread. That thread reads the socket and hands the bytes to the protocol for
 * parsing and dispatch. Start creates the listener and a single accept thread; Stop closes the
 * listener, which ends that thread, and then closes every session. Each session thread removes its
 * own client from Connections, under syncObj, when it ends.
 */
using System;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using Obdalio.Comm.Client;
using Obdalio.Log;
namespace Obdalio.Comm.Server
{
    /// <summary>
    /// TCP服务类
    /// </summary>
    public class XTcpServer
    {
        /// <summary>
        /// TCP服务会话
        /// </summary>
        public List<TcpClient> Connections => _Connections;
        /// <summary>
        /// TCP最大会话数
        /// </summary>
        private static int MaxConnections => 32;
        /// <summary>
        /// 本机监听的Port
        /// </summary>
        public int LocalPort { get { return _LocalPort; } private set { _LocalPort = value; } }
        /// <summary>
        /// 本机监听的IP
        /// </summary>
        public IPAddress LocalIP { get { return _LocalIP; } private set { _LocalIP = value; } }

        /// <summary>
        /// 通信协议对象
        /// </summary>
        public IProtocol Protocol { get; set; }

        /// <summary> Tcp监听对象 </summary>
        private TcpListener _Server = null;
        /// <summary> 守护/监控线程对象 </summary>
        private Thread _OngoingThread = null;
        /// <summary> 守护/监控线程退出标识 </summary>
        private bool _IsThreadExit = false;
        /// <summary> 客户端会话列表 </summary>
        private List<TcpClient> _Connections = new List<TcpClient>();
        /// <summary> 本机监听的端口 </summary>
        private int _LocalPort = 8000;
        /// <summary> 本机监听的IP地址 </summary>
        private IPAddress _LocalIP = IPAddress.Any;
        /// <summary>
        /// 线程同步锁对象
        /// </summary>
        private Object syncObj = new object();

        /// <summary>
        /// 初始化一个新的TCP监听类的实例
        /// </summary>
        /// <param name="protocol">通信协议对象</param>
        /// <param name="localPort">本机监听的Port</param>
        public XTcpServer(IProtocol protocol, int localPort)
            : this(protocol, IPAddress.Any, localPort)
        {
        }

        /// <summary>
        /// 初始化一个新的TCP监听类的实例
        /// </summary>
        /// <param name="protocol">通信协议对象</param>
        /// <param name="localIP">监听的IP地址</param>
        /// <param name="localPort">监听的Port</param>
        public XTcpServer(IProtocol protocol, IPAddress localIP, int localPort)
        {
            Protocol = protocol;
            LocalIP = localIP;
            LocalPort = localPort;
        }


        /// <summary>
        /// 减少客户端会话
        /// </summary>
        /// <param name="client"></param>
        public void DecreaseConnection(TcpClient client)
        {
            lock (syncObj)
            {
                Connections.Remove(client);
            }
        }

        /// <summary>
        /// 启动TCP服务器
        /// </summary>
        public void Start()
        {
            // A failed listener start leaves _Server null before rethrowing, so Start can be
            // retried. Calling Start while running creates neither a second listener nor a second
            // accept thread.
            if (_Server == null)
            {
                try
                {
                    _Server = new TcpListener(LocalIP, LocalPort);
                    _Server.Start();
                }
                catch
                {
                    _Server = null;
                    throw;
                }
            }

            if (_Server != null && _OngoingThread == null)
            {
                _IsThreadExit = false;
                _OngoingThread = new Thread(Ongoing);
                _OngoingThread.IsBackground = true;
                _OngoingThread.Start();
            }
        }

        /// <summary>
        /// 中断TCP服务器
        /// </summary>
        public void Stop()
        {
            if (_Server != null)
            {
                try
                {
                    // Stopping the listener makes a blocked AcceptTcpClient throw, which is how
                    // the accept thread leaves its loop. The exit flag alone would only be checked
                    // after the next accepted connection.
                    _Server.Stop();
                }
                finally
                {
                    _Server = null;
                }
            }
            try
            {
                _IsThreadExit = true;
                // Waits at most 200 ms; the thread reference is cleared whether or not the thread
                // has exited.
                _OngoingThread?.Join(200);
            }
            finally
            {
                _OngoingThread = null;
            }

            try
            {
                int count = Connections.Count;
                foreach (var client in Connections.ToArray())   // client threads remove themselves meanwhile
                {
                    if (client != null)
                    {
                        // Closing a client ends its session thread's read loop, and that thread
                        // then closes it again and calls DecreaseConnection.
                        client.Close();   //依次关闭已有客户端会话
                    }
                }
            }
            finally
            {
                Connections.Clear();
            }
        }

        /// <summary>
        /// 服务器监控线程方法
        /// </summary>
        public void Ongoing()
        {
            while (!_IsThreadExit)
            {
                try
                {
                    TcpClient? iClient = _Server?.AcceptTcpClient();
                    if (iClient == null)
                    {
                        LogHelper.Error($"iClient is null is not the normal Expected.");
                        continue;
                    }
                    // With the limit of 32, sessions 1 to 32 get a listening thread, and a 33rd
                    // receives a text message and is closed at once. The limit counts sessions
                    // whose threads have not yet removed themselves.
                    if (Connections.Count < MaxConnections)
                    {
                        Connections.Add(iClient);   //先添加会话
                        Thread thread = new Thread(iClientSocket_Listening);
                        thread.IsBackground = true;
                        thread.Start(iClient);   //再监听会话
                    }
                    else   //超过会话数退出并转移资源
                    {
                        byte[] buffer = System.Text.Encoding.UTF8.GetBytes(string.Format("TCP Connection failed:Exceed the maximum connections({0}).", MaxConnections));
                        NetworkStream nstream = iClient.GetStream();
                        nstream.Write(buffer, 0, buffer.Length);
                        nstream.Close();
                        iClient.Close();
                    }
                }
                catch (Exception ex)
                {
                    // When the listener is stopped or fails, the error is logged and the accept
                    // thread ends. Any other exception is ignored and accepting continues.
                    if (ex is InvalidOperationException || ex is SocketException)
                    {
                        LogHelper.Error(ex);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 客户端监听线程方法
        /// </summary>
        /// <param name="obj">客户端对象</param>
        public virtual void iClientSocket_Listening(Object obj)
        {
            // Runs on one thread per session. The buffer persists across reads, so bytes of an
            // unfinished request wait there until later reads complete it, while the protocol
            // trims consumed bytes. Read returns 0 when the peer closes, which ends the loop.
            TcpClient? client = obj as TcpClient;
            int recv;
            List<byte> buffer = new List<byte>(8192);
            byte[] data = new byte[4096];

            try
            {
                NetworkStream? nstream = client?.GetStream();
                if (nstream == null || client == null) throw new NullReferenceException($"{nameof(client)}?.GetStream() return null NetworkStream.");

                // Replies from dispatched requests go through this wrapper, created once per
                // session and aimed at the connected peer.
                XTcpClient? tcpClient = new XTcpClient(client, client.Client.RemoteEndPoint as IPEndPoint);
                while ((recv = nstream.Read(data, 0, data.Length)) != 0)
                {
                    int offset = buffer.Count;
                    byte[] buff = new byte[recv];
                    Array.Copy(data, 0, buff, 0, recv);
                    buffer.AddRange(buff);

                    var protocol = Protocol;
                    if (protocol != null)
                    {
                        IRequest[] requests = protocol.OnReceive(tcpClient, buffer, offset);
                        protocol.Dispatcher?.Invoke(requests);
                    }
                }
                nstream.Close();
            }
            catch { }
            finally
            {
                // Runs after a normal close and after any swallowed error, so every session leaves
                // Connections when its thread ends.
                if (client != null)
                {
                    client.Close();   //关闭客户端会话
                    DecreaseConnection(client);   //移除客户端会话
                }
            }
        }
    }
}
