/*
 * The filter kinds a FilterConfig can select; FirstOrder is the default.
 */
namespace Obdalio.Business.ProcessFunctions;

public enum FilterType
{
    FirstOrder,
    Average,
    VariableFactorFirstOrder,
}
