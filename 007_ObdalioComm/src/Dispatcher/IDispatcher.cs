/*
 * Describes a dispatcher that runs an ICommand over an ICommClient and returns an IResponse, with
 * overloads taking an explicit policy or client.
 */
using Obdalio.Comm.Client;

namespace Obdalio.Comm.Dispatcher
{
	public interface IDispatcher
	{
		/// <summary>
		/// 通讯客户端
		/// </summary>
		ICommClient Client { get; }

		/// <summary>
		/// 定义通讯报文
		/// </summary>
		IPolicy DefaultPolicy { get; set; }

		IResponse Execute(ICommand command);

		IResponse Execute(ICommand command, IPolicy policy);
		IResponse Execute(ICommClient client, ICommand command, IPolicy policy);
	}
}
