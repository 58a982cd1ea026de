// Stand-in for the Windows Runtime (WinRT) API surface the code uses: Windows.Foundation,
// Windows.Storage.Streams, Windows.Devices.Bluetooth (with Advertisement and
// GenericAttributeProfile), Windows.Devices.Enumeration, Windows.Devices.Radios,
// Windows.Devices.WiFi, Windows.Networking.Connectivity and Windows.Security.Credentials.
// Only the members the code calls. The machine it stands for has no Bluetooth adapter, no radio
// and no Wi-Fi adapter: lookups find nothing and asynchronous calls complete at once.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public interface IAsyncOperation<TResult>
    {
        Task<TResult> AsTask();
        TaskAwaiter<TResult> GetAwaiter();
    }

    public interface IAsyncAction
    {
        Task AsTask();
        TaskAwaiter GetAwaiter();
    }

    public sealed class Deferral : IDisposable
    {
        public void Complete() { }
        public void Dispose() => Complete();
    }

    internal sealed class AsyncOperation<TResult> : IAsyncOperation<TResult>, IAsyncAction
    {
        readonly Task<TResult> _Task;

        AsyncOperation(Task<TResult> task) => _Task = task;

        public static AsyncOperation<TResult> Completed(TResult result) => new AsyncOperation<TResult>(Task.FromResult(result));

        public Task<TResult> AsTask() => _Task;
        public TaskAwaiter<TResult> GetAwaiter() => _Task.GetAwaiter();
        Task IAsyncAction.AsTask() => _Task;
        TaskAwaiter IAsyncAction.GetAwaiter() => ((Task)_Task).GetAwaiter();
    }
}

namespace Windows.Security.Credentials
{
    public sealed class PasswordCredential
    {
        public string Password { get; set; }
    }
}
