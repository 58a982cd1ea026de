/*
 * Adapts a System.Net.Sockets TcpClient to ICommClient, either creating a new TcpClient for a
 * remote endpoint or wrapping a given one. Connect dials RemoteEP only when not yet connected, and
 * Receive and Send go directly to the underlying Socket, with strings sent as UTF-8.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Obdalio.Comm.Client
{
	public class XTcpClient : ICommClient
	{
		private object _Locker = new object();
		public object Locker => _Locker;
		public TcpClient Client
		{
			get;
			private set;
		}

		public IPEndPoint RemoteEP
		{
			get;
			private set;
		}
		public string Name
		{
			get => Client?.ToString() ?? string.Empty;
		}

		public bool IsOpen
		{
			get => Client.Connected;
		}

		public int Available
		{
			get => Client.Available;
		}

		public XTcpClient(IPAddress remoteIpAddress, int port) : this(new IPEndPoint(remoteIpAddress, port))
		{

		}

		public XTcpClient(IPEndPoint remoteIpEndPoint)
		{
			RemoteEP = remoteIpEndPoint;
			Client = new TcpClient();
		}
		public XTcpClient(TcpClient client, IPEndPoint remoteEP)
		{
			Client = client;
			RemoteEP = remoteEP;
		}

		public bool Connect()
		{
			try
			{
				// Skipping Connect when already connected lets repeated calls return true instead
				// of throwing.
				if (!IsOpen)
					Client.Connect(RemoteEP);
				return true;
			}
			catch (SocketException)
			{
				// A socket failure or disposed client closes the TcpClient, so a later Connect on
				// this instance also fails; other exceptions leave it unclosed and just return
				// false.
				Disconnect();
			}
			catch (ObjectDisposedException)
			{
				Disconnect();
			}
			catch (Exception)
			{

			}
			return false;
		}

		public void Disconnect()
		{
			Client.Close();
		}

		public void DiscardInputBuffer()
		{
			// Drains by reading Available bytes into a scratch array and dropping them; bytes
			// arriving afterwards are kept.
			if (Available > 0)
			{
				byte[] b = new byte[Available];
				Receive(b);
			}
		}

		public void DiscardOutputBuffer()
		{

		}

		public int ReceiveByte()
		{
			byte[] bytes = new byte[1];
			this.Client.Client.Receive(bytes);
			return bytes[0];
		}
		public int Receive(byte[] buffer)
		{
			return this.Client.Client.Receive(buffer);
		}
		public int Receive(byte[] buffer, int size)
		{
			return this.Client.Client.Receive(buffer, size, SocketFlags.None);
		}

		public int Receive(byte[] buffer, int offset, int size)
		{
			return this.Client.Client.Receive(buffer, offset, size, SocketFlags.None);
		}

		public void Send(byte[] buffer)
		{
			this.Client.Client.Send(buffer);
		}
		public void Send(byte[] buffer, int offset)
		{
			this.Client.Client.Send(buffer, offset, buffer.Length - offset, SocketFlags.None);
		}
		public void Send(byte[] buffer, int offset, int size)
		{
			this.Client.Client.Send(buffer, offset, size, SocketFlags.None);
		}

		public void Send(string str)
		{
			if (!string.IsNullOrEmpty(str))
			{
				byte[] b = Encoding.UTF8.GetBytes(str);
				Send(b);
			}
		}

	}

}
