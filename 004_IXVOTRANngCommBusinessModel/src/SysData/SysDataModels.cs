/*
 * Messages for host and system state: product identity for the host, controller, pressure modules
 * and electrical ports; hardware monitor readings; diagnostics and warning-window settings; date,
 * time and formats; display, sound and language; serial, Ethernet and wireless settings; removable
 * disks; and a real-time snapshot of pressures and switch readings. Every class is a bag of
 * settable properties with no validation, so values such as a Month of 13 or a negative Volume
 * pass through unchanged. Lists and nested objects start freshly built, so a default message has
 * empty collections and default-valued parts, while string members start null.
 */
using System.IO.Ports;
using IXVOTRA.Common.Enum;
using Obdalio.Core;
using Obdalio.Core.Switch;

// Message models: plain data that travels between the service (017) and its clients (022, 023, 027).
namespace IXVOTRA.NngComm.BusinessModel.SysData
{
    public class NngCommunicationProtocolList
    {
        /// <summary>
        /// Selected is a plain string, and nothing here ties it to the Name of a ProtocolList
        /// entry.
        /// </summary>
        public string Selected { get; set; }
        public List<ProtocolInfo> ProtocolList { get; set; } = new List<ProtocolInfo>();
        /// <summary>
        /// Nested, so outside code names it as NngCommunicationProtocolList.ProtocolInfo. The
        /// three-argument constructor sets every member, and the parameterless one leaves Name null
        /// and both flags false.
        /// </summary>
        public class ProtocolInfo
        {
            public string Name { get; set; }
            public bool Enable { get; set; }
            public bool IsSupportConfig { get; set; }
            public ProtocolInfo() { }
            public ProtocolInfo(string name, bool enable, bool isSupportConfig) { Name = name; Enable = enable; IsSupportConfig = isSupportConfig; }
        }
    }
    public class NngProductHost
    {
        public string Model { get; set; }
        public string SN { get; set; }
        public string Tag { get; set; }
        public string Name { get; set; }
        public string FactoryName { get; set; }
        public string BoardID { get; set; }
        public string ProductID { get; set; }
        public PressureMedium Medium { get; set; }
        /// <summary>
        /// ManufactureDate and ExfactoryDate are strings, unlike the DateTime members in
        /// NngDateTimeInfo and NngDiagnosis, so their format is whatever the sender writes.
        /// </summary>
        public string ManufactureDate { get; set; }
        public string ExfactoryDate { get; set; }
        public string OSVersion { get; set; }
        public string BiosVersion { get; set; }
        public string ControlPressureRange { get; set; }
        public string FirmwareVersion { get; set; }
    }
    public class NngProductController
    {
        public string SN { get; set; }
        public string HardWareVersion { get; set; }
        public string FirmwareVersion { get; set; }
    }
    public class NngAAEONInfo
    {
        public NngAAEONTemperatures AAEONTemperatures { get; set; } = new NngAAEONTemperatures();
        public NngAAEONVoltages AAEONVoltages { get; set; } = new NngAAEONVoltages();
    }
    /// <summary>Host board temperatures (°C) as the hardware monitor reads them (017 fills, 023 reports).</summary>
    public class NngAAEONTemperatures
    {
        public int CpuCelsius { get; set; }
        public int ChipsetCelsius { get; set; }
        public int SystemCelsius { get; set; }
    }
    /// <summary>Host board voltages (mV) as the hardware monitor reads them.</summary>
    public class NngAAEONVoltages
    {
        public int VCORE_mV { get; set; }
        public int VCC5V_mV { get; set; }
        public int VCC3V_mV { get; set; }
        public int VBAT { get; set; }
        public int V5_mV { get; set; }
        public int VSB5V_mV { get; set; }
        public int V12_mV { get; set; }
        public int VDIMM_mV { get; set; }
        public int VSB3V_mV { get; set; }
    }
    public class NngAuthorizationID
    {
        public bool IsAuthorized { get; set; }
        public string SN { get; set; }
        public string Model { get; set; }
    }
    /// <summary>
    /// AuthorizedDates, Old_AuthorizedDates and AuthorizedList all start empty, and Index is a
    /// plain int; nothing in the class keeps their lengths equal or keeps Index inside any of them.
    /// </summary>
    public class NngAuthorizationInfo
    {
        public bool isNeedPrompt { get; set; }
        public List<DateTime> AuthorizedDates { get; set; } = new List<DateTime>();
        public bool Enabled { get; set; }
        public List<DateTime> Old_AuthorizedDates { get; set; } = new List<DateTime>();
        public List<bool> AuthorizedList { get; set; } = new List<bool>();
        public int minLeftDays { get; set; }
        public int Index { get; set; }
    }
    public class NngBoardFan
    {
        /// <summary>
        /// Ratio is a float with no range enforced, and this flag travels beside it as a separate
        /// member.
        /// </summary>
        public bool IsControlerByHost { get; set; }
        public float Ratio { get; set; }
    }
    public class NngBrightness
    {
        public int BrightValue { get; set; }
    }
    public class NngCloudService
    {
        public bool Enable { get; set; }
        public string GroupName { get; set; }
        public string TenantName { get; set; }
    }
    public class NngCommunicationProtocolInfo
    {
        public string Name { get; set; }
        public string dllPath { get; set; }
    }
    public class NngDateTimeFormat
    {
        public string DateFormat { get; set; }
        public string TimeFormat { get; set; }
        public string DateSeparator { get; set; }
    }
    public class NngDateTimeInfo
    {
        public DateTime DateTimeNow { get; set; }
        public string TimeFormat { get; set; }
    }
    public class NngDiagnosis
    {
        /// <summary>
        /// ExceptionCode and Level are plain ints. ExceptionParams starts as an empty list, so a
        /// diagnosis with no parameters carries an empty list, not null.
        /// </summary>
        public int ExceptionCode { get; set; }
        public List<string> ExceptionParams { get; set; } = new List<string>();
        public TriggerType ExceptionTriggerType { get; set; }
        public int Level { get; set; }
        public DateTime ExceptionDateTime { get; set; }
        public bool ExceptionSpecialFlag { get; set; }
    }
    /// <summary>
    /// Holds the same two warning-window members as NngWarningWindowSetting, so one message
    /// delivers both the list and the display strategy.
    /// </summary>
    public class NngDiagnosisCollections
    {
        public List<NngDiagnosis> DiagnosisList { get; set; } = new List<NngDiagnosis>();
        public WarningWindowStrategy WarningWindowStrategy { get; set; }
        public int DelayCloseWarningSecond { get; set; }
    }
    public class NngDiagnosisTest
    {
        public bool IsOpen { get; set; }
        /// <summary>
        /// TestValues is a byte list that starts empty, and its length is not fixed here.
        /// </summary>
        public List<byte> TestValues { get; set; } = new List<byte>();
    }
    public class NngEthernets
    {
        public List<NngEthernet> Enthernets { get; set; } = new List<NngEthernet>();
    }
    public class NngFirmwareBuildInfo
    {
        public string FirmwareBuildTime { get; set; }
        public string FirmwareCrcCheckCode { get; set; }
    }
    public class NngLanguage
    {
        public string CurrentLanguage { get; set; }
        public bool IsCustom { get; set; }
        public bool IsUpdateUI { get; set; }
    }
    public class NngProductAuthorizationInfo
    {
    }
    public class NngProductElectrical
    {
        public string PortName { get; set; }
        public string SN { get; set; }
        public string FirmwareVersion { get; set; }
        public string HardWareVersion { get; set; }
    }
    public class NngProductInfo
    {
        public NngProductHost Host { get; set; } = new NngProductHost();
        public NngProductController Controller { get; set; } = new NngProductController();
        /// <summary>
        /// Modules and Electricals are lists, so a product with no pressure modules or electrical
        /// ports sends empty lists, while Host and Controller are single nested objects.
        /// </summary>
        public List<NngProductPM> Modules { get; set; } = new List<NngProductPM>();
        public List<NngProductElectrical> Electricals { get; set; } = new List<NngProductElectrical>();
    }
    public class NngProductPM
    {
        public BoardPMType PMType { get; set; }
        public string SN { get; set; }
        public string Version { get; set; }
        public List<NngProductPMRange> Ranges { get; set; } = new List<NngProductPMRange>();
        public string Unit { get; set; }
        public bool IsSupportRangeTransfer { get; set; }
    }
    public class NngProductPMRange
    {
        public string RangeText { get; set; }
        public string Accuracy { get; set; }
    }
    /// <summary>
    /// StopBits and Parity are the System.IO.Ports enums, so their values match the SerialPort
    /// settings directly; BaudRate and DataBits are ints with no check against supported values.
    /// </summary>
    public class NngRS232
    {
        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public StopBits COMStopBits { get; set; }
        public Parity COMParity { get; set; }
    }
    /// <summary>
    /// A flat snapshot in which four groups share one layout under the prefixes IPMH_, IPML_, Baro_
    /// and ExtPM_: a numeric value, an over-range flag, the value and the filtered value as text,
    /// unit text and communication text, unit id, pressure type, digits and decimals. Each switch
    /// value travels with its own Decimals int beside the double, so its display precision is sent
    /// apart from the number.
    /// </summary>
    public class NngRealTimeInfo
    {
        public double Accumulator_MPa { get; set; }
        public bool AccumulatorOverWorkRange { get; set; }
        public double Pin { get; set; }
        public double Pctl { get; set; }
        public double PistonPosition { get; set; }
        public double SwitchOpenValue { get; set; }
        public int SwitchOpenValueDecimals { get; set; }
        public double SwitchCloseValue { get; set; }
        public int SwitchCloseValueDecimals { get; set; }
        public int SwitchingValueType { get; set; }
        public double SwitchActionValue { get; set; }
        public int SwitchActionValueDecimals { get; set; }
        public SwitchStatus SwitchStatus { get; set; }
        public double IPMH_PValue { get; set; }
        public bool IPMH_IsOverRange { get; set; }
        public string IPMH_PValueText { get; set; }
        public string IPMH_FilterPValueText { get; set; }
        public string IPMH_UnitText { get; set; }
        public string IPMH_UnitCommunicationText { get; set; }
        public int IPMH_UnitId { get; set; }
        public PressureType IPMH_PType { get; set; }
        public int IPMH_Digits { get; set; }
        public int IPMH_Decimals { get; set; }
        public double IPML_PValue { get; set; }
        public bool IPML_IsOverRange { get; set; }
        public string IPML_PValueText { get; set; }
        public string IPML_FilterPValueText { get; set; }
        public string IPML_UnitText { get; set; }
        public string IPML_UnitCommunicationText { get; set; }
        public int IPML_UnitId { get; set; }
        public PressureType IPML_PType { get; set; }
        public int IPML_Digits { get; set; }
        public int IPML_Decimals { get; set; }
        public double Baro_PValue { get; set; }
        public bool Baro_IsOverRange { get; set; }
        public string Baro_PValueText { get; set; }
        public string Baro_FilterPValueText { get; set; }
        public string Baro_UnitText { get; set; }
        public string Baro_UnitCommunicationText { get; set; }
        public int Baro_UnitId { get; set; }
        public PressureType Baro_PType { get; set; }
        public int Baro_Digits { get; set; }
        public int Baro_Decimals { get; set; }
        public double ExtPM_PValue { get; set; }
        public bool ExtPM_IsOverRange { get; set; }
        public string ExtPM_PValueText { get; set; }
        public string ExtPM_FilterPValueText { get; set; }
        public string ExtPM_UnitText { get; set; }
        public string ExtPM_UnitCommunicationText { get; set; }
        public int ExtPM_UnitId { get; set; }
        public PressureType ExtPM_Ptype { get; set; }
        public int ExtPM_Digits { get; set; }
        public int ExtPM_Decimals { get; set; }
        public double S1 { get; set; }
        public string S1ValueText { get; set; }
        /// <summary>
        /// SupplySourceState and VacuumSourceState are nullable, so a snapshot can carry no value
        /// for them, while every other member holds at least its default; the supply state is an
        /// enum and the vacuum state is a bare int.
        /// </summary>
        public PressureSourceState? SupplySourceState { get; set; }
        public double S2 { get; set; }
        public string S2ValueText { get; set; }
        public int? VacuumSourceState { get; set; }
    }
    public class NngScreenState
    {
        public bool IsUpdateUI { get; set; }
        public bool IsHomeScreen { get; set; }
        public bool IsScreenLocked { get; set; }
    }
    public class NngSetEthernet
    {
        public string AdapterName { get; set; }
        /// <summary>
        /// IsSelectedDHCP sits beside the static IPAddress, SubnetMask and Gateway strings, and
        /// nothing here clears those strings when DHCP is selected.
        /// </summary>
        public bool IsSelectedDHCP { get; set; }
        public string IPAddress { get; set; }
        public string SubnetMask { get; set; }
        public string Gateway { get; set; }
    }
    public class NngSetWLANTurnOnOff
    {
        public string AdapterGuid { get; set; }
        public bool Enable { get; set; }
    }
    public class NngStatisticsInfo
    {
        public double MaxValue { get; set; }
        public double MinValue { get; set; }
        public double AverageValue { get; set; }
        /// <summary>
        /// PeakToPeak is its own member beside MaxValue and MinValue, so nothing here makes it
        /// equal MaxValue minus MinValue; a Max of 5 and a Min of 2 may arrive with any PeakToPeak.
        /// </summary>
        public double ChangeRate { get; set; }
        public double PeakToPeak { get; set; }
    }
    public class NngSystemDate
    {
        /// <summary>
        /// Year, Month and Day are separate ints rather than a DateTime, so an impossible date such
        /// as Month 2, Day 31 can be represented.
        /// </summary>
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
    }
    public class NngSystemDateChange
    {
        /// <summary>
        /// Both dates start as fresh NngSystemDate instances whose fields are all 0, so a default
        /// change message holds 0/0/0 on each side.
        /// </summary>
        public NngSystemDate OldSystemDate { get; set; } = new NngSystemDate();
        public NngSystemDate NewSystemDate { get; set; } = new NngSystemDate();
    }
    public class NngSystemTime
    {
        public int Hour { get; set; }
        public int Minute { get; set; }
        public int Second { get; set; }
    }
    public class NngUDisks
    {
        public List<string> UDisks { get; set; } = new List<string>();
    }
    public class NngUDisksDelete
    {
        public string PNPDeviceID { get; set; }
    }
    public class NngUDisksInserted
    {
        /// <summary>
        /// DiskRoot is a list, so one insertion message can name several roots under a single
        /// PNPDeviceID; the delete message carries only the id.
        /// </summary>
        public List<string> DiskRoot { get; set; } = new List<string>();
        public string PNPDeviceID { get; set; }
    }
    public class NngVolumeInfo
    {
        public int Volume { get; set; }
        public bool TouchToneEnable { get; set; }
        public bool PromptToneEnable { get; set; }
        public bool OverrangeToneEnable { get; set; }
        public bool PressureSwitchToneEnable { get; set; }
    }
    public class NngWarningWindowSetting
    {
        public WarningWindowStrategy WarningWindowStrategy { get; set; }
        public int DelayCloseWarningSecond { get; set; }
    }
    public class NngWifi
    {
        public string WlanInterfaceGuid { get; set; }
        public bool WlanIsTurnOn { get; set; }
        public bool IsConnected { get; set; }
        public string ConnectedSsid { get; set; }
        /// <summary>
        /// SignalStrength is a uint, so it cannot be negative. Ethernet starts as a fresh
        /// NngEthernet, which gives the wireless adapter the same address layout as a wired one.
        /// </summary>
        public uint SignalStrength { get; set; }
        public NngEthernet Ethernet { get; set; } = new NngEthernet();
    }
    public class NngWifiConnect
    {
        public string Name { get; set; }
        public string Password { get; set; }
    }
    public class NngWlanPoint
    {
        public uint SignalStrength { get; set; }
        public string Ssid { get; set; }
        public bool IsConnecting { get; set; }
        public bool HasProfile { get; set; }
        public bool IsPasswordRequired { get; set; }
    }
    public class NngWlanPoints
    {
        public List<NngWlanPoint> WlanPoints { get; set; } = new List<NngWlanPoint>();
    }
    /// <summary>
    /// State of one network adapter as the service publishes it (NngSetEthernet is the request).
    /// </summary>
    public class NngEthernet
    {
        public string AdapterName { get; set; }
        public bool IPEnabled { get; set; }
        public bool DhcpEnabled { get; set; }
        /// <summary>
        /// Two address sets travel side by side: IpAddress, SubnetMask and Gateway, and the
        /// Dhcp-prefixed trio below. Nothing here blanks either set when DhcpEnabled changes.
        /// </summary>
        public string IpAddress { get; set; }
        public string SubnetMask { get; set; }
        public string Gateway { get; set; }
        public string DhcpIpAddress { get; set; }
        public string DhcpSubnetMask { get; set; }
        public string DhcpGateway { get; set; }
    }
}
