/*
 * Callback type that carries the sender and the module's new ModuleStatus.
 */
namespace Obdalio.Business;

public delegate void OnMoudleStatusChangedHandler(object sender, ModuleStatus status);
