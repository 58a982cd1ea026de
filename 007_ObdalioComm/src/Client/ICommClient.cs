namespace Obdalio.Comm.Client
{
	/// <summary>
	/// 数据接收处理
	/// </summary>
	public delegate void DataReceivedEventHandler(ICommClient client);

	/// <summary>
	/// Common contract for serial, TCP, UDP and the do-nothing link.
	/// </summary>
	public interface ICommClient
	{
		/// <summary>
		/// 操作锁
		/// </summary>
		object Locker { get; }

		/// <summary>
		/// 端口号名称
		/// </summary>
		string Name { get; }

		/// <summary>
		/// 端口是否打开
		/// </summary>
		bool IsOpen { get; }

		/// <summary>
		/// 有效数据大小
		/// </summary>
		int Available { get; }

		/// <summary>
		/// 连接到设备端
		/// </summary>
		bool Connect();
		/// <summary>
		/// 断开连接
		/// </summary>
		void Disconnect();

		/// <summary>
		/// 丢弃来自串口驱动程序的输入缓冲区的数据
		/// </summary>
		void DiscardInputBuffer();
		/// <summary>
		/// 丢弃输出缓冲区的数据
		/// </summary>
		void DiscardOutputBuffer();

		/// <summary>
		/// 获取通讯收到的数据
		/// </summary>
		int Receive(byte[] buffer);


		/// <summary>
		/// Serial returns -1 at end of stream, TCP returns 0, UDP throws NotSupportedException.
		/// </summary>
		int ReceiveByte();

		/// <summary>
		/// Reads into the buffer from index 0.
		/// </summary>
		int Receive(byte[] buffer, int size);
		int Receive(byte[] buffer, int offset, int size);

		void Send(byte[] buffer);

		/// <summary>
		/// Sends from offset to the end of the buffer.
		/// </summary>
		void Send(byte[] buffer, int offset);

		void Send(byte[] buffer, int offset, int size);

		/// <summary>
		/// Text is sent as UTF-8; null or empty strings send nothing.
		/// </summary>
		void Send(string str);

	}

}
