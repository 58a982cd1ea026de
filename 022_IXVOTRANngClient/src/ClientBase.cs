/*
 * Gives each messaging client one connect-then-initialize routine: Connect is retried every 500 ms
 * until it reports success, then IsConnected is set and Initialize runs once. IsConnected is never
 * cleared, so a client that has connected ignores later calls.
 */
using System.Threading;
using System.Threading.Tasks;

namespace IXVOTRA.NngClient
{
    internal abstract class ClientBase
    {
        protected bool IsConnected { get; private set; } = false;

        protected abstract bool Connect();

        protected abstract void Initialize();

        /// <summary>
        /// Returns at once, because the retry loop runs on a thread-pool task, so callers must not
        /// assume the client is connected when this returns.
        /// </summary>
        internal void InitializeClientAsync()
        {
            if (IsConnected) { return; }

            Task.Run(() =>
            {
                while (true)
                {
                    if (!IsConnected)
                    {
                        if (Connect())
                        {
                            IsConnected = true;

                            Initialize();

                            return;
                        }
                    }

                    Thread.Sleep(500);
                }
            });
        }

        internal void InitializeClientSync()
        {
            if (IsConnected) { return; }

            while (true)
            {
                if (!IsConnected)
                {
                    if (Connect())
                    {
                        IsConnected = true;

                        Initialize();

                        return;
                    }
                }

                Thread.Sleep(500);
            }
        }
    }
}
