/*
 * Lets a client offer an event that is raised when incoming data arrives.
 */
namespace Obdalio.Comm.Client
{
	public interface IDataReceivedEventSupport
	{
		/// <summary>
		/// 有数据到达时触发该事件
		/// </summary>
		public event DataReceivedEventHandler OnDataReceived;
	}
}
