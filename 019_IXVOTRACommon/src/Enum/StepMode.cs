namespace IXVOTRA.Common.Enum
{
	/// <summary>
	/// Point is the default value (0); Custom works with the custom step point commands.
	/// </summary>
	public enum StepMode
	{
		Point,
		Percent,
		Value,
		Custom,
		// Other spellings used as case labels (see CommonAliases.cs for the rest).
		PointCount = Point,
		PercentValue = Percent,
		StepValue = Value,
		CustomArray = Custom,
		// 027 (UI) spellings used as case labels.
		StepPoint = Point,
		Percentage = Percent,
		EngineeringUnit = Value,
	}
}
