/*
 * Four operation data kinds. Liquid is 0 and so the default value.
 */
namespace IXVOTRA.Common.Enum
{
    public enum OperationDataType
    {
        Liquid,
        Gas,
        Commad,
        Diagnosis,
    }
}
