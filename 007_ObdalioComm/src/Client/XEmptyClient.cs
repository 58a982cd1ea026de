/*
 * Provides an ICommClient that does nothing: it never connects, reports itself closed with zero
 * bytes available, every receive returns 0, and every send, discard or disconnect is ignored, so
 * callers can hold a non-null client when no device is present.
 */
namespace Obdalio.Comm.Client
{
	public sealed class XEmptyClient : ICommClient
	{
		private object _Locker = new object();
		public object Locker => _Locker;

		public string Name => "XEmptyClient";

		public bool IsOpen => false;

		public int Available => 0;

		public bool Connect()
		{
			return false;
		}

		public void DiscardInputBuffer()
		{
			
		}

		public void DiscardOutputBuffer()
		{
			
		}

		public void Disconnect()
		{
			
		}

		public int Receive(byte[] buffer)
		{
			return 0;
		}

		public int Receive(byte[] buffer, int size)
		{
			return 0;
		}

		public int Receive(byte[] buffer, int offset, int size)
		{
			return 0;
		}

		public int ReceiveByte()
		{
			return 0;
		}

		public void Send(byte[] buffer)
		{
			
		}

		public void Send(byte[] buffer, int offset)
		{
			
		}

		public void Send(string str)
		{
			
		}

		public void Send(byte[] buffer, int offset, int size)
		{
			
		}
	}
}
