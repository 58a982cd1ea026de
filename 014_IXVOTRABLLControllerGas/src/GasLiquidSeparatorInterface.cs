using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.BLL.ExtInterface.Modes;
using Obdalio.Core.Switch;

namespace IXVOTRA.BLL.Controller.Gas
{
    /// <summary>
    /// The CPS output of a gas controller: the gas-liquid separator's drain valve, which the board
    /// drives as its external vent valve (command 604); it reads as open while the board reports a
    /// nonzero opening.
    /// </summary>
    public class GasLiquidSeparatorInterface : DOInterface
    {
        static readonly ManualRunningMode s_NotConnectedRunningMode = new ManualRunningMode(SwitchStatus.Off);

        public GasController Controller { get; private set; }

        public GasLiquidSeparatorInterface(GasController controller) : base(-1, nameof(ExtendInterfaceIOName.CPS), s_NotConnectedRunningMode)
        {
            Controller = controller;
            SetRunningMode(controller?.ControlOption.GasLiquidSeparatorOption.Enable == true ? new GasLiquidSeparatorRunningMode() : s_NotConnectedRunningMode);
        }

        public override bool GetStatus() => Controller != null && Controller.GasBoard.Livedata.ExtVentValveOpenedRatio != 0;

        public override bool SetStatus(bool isOn)
            => Controller != null && Controller.Board.ControlCommands.SetExternalVentValveOpenedRatio(true, isOn ? 1 : 0);
    }
}
