using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using Obdalio.Log;

namespace IXVOTRA.BLL.Electrical
{
    /// <summary>
    /// The electrical modules attached to the host. Their links are the setting Electrical_Links of
    /// the manufacturer SystemBoard file, beside the board link: ';'-separated links as the board
    /// link takes them (serial port "NAME[,baud]" or "tcp://host:port"); none set means no module.
    /// The links are opened on the first call, then each module's live data is read every 200 ms.
    /// </summary>
    public class ElectricalManager
    {
        public static ElectricalManager Instance { get; } = new ElectricalManager();

        public const string LinksSettingKey = "Electrical_Links";

        readonly List<Electrical> _Electricals = new List<Electrical>();
        Thread _PollThread;
        bool _Started;

        public List<Electrical> GetElectricals()
        {
            lock (_Electricals)
            {
                if (!_Started)
                    Start();
                return _Electricals.ToList();
            }
        }

        void Start()
        {
            _Started = true;
            var configs = new Dictionary<string, SettingCollections>();
            var file = ConfigManager.GetFilePath(ConfigFileName.SystemBoard, ConfigDefine.ConfigPath_Current_Mfr);
            if (File.Exists(file))
                ConfigManager.LoadFile(file, configs);
            var links = ConfigManager.GetSetting(configs, ConfigFileName.SystemBoard.ToString(), LinksSettingKey)?.Value ?? string.Empty;
            foreach (var link in links.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(o => o.Trim()))
            {
                try
                {
                    var electrical = new Electrical(ControlBoard.CreateCommClient(link), link);
                    if (electrical.Initialize())
                        _Electricals.Add(electrical);
                    else
                        LogHelper.Warn($"Electrical module on {link} does not answer.");
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            }
            if (_Electricals.Count > 0)
            {
                _PollThread = new Thread(Poll) { IsBackground = true, Name = "ElectricalLivedata" };
                _PollThread.Start();
            }
        }

        void Poll()
        {
            while (true)
            {
                foreach (var electrical in GetElectricals())
                    electrical.RefreshLivedata();
                Thread.Sleep(200);
            }
        }
    }
}
