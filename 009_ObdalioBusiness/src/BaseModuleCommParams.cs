/*
 * Holds the dispatcher that a module communicates through. Empty is a shared placeholder built on
 * a dispatcher over an empty client.
 */
using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;
using Obdalio.Protocols.Universal;

namespace Obdalio.Business
{
    public class BaseModuleCommParams : IModuleCommParams
    {
        public IDispatcher Dispatcher { get; private set; }
        public static readonly BaseModuleCommParams Empty = new BaseModuleCommParams(new iUniversalDispatcher(new XEmptyClient()));

        public BaseModuleCommParams(IDispatcher dispatcher)
        {
            Dispatcher = dispatcher;
        }

        public static bool IsNullOrEmpty(BaseModuleCommParams commParams)
        {
            // The check is by reference, so another instance that wraps an empty client is not
            // treated as empty.
            if (commParams == null || commParams == Empty) return true;
            return false;
        }
    }
}
