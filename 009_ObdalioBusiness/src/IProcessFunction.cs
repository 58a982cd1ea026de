/*
 * Describes one processing step on a measured value. Execute takes an input and an option object
 * and returns a double, and Result and Unit are exposed alongside it. Reset is also available, and
 * an event passes the new flag when Enable changes.
 */
using Obdalio.Business.ProcessFunctions;
using Obdalio.Core;

namespace Obdalio.Business;

public interface IProcessFunction
{
    bool Enable { get; set; }
    TVar TargetVar { get; }
    bool IsExternalUpdateTargetVar { get; }
    double Result { get; }
    Unit Unit { get; }
    double Execute(double inputValue, ProcessFunctionOptionBase option);
    void Reset();
    event OnProcessFunctionEnableChangedHandler OnEnableChanged;
}
