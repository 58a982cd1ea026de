namespace IXVOTRA.Common.Enum
{
	/// <summary>
	/// Order differs from PasswordRole, so the two cannot be cast into each other by number.
	/// </summary>
	public enum NngCalibrationRole
	{
		Manufacturer,
		User,
		Engineer,
		// Used by the project's other parts; appended, so earlier values stay.
		Admin,
		Calibration,
		Controller,
		StandardInstrument,
		memory,
		// 027 (UI) spellings used as case labels.
		Maintainer = Engineer,
		Developer = Manufacturer,
	}
}
