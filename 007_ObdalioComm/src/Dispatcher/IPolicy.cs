namespace Obdalio.Comm.Dispatcher
{
	/// <summary>
	/// Marker for how a dispatcher runs a command (timeouts, checks); each protocol casts to its own policy class.
	/// </summary>
	public interface IPolicy
	{
	}

	/// <summary>
	/// Marker for a command a dispatcher sends.
	/// </summary>
	public interface ICommand
	{
	}

	/// <summary>
	/// Marker for the reply a dispatcher returns.
	/// </summary>
	public interface IResponse
	{
	}
}
