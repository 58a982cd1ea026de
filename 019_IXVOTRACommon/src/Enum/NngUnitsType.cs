/*
 * Picks between the SI and BI unit systems. SI is 0, the default.
 */
namespace IXVOTRA.Common.Enum
{
	public enum NngUnitsType
	{
		SI,
		BI
	}
}
