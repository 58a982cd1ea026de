namespace Obdalio.Core
{
	/// <summary>
	/// Who a calibration belongs to; sent to the boards as a byte, so values stay. Other spellings are in CoreAliases.cs.
	/// </summary>
	public enum CalibrationRole
	{
		Manufacturer = 0,
		User = 1,
		HostController = 2,
		AutoMultipoint = 3,
		Verification = 4,
		Calibration = 5,
	}
}
