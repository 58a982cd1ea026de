# PACE 6000 command set of the remote host: PaceSCPIInstruction runs this file (again whenever it
# changes) and calls Initialize with its SCPI processor. Replies are formatted by the instruction
# (":SENS:PRES 1.000"); the controller is reached through the client library.
import clr
clr.AddReference("Obdalio.Protocols")
clr.AddReference("IXVOTRA.NngClient")
clr.AddReference("IXVOTRA.Remote.Instruction.PACE6000")
from Obdalio.Protocols.Scpi import CommandResponse, CommandError, ExecutionError
from IXVOTRA.NngClient.API import ControllerAPI
from IXVOTRA.NngClient.API.Module import ModuleAPI
from IXVOTRA.Remote.Instruction.PACE6000 import PaceUnitList

# PACE unit texts whose controller unit is named otherwise; the rest match ignoring case.
UNIT_NAMES = {"MMH2O_4": "mmH2O", "INH2O_4": "inH2O", "KG/CM2": "kgf/cm2"}

def controller_name(pace):
    return UNIT_NAMES.get(pace.upper(), pace).lower()

def get_pressure(request):
    live = ControllerAPI.GetNngLiveData()
    return CommandResponse("%.*f" % (live.Decimals, live.Value))

def get_setpoint(request):
    live = ControllerAPI.GetNngLiveData()
    return CommandResponse("%.*f" % (live.Decimals, live.TargetValue))

def set_setpoint(request):
    params = request.ParameterInfo.Params
    if len(params) != 1:
        return CommandResponse(CommandError.MissingParameter)
    try:
        value = float(params[0])
    except ValueError:
        return CommandResponse(ExecutionError.DataOutOfRange)
    target = ControllerAPI.GetTargetInfo()
    if target is None:
        return CommandResponse(ExecutionError.HardwareError)
    ok = ControllerAPI.SetTarget(value, target.UnitId, target.PType, False).IsSuccess
    return CommandResponse.Success if ok else CommandResponse(ExecutionError.HardwareError)

def get_unit(request):
    name = (ControllerAPI.GetNngLiveData().UnitCommunicationText or "").lower()
    for unit in PaceUnitList.PRESSURE_UNITS:
        if controller_name(unit.Item2) == name:
            return CommandResponse(unit.Item2)
    return CommandResponse(ExecutionError.ExecutionError)

def set_unit(request):
    params = request.ParameterInfo.Params
    if len(params) != 1:
        return CommandResponse(CommandError.MissingParameter)
    for unit in ModuleAPI.GetCurrentRangeUnits().Units:
        if unit.CommunicationName.lower() == controller_name(params[0]):
            ok = ModuleAPI.SetCurrentRangeUnit(unit.Id)
            return CommandResponse.Success if ok else CommandResponse(ExecutionError.HardwareError)
    return CommandResponse(ExecutionError.DataOutOfRange)

def Initialize(scpi):
    scpi.Commands.AddCommand("SENSe:PRESsure?", get_pressure)
    scpi.Commands.AddCommand("SOURce:PRESsure?", get_setpoint)
    scpi.Commands.AddCommand("SOURce:PRESsure <Value>", set_setpoint)
    scpi.Commands.AddCommand("UNIT:PRESsure?", get_unit)
    scpi.Commands.AddCommand("UNIT:PRESsure <Unit>", set_unit)
