using Framework;
using MaterialDesignThemesBase;

namespace IXVOTRA.UI.Views
{
    /// <summary>Range keyboard of the pressure switch test; UnitId is the unit the range is in.</summary>
    public class SwitchRangeKeyboard : DigitalKeyboard
    {
        public int UnitId { get; }

        public SwitchRangeKeyboard(string title, KeyboardUnitRange unitRange, ValueRangeType range, int unitId, string unitName, bool allowNegative, int decimals)
            : base(title, unitRange, range, decimals, allowNegative, true)
        {
            UnitId = unitId;
            unitRange.Symbol = unitName;
        }
    }
}
