using Obdalio.Business.Methods;

namespace Obdalio.Business;

/// <summary>
/// A channel of a module: its functional items, the selected one's range, variables and functions, and
/// the extend methods (zero, reading rate ...) the module registers on it.
/// </summary>
public interface IChannel
{
    Guid Id { get; }
    string Name { get; }
    ChannelType ChannelType { get; }
    SignalCategory Signal { get; }
    IModule Module { get; }
    IFunctionalItem[] FunctionalItems { get; }
    IFunctionalItem SelectedFunctionalItem { get; }
    TRange Range { get; }
    ProcessVariableManager VarMgr { get; }
    ProcessFunctionManager FuncMgr { get; }
    ExtendMethodManager MethodMgr { get; }
    bool IsStabled { get; }
    bool IsOverRange { get; }
    void Reset();
}
