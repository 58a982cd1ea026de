using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// Controlling is 0 here but 1 in BoardPMType, and the other numbers differ too, so the two
    /// enums cannot be cast into each other.
    /// </summary>
    public enum BoardFilterPMType
    {
        Controlling = 0,
        HPM = 1,
        LPM = 2,
        EPM = 3,
        ATM = 4,
        PSPM = 5,
        VSPM = 6,
        Pin = 7,
        Pctl = 8,
        // Used by the project's other parts; appended, so earlier values stay.
        PM_FILTER_POSITION = 9,
    }
}
