/*
 * Callback type that carries the service and whether it is now running.
 */
namespace Obdalio.Business;

public delegate void OnServiceStatusChangedHandler(IModuleDirectConnectionService service, bool isRunning);
