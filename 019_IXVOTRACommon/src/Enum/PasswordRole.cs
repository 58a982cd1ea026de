/*
 * User is 0 here but 1 in NngCalibrationRole, so casting between the two swaps User and
 * Manufacturer.
 */
namespace IXVOTRA.Common.Enum
{
	public enum PasswordRole
	{
        User,
        Manufacturer, 
        Engineer,
    }
}
