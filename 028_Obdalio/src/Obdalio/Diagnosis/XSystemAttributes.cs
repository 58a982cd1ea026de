namespace Obdalio.Diagnosis
{
    public enum ExceptionLogLevel
    {
        None,
        User,
        Factory,
        Warn,
        Error,
        // The publish services read Active for the entries the checks raise as Error.
        Active = Error,
    }
    public enum ExceptionLevel
    {
        I,
        II,
        III,
        IV,
        V,
        VI,
        Level1 = I,
        Level2 = II,
        Level3 = III,
        // The most severe level: the controller stops.
        Stop = VI,
    }
}
