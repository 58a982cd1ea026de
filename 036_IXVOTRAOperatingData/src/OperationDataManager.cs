using System.Collections.Concurrent;
using IXVOTRA.Common;
using IXVOTRA.Common.OperationDataModel;
using Newtonsoft.Json;

namespace IXVOTRA.OperatingData
{
    /// <summary>
    /// Operation-data store: records are queued and written by one background writer, one JSON
    /// record a line, into a file a day under DataPath_DB ({yyyyMMdd}.data). Records added before
    /// InitializeAsync wait in the queue; a full queue drops the newest.
    /// </summary>
    public class OperationDataManager
    {
        public static OperationDataManager Entity { get; } = new OperationDataManager();

        readonly BlockingCollection<OperationData> _Queue = new BlockingCollection<OperationData>(10000);
        Task _Writer;

        public Task InitializeAsync()
        {
            lock (_Queue)
                _Writer ??= Task.Factory.StartNew(Write, TaskCreationOptions.LongRunning);
            return Task.CompletedTask;
        }

        public void AddOperationData(OperationData data)
        {
            if (data != null)
                _Queue.TryAdd(data);
        }

        void Write()
        {
            foreach (var first in _Queue.GetConsumingEnumerable())
            {
                try
                {
                    var lines = new List<string> { JsonConvert.SerializeObject(first) };
                    while (lines.Count < 500 && _Queue.TryTake(out var next))
                        lines.Add(JsonConvert.SerializeObject(next));
                    Directory.CreateDirectory(ConfigDefine.DataPath_DB);
                    File.AppendAllLines(Path.Combine(ConfigDefine.DataPath_DB, DateTime.Now.ToString("yyyyMMdd") + ConfigDefine.DataFileSuffix), lines);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
