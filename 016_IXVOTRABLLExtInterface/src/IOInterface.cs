using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.ExtInterface.Modes;
using IXVOTRA.Common.Enum;
using Obdalio.Core.Switch;
using Obdalio.Platform.Aaeon;

namespace IXVOTRA.BLL.ExtInterface
{
    /// <summary>Names of the extension interface outputs.</summary>
    public enum ExtendInterfaceIOName
    {
        CPS,
        DRV1,
        DRV2,
        DO1,
        DO2,
        DO3,
    }

    /// <summary>
    /// One line of the extension interface. The base drives the host board's digital output Pin (a negative
    /// pin has no host line) and keeps the level written.
    /// </summary>
    public abstract class IOInterface
    {
        bool _Level;

        public int Pin { get; }
        public string Name { get; }
        public bool IsOn => GetStatus();

        protected IOInterface(int pin, string name)
        {
            Pin = pin;
            Name = name;
        }

        public virtual bool GetStatus() => _Level;

        public virtual bool SetStatus(bool isOn)
        {
            if (Pin >= 0 && !Dio.SetOutput(Pin, isOn))
                return false;
            _Level = isOn;
            return true;
        }
    }

    /// <summary>
    /// A digital output run by a running mode: fixed-level modes set the output when chosen, the others
    /// decide it from the controller state each time the service executes the output.
    /// </summary>
    public class DOInterface : IOInterface
    {
        public BaseRunningMode RunningMode { get; private set; }

        /// <summary>True while the running mode decides the output from the controller state.</summary>
        public bool IsAutoExecute => RunningMode?.IsAutoExecute ?? false;

        public DOInterface(int pin, string name, BaseRunningMode runningMode) : base(pin, name)
        {
            SetRunningMode(runningMode);
        }

        public virtual bool SetRunningMode(BaseRunningMode runningMode)
        {
            if (runningMode == null)
                return false;
            RunningMode = runningMode;
            if (!runningMode.IsAutoExecute && runningMode.SwitchStatus != SwitchStatus.None)
                SetStatus(runningMode.IsOn);
            return true;
        }

        /// <summary>Sets the output to what the running mode asks for; an Off switch status inverts it.</summary>
        public virtual void Execute(BaseController controller)
        {
            if (!IsAutoExecute)
                return;
            bool on = RunningMode.IsActive(controller) != (RunningMode.SwitchStatus == SwitchStatus.Off);
            if (on != IsOn)
                SetStatus(on);
        }
    }
}
