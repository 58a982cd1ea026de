using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdalio.Core
{
	/// <summary>
	/// Pressure unit, converted through kPa. Custom units are defined against a reference unit and have ids below 0.
	/// </summary>
	public class PressureUnit : Unit
	{
		// kPa per unit. _4C water columns are the conventional values (1000 kg/m³, g = 9.80665 m/s²), as
		// instruments label them; inH2O_39F is water at 39.2 °F; mmHg_0C and inHg_0C are the conventional values.
		public static readonly PressureUnit Empty = new PressureUnit(0, string.Empty, string.Empty, 1);
		public static readonly PressureUnit Pa = new PressureUnit(1, "Pa", "Pa", 0.001);
		public static readonly PressureUnit hPa = new PressureUnit(2, "hPa", "hPa", 0.1);
		public static readonly PressureUnit kPa = new PressureUnit(3, "kPa", "kPa", 1);
		public static readonly PressureUnit MPa = new PressureUnit(4, "MPa", "MPa", 1000);
		public static readonly PressureUnit mbar = new PressureUnit(5, "mbar", "mbar", 0.1);
		public static readonly PressureUnit bar = new PressureUnit(6, "bar", "bar", 100);
		public static readonly PressureUnit psi = new PressureUnit(7, "psi", "psi", 6.894757293168361);
		public static readonly PressureUnit mmH2O_4C = new PressureUnit(8, "mmH2O", "mmH2O", 0.00980665);
		public static readonly PressureUnit mmHg_0C = new PressureUnit(9, "mmHg", "mmHg", 0.133322387415);
		public static readonly PressureUnit kg_cm2 = new PressureUnit(10, "kgf/cm²", "kgf/cm2", 98.0665);
		public static readonly PressureUnit inH2O_4C = new PressureUnit(11, "inH2O", "inH2O", 0.24908891);
		public static readonly PressureUnit inH2O_39F = new PressureUnit(12, "inH2O(39°F)", "inH2O39F", 0.249082);
		public static readonly PressureUnit inHg_0C = new PressureUnit(13, "inHg", "inHg", 3.386388640341);

		private static readonly PressureUnit[] _DefaultUnits = { Pa, hPa, kPa, MPa, mbar, bar, psi, mmH2O_4C, mmHg_0C, kg_cm2, inH2O_4C, inH2O_39F, inHg_0C };
		private static PressureUnit[] _CustomUnits = new PressureUnit[0];

		private readonly double _kPaPerUnit;

		private PressureUnit(short id, string name, string communicationName, double kPaPerUnit) : base(id, name)
		{
			CommunicationName = communicationName;
			_kPaPerUnit = kPaPerUnit;
		}

		/// <summary>
		/// A custom unit: one reference unit is factor custom units.
		/// </summary>
		public PressureUnit(short id, string name, Unit refUnit, double factor)
			: this(id, name, name, ((PressureUnit)refUnit)._kPaPerUnit / factor)
		{
			PUnitType = ((PressureUnit)refUnit).PUnitType;
		}

		public string CommunicationName { get; }
		public PressureUnitType PUnitType { get; init; } = PressureUnitType.Gauge;
		public bool IsCustomized { get; set; }

		public Unit Unit() => this;

		/// <summary>The standard units followed by the registered custom units.</summary>
		public static PressureUnit[] Collection => _DefaultUnits.Concat(_CustomUnits).ToArray();

		public static IEnumerable<PressureUnit> GetDefaultUnits(bool includeCustom)
			=> includeCustom ? Collection : _DefaultUnits.ToArray();

		/// <summary>Adds the units; one with the id of a registered custom unit replaces it.</summary>
		public static void RegisterCustomUnits(PressureUnit[] units)
		{
			var ids = new HashSet<short>(units.Select(o => o.Id));
			_CustomUnits = _CustomUnits.Where(o => !ids.Contains(o.Id)).Concat(units).ToArray();
		}

		public static void RemoveCustomUnits() => _CustomUnits = new PressureUnit[0];

		public static double ConverttoKPa(double value, PressureUnit unit) => value * unit._kPaPerUnit;
		public static float ConverttoKPa(float value, PressureUnit unit) => (float)(value * unit._kPaPerUnit);
		public static double ConvertFromKPa(double value, PressureUnit unit) => value / unit._kPaPerUnit;
		public static float ConvertFromKPa(float value, PressureUnit unit) => (float)(value / unit._kPaPerUnit);

		internal override double ToBase(double value) => ConverttoKPa(value, this);
		internal override double FromBase(double value) => ConvertFromKPa(value, this);
	}

	/// <summary>
	/// Gauge: the common kind, its values are gauge or absolute as the pressure type says (".a" marks absolute).
	/// Absolute: values in the unit are always absolute. Ordinary: a unit without a pressure reference.
	/// </summary>
	public enum PressureUnitType
	{
		Gauge = 0,
		Absolute = 1,
		Ordinary = 2,
	}

	public class PressureUnitConvertOption
	{
		public Unit SourceUnit { get; set; } = Unit.Empty;
		public Unit DestUnit { get; set; } = Unit.Empty;
		/// <summary>The pressure type of values in units of PUnitType Gauge.</summary>
		public PressureType PressureType_NormalPressureUnit { get; set; }
		public double Atmosphere_kPa { get; set; }
	}
}
