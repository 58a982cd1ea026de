/*
 * Display theme with explicit values: None 0, Dark 1, Light 2.
 */
namespace IXVOTRA.Common.Enum
{
    public enum ThemeType
    {
        None = 0,
        Dark = 1,
        Light = 2
    }
}
