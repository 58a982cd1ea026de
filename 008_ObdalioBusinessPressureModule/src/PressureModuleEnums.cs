namespace Obdalio.Business.PressureModule
{
    /// <summary>
    /// Module model, from the category of its firmware version ("DPS-EX 1.2.3" gives DPS_EX).
    /// </summary>
    public enum TelveriaPressureModelCategory
    {
        Unkown,
        CDP,
        DPS,
        DPS_EX,
        PMK,
        DPG,
    }

    /// <summary>
    /// Reading mode of W:MTYPE, sent as its number.
    /// </summary>
    public enum PMReadingRateMode
    {
        Ordinary = 0,
    }

    /// <summary>
    /// Calibration dates a module keeps: none, one, or one for each role.
    /// </summary>
    public enum PressureModuleCalDateSupportType
    {
        None,
        OnlyOne,
        Both,
    }
}
