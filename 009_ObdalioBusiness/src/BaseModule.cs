/*
 * Base class for a hardware module: identity data, versions, channels, command and communication
 * objects, and its own AsyncCommandManager. Changing ModuleStatus raises OnMoudleStatusChanged
 * only when the value actually changes. SetModuleStatus resets every channel whenever the status
 * it is given leaves the module offline. The lifecycle methods report success without doing
 * anything unless a subclass overrides them.
 */
using Obdalio.Core;

namespace Obdalio.Business
{
    public abstract class BaseModule : IModule
    {
        public event OnMoudleStatusChangedHandler? OnMoudleStatusChanged = null;

        public string Id { get; protected set; }
        public string Name { get; protected set; }
        public string Model { get; protected set; }
        /// <summary>
        /// SN, such as HBW99100001
        /// </summary>
        public string SN { get; protected set; }
        public ModuleCategory ModuleCategory { get; private set; }
        /// <summary>
        /// inner module can not ejected
        /// </summary>
        public virtual bool IsInnerModule { get; private set; }
        public XVersion SWVersion { get; protected set; }
        public XVersion HWVersion { get; protected set; }

        /// <summary>
        /// The status starts as Offline, so setting Offline first raises no event, while setting
        /// Online first does.
        /// </summary>
        private ModuleStatus _ModuleStatus = ModuleStatus.Offline;

        public ModuleStatus ModuleStatus
        {
            get => _ModuleStatus;
            protected set
            {
                if (_ModuleStatus != value)
                {
                    _ModuleStatus = value;
                    TriggerMoudleStatusChangedEvent(_ModuleStatus);
                }
            }
        }

        public virtual bool IsOnline { get => ModuleStatus == ModuleStatus.Online; }
        public virtual bool IsOffline { get => ModuleStatus == ModuleStatus.Offline; }

        private IChannel[] _Channels = new IChannel[0];

        public IChannel[] Channels { get => _Channels; protected set => _Channels = value; }
        public IChannel this[int index]
        {
            get
            {
                // Indexes are clamped rather than rejected: -1 reads channel 0, and 10 on a
                // four-channel module reads channel 3.
                if (index < 0) index = 0;
                else if (index >= Channels.Length) index = Channels.Length - 1;
                return Channels[index];
            }
        }
        public IModuleCommands Commands { get; protected set; }
        public IModuleCommParams CommParams { get; protected set; }
        public AsyncCommandManager AsyncCommandMgr { get; protected set; }
        public BaseModule(string name, string model, string sn, ModuleCategory category, bool isInnerModule = false)
        {
            Name = name;
            Model = model;
            SN = sn;
            ModuleCategory = category;
            IsInnerModule = isInnerModule;
            Id = string.Empty;
            SWVersion = new XVersion();
            HWVersion = new XVersion();
            // Each module gets its own queue, so commands of different modules never replace one
            // another by name.
            AsyncCommandMgr = new AsyncCommandManager();
        }

        public void SetModuleStatus(ModuleStatus status)
        {
            ModuleStatus = status;
            // The reset runs on every call that sets Offline, even when the module was already
            // offline and no event fired. Null entries in Channels are skipped.
            if (IsOffline)
            {
                foreach (var ch in Channels)
                {
                    if (ch != null) ch.Reset();
                }
            }
        }

        public virtual bool Initialize()
        {
            return true;
        }

        public virtual bool UnInitialize()
        {
            return true;
        }

        public virtual bool PowerOn()
        {
            return true;
        }

        public virtual bool PowerOff()
        {
            return true;
        }

        public virtual BusinessSounds? Sounds { get; set; }

        public void TriggerMoudleStatusChangedEvent(ModuleStatus status)
        {
            OnMoudleStatusChanged?.Invoke(this, status);
        }
    }
}
