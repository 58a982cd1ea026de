/*
 * Three option classes, one for each extension interface output, and a small type-and-state
 * message. Each option class pairs a chosen OutputMode with the OutputModeList of offered modes
 * and an ExtendInterfaceType. Every SwitchStatus active-state member is followed by a bool enable
 * member, so each state travels with its own flag. OutputModeList starts empty, so a
 * default-constructed option offers no modes, and nothing here checks that OutputMode appears in
 * the list.
 */
using IXVOTRA.Common.Enum;
using Obdalio.Core.Switch;
using IXVOTRA.NngComm.BusinessModel;

// Message models: plain data that travels between the service (017) and its clients (022, 023, 027).
namespace IXVOTRA.NngComm.BusinessModel.ExtensionInterface
{
    public class NngExtendInterfaceCPSOption
    {
        public ExtendInterfaceOutputMode OutputMode { get; set; }
        public List<ExtendInterfaceOutputMode> OutputModeList { get; set; } = new List<ExtendInterfaceOutputMode>();
        public ExtendInterfaceType Type { get; set; }
        public SwitchStatus ManualActiveState { get; set; }
        public bool ManualActiveStateEnable { get; set; }
        public SwitchStatus CPSActiveState { get; set; }
        public bool CPSActiveStateEnable { get; set; }
        public bool CPSAutoCheckEnable { get; set; }
    }
    public class NngExtendInterfaceDOOption
    {
        public ExtendInterfaceOutputMode OutputMode { get; set; }
        public List<ExtendInterfaceOutputMode> OutputModeList { get; set; } = new List<ExtendInterfaceOutputMode>();
        public ExtendInterfaceType Type { get; set; }
        public SwitchStatus ManualActiveState { get; set; }
        public bool ManualActiveStateEnable { get; set; }
        public SwitchStatus StatusModeActiveState { get; set; }
        public bool StatusModeActiveStateEnable { get; set; }
        public bool StatusModeExistVaccumAndSupply { get; set; }
        /// <summary>
        /// Starts empty and holds NngStatusModeSystemStatus entries; among the three option
        /// classes, only this DO option carries such a list.
        /// </summary>
        public List<NngStatusModeSystemStatus> StatusModeSystemStatusList { get; set; } = new List<NngStatusModeSystemStatus>();
    }
    public class NngExtendInterfaceDRVOption
    {
        public ExtendInterfaceOutputMode OutputMode { get; set; }
        public List<ExtendInterfaceOutputMode> OutputModeList { get; set; } = new List<ExtendInterfaceOutputMode>();
        public ExtendInterfaceType Type { get; set; }
        public SwitchStatus ManualActiveState { get; set; }
        public bool ManualActiveStateEnable { get; set; }
        public SwitchStatus RemoteControlActiveState { get; set; }
        public bool RemoteControlStateActiveEnable { get; set; }
        /// <summary>
        /// A single bool sits beside both the vacuum-pump pair and the positive-supply pair below
        /// it, instead of one flag per pair.
        /// </summary>
        public bool ExistVacuumPumpAndPositiveSupply { get; set; }
        public SwitchStatus VacuumPumpActiveState { get; set; }
        public bool VacuumPumpActiveStateEnable { get; set; }
        public SwitchStatus PositiveSupplyActiveState { get; set; }
        public bool PositiveSupplyActiveStateEnable { get; set; }
        public SwitchStatus ReciprocationControlActiveState { get; set; }
        public bool ReciprocationControlStateActiveEnable { get; set; }
    }
    /// <summary>
    /// Lighter than the option classes: it carries a type with two on/off flags and no output mode
    /// or mode list.
    /// </summary>
    public class NngExtendInterfaceType
    {
        public ExtendInterfaceType Type { get; set; }
        public bool IsOn { get; set; }
        public bool IsRemoteMode { get; set; }
    }
}
