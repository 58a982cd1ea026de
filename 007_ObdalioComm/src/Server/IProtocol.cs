/*
 * Turns buffered client bytes into requests and supplies their handler.
 */
using System.Net.Sockets;
using Obdalio.Comm.Client;

namespace Obdalio.Comm.Server
{
	public interface IProtocol
	{
		Action<IRequest[]> Dispatcher { get; }
		IRequest[] OnReceive(ICommClient commClient, List<byte> buffer, int offset);
	}


}
