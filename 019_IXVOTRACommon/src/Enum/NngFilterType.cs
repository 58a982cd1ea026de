namespace IXVOTRA.Common.Enum
{
	/// <summary>
	/// FirstOrder is the default value (0).
	/// </summary>
	public enum NngFilterType
	{
		FirstOrder,
		Average,
		// Used by the project's other parts; appended, so earlier values stay.
		GenericFilter,
	}
}
