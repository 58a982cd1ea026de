namespace Obdalio.Business;

/// <summary>
/// A selectable function of a channel (a measuring range): its range, variables and process functions.
/// </summary>
public interface IFunctionalItem
{
    Guid Id { get; }
    int LogicalId { get; set; }
    TRange Range { get; }
    string RangeText { get; }
    string RangeTextWithoutUnit { get; }
    double LRV { get; }
    double URV { get; }
    int Digits { get; }
    int Decimals { get; }
    ProcessVariableManager VarMgr { get; }
    ProcessFunctionManager FuncMgr { get; }
    bool IsStabled { get; }
    bool IsOverRange { get; }
    IChannel? Channel { get; }
    void InitializeProcessVariableManager();
    void InitializeProcessFunctionManager();
}
