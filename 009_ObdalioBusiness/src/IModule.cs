/*
 * Describes an instrument module: its identity, versions, status, online state, channels and
 * communication parameters. It also has lifecycle calls that report success as a bool, and an
 * event raised when the status changes.
 */
using Obdalio.Core;

namespace Obdalio.Business;

public interface IModule
{
    string Id { get; }
    string Name { get; }
    string Model { get; }
    string SN { get; }
    ModuleCategory ModuleCategory { get; }
    bool IsInnerModule { get; }
    XVersion SWVersion { get; }
    XVersion HWVersion { get; }
    ModuleStatus ModuleStatus { get; }
    bool IsOnline { get; }
    IChannel[] Channels { get; }
    IModuleCommParams CommParams { get; }
    BusinessSounds Sounds { get; set; }
    event OnMoudleStatusChangedHandler OnMoudleStatusChanged;
    bool Initialize();
    bool UnInitialize();
    bool PowerOn();
    bool PowerOff();
}
