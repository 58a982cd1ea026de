/*
 * Holds one live capability reading for the liquid controller: a single float, documented as
 * ranging from 0 to 1.0, read and written through a property that does no range check.
 */
using IXVOTRA.BLL.Controller.Board;
using Obdalio.Core;
using Obdalio.Business.Config;
using Obdalio.Business;

namespace IXVOTRA.BLL.Controller.Liquid
{
     public struct ControllerLiveFeatures
    {
        float _InternalPumpVacuumAbilityPercent;      //内置真空泵真空能力（0~1.0）

        public float InternalPumpVacuumAbilityPercent
        {
            get { return _InternalPumpVacuumAbilityPercent; }
            set { _InternalPumpVacuumAbilityPercent = value; }
        }
    }
}
