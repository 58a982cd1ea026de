/*
 * Wraps a System.IO.Ports SerialPort as an ICommClient. The constructor sets port name, baud rate,
 * parity, data bits and stop bits on a lazily created port, Connect opens it, and the send and
 * receive overloads pass straight through to the port's Write and Read, with strings sent as UTF-8
 * bytes. OnDataReceived hooks the port's DataReceived only while it has subscribers and re-raises
 * it with this client as the argument, so handlers then call the Receive methods themselves.
 */
using System.IO.Ports;
using System.Text;
using Obdalio.Comm.Core;

namespace Obdalio.Comm.Client
{

	public class XSerialClient : ICommClient, IDataReceivedEventSupport
	{
		private SerialPort _Client = null;
		public SerialPort Client
		{
			get
			{
				// Created once under Locker with a second null check; the constructor is the first
				// caller, so the port exists before any other member runs.
				if (_Client == null)
				{
					lock (Locker)
					{
						if (_Client == null)
						{
							_Client = new SerialPort();
							_Client.Encoding = Encoding.UTF8;
						}
					}
				}
				return _Client;
			}
		}

		private object _Locker = new object();
		public object Locker => _Locker;

		public XSerialClient(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
		{
			this.Client.PortName = portName;
			this.Client.BaudRate = baudRate;
			this.Client.Parity = parity;
			this.Client.DataBits = dataBits;
			this.Client.StopBits = stopBits;
		}

		public string Name => this.Client.PortName;

		public bool IsOpen => this.Client.IsOpen;

		public int Available => this.Client.BytesToRead;

		public bool Connect()
		{
			try
			{
				// Open throws if the port is already open or cannot be opened; any exception
				// becomes false and its cause is discarded.
				this.Client.Open();
				return true;
			}
			catch
			{
				return false;
			}
		}

		public void Disconnect()
		{
			try
			{
				this.Client.Close();
			}
			catch
			{

			}
		}

		public void DiscardInputBuffer()
		{
			this.Client.DiscardInBuffer();
		}

		public void DiscardOutputBuffer()
		{
			this.Client.DiscardOutBuffer();
		}

		public int Receive(byte[] buffer)
		{
			// Reads as many bytes as BytesToRead reports at this moment, so the buffer must be at
			// least that large.
			return this.Client.Read(buffer, 0, this.Client.BytesToRead);
		}

		public int ReceiveByte()
		{
			return this.Client.ReadByte();
		}

		public int Receive(byte[] buffer, int size)
		{
			return this.Client.Read(buffer, 0, size);
		}

		public int Receive(byte[] buffer, int offset, int size)
		{
			return this.Client.Read(buffer, offset, size);
		}

		public void Send(byte[] buffer)
		{
			this.Client.Write(buffer, 0, buffer.Length);
		}

		public void Send(byte[] buffer, int offset)
		{
			this.Client.Write(buffer, offset, buffer.Length - offset);
		}

		public void Send(byte[] buffer, int offset, int size)
		{
			this.Client.Write(buffer, offset, size);
		}

		public void Send(string str)
		{
			if (!string.IsNullOrEmpty(str))
			{
				byte[] b = Encoding.UTF8.GetBytes(str);
				Send(b);
			}
		}

		public override string ToString()
		{
			return Client.ToString();
		}

		#region 支持触发器事件

		private DataReceivedEventHandler _dataReceivedEventHandler = null;
		/// <summary>
		/// 当串口触发DataReceived然后触发该事件
		/// </summary>
		public event DataReceivedEventHandler OnDataReceived
		{
			add
			{
				//首次订阅时挂接串口的DataReceived事件
				if (_dataReceivedEventHandler == null)
				{
					this.Client.DataReceived += Client_DataReceived;
				}
				//因为委托的基础是继承与MulticastDelegate
				//同时该类支持+ - += -=操作符(现在知道为什么可以使用+和-了吧)
				//因为+ - += -=操作符在委托类都已经被重载了。
				_dataReceivedEventHandler += value;
			}

			remove
			{
				_dataReceivedEventHandler -= value;
				//避免事件触发
				if (_dataReceivedEventHandler == null)
				{
					this.Client.DataReceived -= Client_DataReceived;
				}
			}
		}
		private void Client_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			//如果有接收数据，触发设置的事件
			_dataReceivedEventHandler?.Invoke(this);
		}
		#endregion
	}



}
