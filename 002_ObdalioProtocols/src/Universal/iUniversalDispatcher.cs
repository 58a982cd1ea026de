using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.Universal
{
    /// <summary>
    /// The dispatcher of a module with no protocol (the empty module link): it holds its link but sends nothing,
    /// and every command gets no response (null).
    /// </summary>
    public class iUniversalDispatcher : IDispatcher
    {
        public ICommClient Client { get; private set; }
        public IPolicy DefaultPolicy { get; set; }

        public iUniversalDispatcher(ICommClient client)
        {
            Client = client;
        }

        public IResponse Execute(ICommand command) => Execute(Client, command, DefaultPolicy);
        public IResponse Execute(ICommand command, IPolicy policy) => Execute(Client, command, policy);
        public IResponse Execute(ICommClient client, ICommand command, IPolicy policy) => null;
    }
}
