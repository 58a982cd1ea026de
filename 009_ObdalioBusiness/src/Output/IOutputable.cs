/*
 * Describes a value output toward a target: the current and target values as numbers and text,
 * their unit, target stability and auto-source state. It also has calls to start output, with or
 * without an option, stop it and reset it.
 */
using Obdalio.Core;

namespace Obdalio.Business.Output;

public interface IOutputable
{
    bool IsAutoSource { get; }
    double Value { get; }
    string ValueText { get; }
    Unit Unit { get; }
    string UnitText { get; }
    double TargetValue { get; }
    string TargetValueText { get; }
    bool IsTargetStabled { get; }
    bool StartOuput(Unit targetUnit, double targetValue);
    bool StartOutput(Unit targetUnit, double targetValue, OutputOption option);
    bool StopOutput();
    bool ResetOutput();
}
