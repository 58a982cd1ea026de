/*
 * A service tied to one module and port. Start takes an onServiceStopped callback that receives
 * the service, plus an optional interval in milliseconds that defaults to -1.
 */
using System;

namespace Obdalio.Business;

public interface IModuleDirectConnectionService
{
    IModule Module { get; }
    string PortName { get; }
    bool IsRunning { get; }
    bool IsHardResourceMissed { get; }
    bool Start(Action<IModuleDirectConnectionService> onServiceStopped, int intervalMillseconds = -1);
    bool Stop();
    bool HardResourceMissed();
}
