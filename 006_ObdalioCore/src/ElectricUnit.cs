namespace Obdalio.Core
{
	/// <summary>
	/// Electric units: voltage (V) and current (mA) are different quantities, so each converts only to itself.
	/// </summary>
	public class ElectricUnit : Unit
	{
		public static readonly ElectricUnit V = new ElectricUnit(401, "V");
		public static readonly ElectricUnit mA = new ElectricUnit(402, "mA");

		public static ElectricUnit[] Collection => new[] { V, mA };

		private ElectricUnit(short id, string name) : base(id, name) { }

		internal override bool IsSameQuantity(Unit other) => other == this;
		internal override double ToBase(double value) => value;
		internal override double FromBase(double value) => value;
	}
}
