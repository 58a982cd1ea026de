/*
 * Adapts a UdpClient to ICommClient, sending each datagram to RemoteEP and collecting received
 * datagrams in _RcvBuffer so callers can read them in pieces. IsOpen is always true, so Connect
 * never calls UdpClient.Connect and just returns true. Receiving a datagram overwrites RemoteEP
 * with its sender, which redirects later sends to that sender.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Obdalio.Comm.Client
{
	public class XUdpClient : ICommClient
	{
		private object _Locker = new object();
		public object Locker => _Locker;
		public UdpClient Client { get; private set; }

		private IPEndPoint? _RemoteEP;
		public IPEndPoint? RemoteEP
		{
			get => _RemoteEP;
			private set => _RemoteEP = value;
		}

		public bool IsOpen
		{
			get => true;
		}

		public int Available => Client.Available;

		public string Name
		{
			get => Client.ToString();
		}

		/// <summary>
		/// Bytes received but not yet handed out; each datagram is appended whole and consumed from
		/// the front.
		/// </summary>
		private List<byte> _RcvBuffer = new List<byte>();

		public XUdpClient(UdpClient client)
		{
			Client = client;
			RemoteEP = client.Client.RemoteEndPoint as IPEndPoint;
		}
		public XUdpClient(UdpClient client, IPEndPoint remoteIPEndPoint)
		{
			Client = client;
			RemoteEP = remoteIPEndPoint;
		}

		public XUdpClient(IPEndPoint remoteIPEndPoint)
		{
			Client = new UdpClient();
			RemoteEP = remoteIPEndPoint;
		}
		public XUdpClient(IPEndPoint localEP, IPEndPoint remoteIPEndPoint)
		{
			Client = new UdpClient(localEP);
			RemoteEP = remoteIPEndPoint;
		}


		public bool Connect()
		{
			try
			{
				if (!IsOpen && RemoteEP != null)
					Client.Connect(RemoteEP);
				return true;
			}
			catch (SocketException)
			{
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

		}

		public void DiscardOutputBuffer()
		{

		}

		public void Send(string message)
		{
			if (string.IsNullOrEmpty(message))
				return;
			byte[] b = Encoding.UTF8.GetBytes(message);
			Send(b, 0, b.Length);
		}
		public void Send(byte[] buffer)
		{
			Send(buffer, 0, buffer.Length);
		}

		public void Send(byte[] buffer, int offset)
		{
			Send(buffer, offset, buffer.Length - offset);
		}

		public void Send(byte[] buffer, int offset, int size)
		{
			// A null buffer or missing RemoteEP drops the send silently.
			if (buffer != null && RemoteEP != null)
				this.Client.Send(buffer.AsSpan(offset, size), RemoteEP);
		}

		#region receive
		private int InternalReceive()
		{
			try
			{
				// Blocks for one datagram; any failure is swallowed and the count of already
				// buffered bytes is returned, which can be 0.
				byte[] dgram = this.Client.Receive(ref _RemoteEP);
				_RcvBuffer.AddRange(dgram);
			}
			catch
			{
			}
			return _RcvBuffer.Count;
		}

		public int Receive(byte[] buffer)
		{
			if (buffer is not null)
				return Receive(buffer, 0, buffer.Length);
			else
				return 0;
		}

		public int ReceiveByte()
		{
			throw new NotSupportedException();
		}
		public int Receive(byte[] buffer, int size)
		{
			return Receive(buffer, 0, size);
		}

		/// <summary>
		/// Waits for a new datagram only when no bytes are already buffered.
		/// </summary>
		public int Receive(byte[] buffer, int offset, int size)
		{
			int cnt = 0;
			// Example: 10 bytes buffered, buffer.Length 8, offset 2, size 5 gives cnt = min(10,
			// min(6, 5)) = 5, copies the first 5 bytes and leaves 5 buffered for the next call.
			int rcvlen = _RcvBuffer.Count > 0 ? _RcvBuffer.Count : InternalReceive();
			if (rcvlen > 0)
			{
				cnt = Math.Min(rcvlen, Math.Min(buffer.Length - offset, size));
				_RcvBuffer.CopyTo(0, buffer, offset, cnt);
				if (cnt > 0)
					_RcvBuffer.RemoveRange(0, cnt);
			}
			return cnt;
		}
		#endregion
	}

}
