namespace IXVOTRA.BLL.Controller.Enums
{
	/// <summary>
	/// AutoZeroStatus
	/// </summary>
	public enum AutoZeroStatus
	{
		/// <summary>
		/// Auto-zero progress runs from None through Doing to Done.
		/// </summary>
		None = 0,
		Doing = 1,
		Done = 2,
	}
}
