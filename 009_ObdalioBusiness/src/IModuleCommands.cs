/*
 * Reads a module's serial number and firmware and hardware versions; each call returns success as
 * a bool and the value in an out parameter.
 */
using Obdalio.Core;

namespace Obdalio.Business;

public interface IModuleCommands
{
    bool GetSerialNumber(out string sn);
    bool GetFirmwareVersion(out XVersion v);
    bool GetHardwareVersion(out XVersion v);
}
