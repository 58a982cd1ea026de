/*
 * Backs a hint window that has no state or commands of its own.
 */
using IXVOTRA.UI.MasterStyle;

namespace IXVOTRA.UI.ViewModels
{

    public class AccumulatorInflationHintViewModel : WindowViewModelBase
    {
        public AccumulatorInflationHintViewModel()
        {

        }
    }
}
