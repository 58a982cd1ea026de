/*
 * Queues named commands and runs at most one attempt per ExecuteSingle call. A failing command
 * stays current until it succeeds or runs out of attempts. A lock guards the queue during Add,
 * Clear and removal, while the current command is held outside the queue.
 */
namespace Obdalio.Business
{
    public class AsyncCommandManager
    {
        private List<AsyncCommand> _AsyncCommands = new List<AsyncCommand>();
        private object _Lock = new object();
        private AsyncCommand? _CurrentAsyncCommand = null;

        public void Add(AsyncCommand cmd)
        {
            lock (_Lock)
            {
                for (int i = 0, count = _AsyncCommands.Count; i < count; i++)
                {
                    // Names are compared ignoring case. A newer command replaces the queued one in
                    // place and keeps its position.
                    if (string.Equals(_AsyncCommands[i].Name, cmd.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _AsyncCommands[i] = cmd;
                        return;
                    }
                }
                
                _AsyncCommands.Add(cmd);
            }
        }

        public void Clear()
        {
            lock (_Lock)
            {
                _AsyncCommands.Clear();
            }
        }

        /// <summary>
        /// take the first async command
        /// </summary>
        /// <returns>
        /// Returns the async command, return null if not exist any commands
        /// </returns>
        private AsyncCommand? TakeFirst()
        {
            lock (_Lock)
            {
                if (_AsyncCommands.Count > 0)
                {
                    AsyncCommand cmd = _AsyncCommands[0];
                    _AsyncCommands.RemoveAt(0);
                    return cmd;
                }

                return null;
            }
        }

        public void ExecuteSingle()
        {
            if (_CurrentAsyncCommand == null)
            {
                // A command already in progress is kept, so Clear does not drop it; a new one is
                // taken only after the current one finishes.
                _CurrentAsyncCommand = TakeFirst();
            }

            if (_CurrentAsyncCommand != null)
            {
                // For example, with RepeatCount 3 and an Execute that keeps failing, calls one to
                // three each run it and raise Retry to 3, and the fourth call runs FailedCallback
                // and drops the command. A RepeatCount of 0 or a null Execute goes straight to the
                // callback.
                if (_CurrentAsyncCommand.Retry < _CurrentAsyncCommand.RepeatCount && _CurrentAsyncCommand.Execute != null)
                {
                    if (_CurrentAsyncCommand.Execute(_CurrentAsyncCommand))
                    {
                        _CurrentAsyncCommand = null;
                    }
                    else _CurrentAsyncCommand.IncreaseRetry();
                }
                else
                {
                    _CurrentAsyncCommand.FailedCallback?.Invoke(_CurrentAsyncCommand);
                    _CurrentAsyncCommand = null;
                }
            }
        }
    }
}
