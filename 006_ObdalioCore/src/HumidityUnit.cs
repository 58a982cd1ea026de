/*
 * Declares the one relative-humidity unit, id 301, which is its own base unit.
 */
namespace Obdalio.Core
{
	/// <summary>
	/// Relative humidity in percent.
	/// </summary>
	public class HumidityUnit : Unit
	{
		public static readonly HumidityUnit RH = new HumidityUnit(301, "%RH");

		public static HumidityUnit[] Collection => new[] { RH };

		private HumidityUnit(short id, string name) : base(id, name) { }

		/// <summary>
		/// Both directions are the identity.
		/// </summary>
		internal override double ToBase(double value) => value;
		internal override double FromBase(double value) => value;
	}
}
