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
        IXVOTRA_IDP
    }
}
