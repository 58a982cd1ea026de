/*
 * Three ATM setting sources. Module is 0, so it is the default.
 */
namespace IXVOTRA.Common.Enum
{
	public enum NngATMSettingType
	{
		Module,
		Fixed,
		None
	}
}
