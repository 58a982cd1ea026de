/*
 * Window view model that adds no state or behavior to its base class.
 */
using IXVOTRA.UI.MasterStyle;

namespace IXVOTRA.UI.ViewModels.Backup
{
    public class AutoStepSelectRangeViewModel : WindowViewModelBase
    {
        public AutoStepSelectRangeViewModel()
        {
        }
    }
}
