/*
 * A received request: its client, raw bytes, and reply sending.
 */
using Obdalio.Comm.Client;

namespace Obdalio.Comm.Server
{
	//命令实例
	public interface IRequest
	{
		ICommClient Client { get; }

		byte[] RcvBuffer { get; }

		void Send(byte[] buffer);

		void Send(string command);
	}
}
