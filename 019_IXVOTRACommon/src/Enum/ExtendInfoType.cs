namespace IXVOTRA.Common.Enum
{
    public enum ExtendInfoType
    {
        /// <summary>
        /// Numbering starts at 1, so a default value of 0 matches no member.
        /// </summary>
        MaxValue = 1,
        MinValue = 2,
        Average = 3,
        ChangeRate = 4,
        PeakToPeak = 5,
        Pin = 6,
        Pctl = 7,
        PistonPosition = 8,
        Int = 9,
        IPMH = 10,
        IPML = 11,
        Ext = 12,
        Baro = 13,
        S1 = 14,
        S2 = 15,
        Accumulator = 16,
        Switch = 17,
        ElectricalA = 18,
        // Used by the project's other parts; appended, so earlier values stay.
        SP = 19,
        Pout = 20,
        VP = 21,
        // 027 (UI) names with no counterpart here: values of their own.
        Ac = 22,
    }
}
