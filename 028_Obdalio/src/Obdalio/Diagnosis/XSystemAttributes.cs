namespace Obdalio.Diagnosis
{
    public enum ExceptionLogLevel
    {
        None,
        User,
        Factory,
    }
    public enum ExceptionLevel
    {
        I,
        II,
        III,
        IV,
        V,
        VI
    }
}
