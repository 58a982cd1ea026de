using System;
using System.Threading;
using Obdalio.Core;

namespace IXVOTRA.BLL.Controller.ControlTask
{
    /// <summary>
    /// What a host control task gets: its id, an event set when it is asked to stop, and the matching token.
    /// </summary>
    public class ControlTaskData : IDisposable
    {
        public int TaskId { get; }
        public EventWaitHandle WaitEvent { get; } = new ManualResetEvent(false);
        public CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();

        public ControlTaskData(int taskId) => TaskId = taskId;

        public void Cancel()
        {
            CancellationTokenSource.Cancel();
            WaitEvent.Set();
        }

        public void Dispose()
        {
            WaitEvent.Dispose();
            CancellationTokenSource.Dispose();
        }
    }

    public class ControlTaskResult
    {
        public int TaskId { get; }
        public XResult Result { get; }

        public ControlTaskResult(int taskId, XResult result)
        {
            TaskId = taskId;
            Result = result;
        }
    }
}
