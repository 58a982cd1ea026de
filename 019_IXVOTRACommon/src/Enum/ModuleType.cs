/*
 * Classifies modules by kind with explicit spaced values: Unkown 0, Electrical 1, Pressure 10.
 */
namespace IXVOTRA.Common.Enum
{
    public enum ModuleType
    {
        Unkown = 0,
        Electrical = 1,
        Pressure = 10,
        Temperature = 20,
        Humidity = 30,
    }
}
