/*
 * InitializeService always binds the listeners before it runs Initialize.
 */
namespace IXVOTRA.BLL.NngService;

internal abstract class ServiceBase
{
	internal void InitializeService()
	{
		Listen();
		Initialize();
	}

	protected abstract void Listen();

	protected abstract void Initialize();
}
