/*
 * Callback type that carries the CppiCommands instance and a telegram, which may be null.
 */
using Obdalio.Protocols.Cppi;

namespace Obdalio.Business;

public delegate void OnCommandExcuteFailedHandler(CppiCommands sender, iCppiTelegram? gram);
