namespace Obdalio.Business;

/// <summary>
/// Values are explicit and spaced apart.
/// </summary>
public enum ModuleStatus
{
    None = -1,
    Offline = 0,
    Polling = 1,
    Connecting = 10,
    Online = 20,
    // Names of the direct-connection service (008); Unavailable is a state of its own.
    Scanning = Polling,
    Trying = Connecting,
    Running = Online,
    Unavailable = 30,
}
