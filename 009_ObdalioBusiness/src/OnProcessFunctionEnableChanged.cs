/*
 * Callback type that carries the process function and its new enable flag.
 */
namespace Obdalio.Business;

public delegate void OnProcessFunctionEnableChangedHandler(IProcessFunction sender, bool enable);
