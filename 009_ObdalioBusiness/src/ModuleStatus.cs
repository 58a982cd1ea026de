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
}
