/*
 * Defines °C, °F and K, each with a zero point and a degree size in °C, so Unit.Convert maps any
 * pair through °C.
 */
namespace Obdalio.Core
{
	/// <summary>
	/// Temperature unit, converted through °C: °C = (value - zero) * degree.
	/// </summary>
	public class TemperatureUnit : Unit
	{
		public static readonly TemperatureUnit C = new TemperatureUnit(101, "°C", 0, 1);
		/// <summary>
		/// °F: zero at 32, and one degree is 5/9 °C.
		/// </summary>
		public static readonly TemperatureUnit F = new TemperatureUnit(102, "°F", 32, 5.0 / 9.0);
		/// <summary>
		/// K shares the Celsius degree: 273.15 K gives (273.15 - 273.15) * 1 = 0 °C.
		/// </summary>
		public static readonly TemperatureUnit K = new TemperatureUnit(103, "K", 273.15, 1);

		public static TemperatureUnit[] Collection => new[] { C, F, K };

		private readonly double _Zero;
		private readonly double _DegreeInCelsius;

		private TemperatureUnit(short id, string name, double zero, double degreeInCelsius) : base(id, name)
		{
			_Zero = zero;
			_DegreeInCelsius = degreeInCelsius;
		}

		/// <summary>
		/// 212 °F gives (212 - 32) * 5/9 = 100 °C.
		/// </summary>
		public static double ConvertToCelsius(double value, TemperatureUnit unit) => (value - unit._Zero) * unit._DegreeInCelsius;
		/// <summary>
		/// The inverse: 100 °C in °F gives 100 / (5/9) + 32 = 212.
		/// </summary>
		public static double ConvertFromCelsius(double value, TemperatureUnit unit) => value / unit._DegreeInCelsius + unit._Zero;
		/// <summary>A temperature difference: only the degree size counts, not the zero point.</summary>
		public static double ConvertDiffToCelsius(double span, TemperatureUnit unit) => span * unit._DegreeInCelsius;

		internal override double ToBase(double value) => ConvertToCelsius(value, this);
		internal override double FromBase(double value) => ConvertFromCelsius(value, this);
	}
}
