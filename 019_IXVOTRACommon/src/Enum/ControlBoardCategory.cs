namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// Unkown is 0, the default of an unset category.
    /// </summary>
    public enum ControlBoardCategory
    {
        Unkown,
        IXVOTRA_HP,
        IXVOTRA_MP,
        IXVOTRA_DP,
        IXVOTRA_LP,
        IXVOTRA_HPL,
        IXVOTRA_BP,
        IXVOTRA_HHP,
        IXVOTRA_IDP,
        // Used by the project's other parts; appended, so earlier values stay.
        BAC,
        CP,
        EmptyGaugeStandard,
        GC1000,
        Gas,
        Gas3000Seconds,
        GasPreassure,
        Gas_K211,
        METEOROLOGY,
        OBV2,
        Simple_RACK,
        VA,
        VB,
        Vacuum,
        TDMS_City,
        // Other spellings used as case labels (see CommonAliases.cs for the rest).
        HP = IXVOTRA_HP,
        MP = IXVOTRA_MP,
        DP = IXVOTRA_DP,
        LP = IXVOTRA_LP,
        HPL = IXVOTRA_HPL,
        BP = IXVOTRA_BP,
        HHP = IXVOTRA_HHP,
        IDP = IXVOTRA_IDP,
    }
}
