namespace Obdalio.Core
{
	/// <summary>
	/// Pressure type. The values go over the wire as bytes (PressureTypeConverter: G=0, A=1, D=2, S=3) and the
	/// names are sent and stored as text, so each value has one member; other spellings are in CoreAliases.cs.
	/// </summary>
	public enum PressureType
	{
		Unknown = -1,
		G = 0,
		A = 1,
		D = 2,
		S = 3,
	}

	public class PressureTypeDict
	{
		public PressureTypeDict(PressureType type, string name, string value)
		{
			Type = type;
			Name = name;
			Value = value;
		}

		public PressureType Type { get; }
		public string Name { get; }
		public string Value { get; }
	}
}
