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
		Custom
	}
}
