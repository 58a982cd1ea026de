namespace Obdalio.Core.Switch
{
	/// <summary>Other spellings (ON, TurnOn) are in CoreAliases.cs.</summary>
	public enum SwitchStatus
	{
		None = -1,
		Off = 0,
		On = 1,
	}

	/// <summary>Sent as its number (SCPI and the UI request), so values stay.</summary>
	public enum SwitchCategory
	{
		Null = 0,
		PNP = 1,
		NPN = 2,
		LowSwitch = 3,
		HighSwitch = 4,
		DualSwitch = 5,
	}

	public enum SwitchActionTypeByValue
	{
		High = 0,
		Low = 1,
	}

	public enum SwitchingValueType
	{
		Pressure = 0,
	}
}
