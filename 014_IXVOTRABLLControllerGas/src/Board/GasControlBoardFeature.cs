using IXVOTRA.BLL.Controller.Board;
using Obdalio.Core;

namespace IXVOTRA.BLL.Controller.Gas.Board
{
    /// <summary>
    /// Features of the gas board. The hardware version (CPPI 242) reads "{board}[-E][-P] V{major}.{minor}":
    /// an "E" part marks the electronic pressure regulator, a "P" part the pump assembly.
    /// </summary>
    public class GasControlBoardFeature : ControlBoardFeature
    {
        public GasControlBoardFeature() : this(XVersion.Default, XHardwareVersion.Default)
        {
        }

        public GasControlBoardFeature(XVersion firmwareVersion, XHardwareVersion hardwareVersion)
            : base(firmwareVersion, hardwareVersion)
        {
            var parts = (hardwareVersion?.Category ?? string.Empty).Split('-');
            HardwareInfo = new GasBoardHardwareInfo(hardwareVersion?.Major ?? 0, parts.Contains("E"), parts.Contains("P"));
        }

        public GasBoardHardwareInfo HardwareInfo { get; }

        public bool IsPumpAssemblySupport => HardwareInfo.HasPumpAssembly;
    }

    public class GasBoardHardwareInfo
    {
        public GasBoardHardwareInfo(int major, bool hasElecPressureRugulator, bool hasPumpAssembly)
        {
            Major = major;
            HasElecPressureRugulator = hasElecPressureRugulator;
            HasPumpAssembly = hasPumpAssembly;
        }

        public int Major { get; }
        public bool HasElecPressureRugulator { get; }
        public bool HasPumpAssembly { get; }
    }
}
