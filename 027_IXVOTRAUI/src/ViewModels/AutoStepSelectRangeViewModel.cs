/*
 * View model with no members of its own; the constructor only runs the WindowViewModelBase
 * constructor.
 */
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
namespace IXVOTRA.UI.ViewModels;

public class AutoStepSelectRangeViewModel : WindowViewModelBase
{
    public AutoStepSelectRangeViewModel() : base()
    {
    }
}
