/*
 * Exposes the dispatcher that a module's communication goes through.
 */
using Obdalio.Comm.Dispatcher;

namespace Obdalio.Business;

public interface IModuleCommParams
{
    IDispatcher Dispatcher { get; }
}
