/*
 * Defines per-second and per-minute rate units, converted through 1/s for Unit.Convert.
 */
namespace Obdalio.Core
{
	/// <summary>
	/// Rate unit (per time), converted through per second.
	/// </summary>
	public class RateUnit : Unit
	{
		public static readonly RateUnit _1_s = new RateUnit(201, "1/s", 1);
		public static readonly RateUnit _1_min = new RateUnit(202, "1/min", 60);

		public static RateUnit[] Collection => new[] { _1_s, _1_min };

		private readonly double _Seconds;

		private RateUnit(short id, string name, double seconds) : base(id, name)
		{
			_Seconds = seconds;
		}

		/// <summary>
		/// _Seconds is the unit's time span in seconds: 120 per minute gives 120 / 60 = 2 per
		/// second, and FromBase multiplies back.
		/// </summary>
		internal override double ToBase(double value) => value / _Seconds;
		internal override double FromBase(double value) => value * _Seconds;
	}
}
