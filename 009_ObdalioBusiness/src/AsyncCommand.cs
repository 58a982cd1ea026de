/*
 * Describes one queued operation for AsyncCommandManager. Its name lets it replace an earlier
 * queued command with the same name. It carries a delegate that returns true on success and a
 * callback run once the attempts are used up. It also holds a dictionary of objects that the
 * delegates can read through the command they receive.
 */
namespace Obdalio.Business
{
    /// <summary>
    /// defines async command
    /// </summary>
    public class AsyncCommand
    {
        public string Name { get; private set; } = string.Empty;

        public int RepeatCount { get; private set; } = 0;

        /// <summary>
        /// Counts failed attempts; the manager stops calling Execute once this count reaches
        /// RepeatCount.
        /// </summary>
        public int Retry { get; private set; } = 0;

        public Func<AsyncCommand, bool>? Execute { get; private set; } = null;

        public Action<AsyncCommand>? FailedCallback { get; private set; } = null;

        public Dictionary<string, object>? BindingObjDictionary { get; private set; } = null;

        public AsyncCommand(string name,
                            int repeatCount,
                            Func<AsyncCommand, bool>? execute,
                            Action<AsyncCommand>? failedCallback,
                            Dictionary<string, object>? bindingObjDic)
        {
            Name = name;
            RepeatCount = repeatCount;
            Retry = 0;
            Execute = execute;
            FailedCallback = failedCallback;
            BindingObjDictionary = bindingObjDic;
        }

        public void IncreaseRetry()
        {
            Retry++;
        }
    }
}
