using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdalio.Core
{
	/// <summary>
	/// A unit of one quantity (pressure, temperature, rate, humidity, electric). Values convert
	/// through the quantity's base unit: kPa, °C, 1/s.
	/// Unit ids are kept in config files and sent to the UI, so an id never changes once given:
	///   0 Empty; 1-13 PressureUnit; 101-103 TemperatureUnit; 201-202 RateUnit; 301 HumidityUnit;
	///   401-402 ElectricUnit; custom pressure units (registered at run time) are below 0.
	/// </summary>
	public abstract class Unit
	{
		public static Unit Empty => PressureUnit.Empty;

		public short Id { get; }
		public string Name { get; }

		protected Unit(short id, string name)
		{
			Id = id;
			Name = name ?? string.Empty;
		}

		internal abstract double ToBase(double value);
		internal abstract double FromBase(double value);
		internal virtual bool IsSameQuantity(Unit other) => GetType() == other.GetType();

		public static bool IsNullOrEmpty(Unit unit) => unit == null || unit == Empty;

		/// <summary>
		/// An empty unit on either side leaves the value as it is; units of different quantities give NaN.
		/// </summary>
		public static double Convert(double value, Unit from, Unit to)
		{
			if (from == to || IsNullOrEmpty(from) || IsNullOrEmpty(to))
				return value;
			return from.IsSameQuantity(to) ? to.FromBase(from.ToBase(value)) : double.NaN;
		}

		public bool Convert(double value, Unit to, out double result)
		{
			result = Convert(value, this, to);
			return !IsNullOrEmpty(this) && !IsNullOrEmpty(to) && (this == to || IsSameQuantity(to));
		}

		public override string ToString() => Name;
	}

	/// <summary>
	/// Registry of every unit: the standard ones of each quantity and the registered custom pressure units.
	/// </summary>
	public static class Units
	{
		public static IEnumerable<Unit> All => PressureUnit.Collection.Cast<Unit>()
			.Concat(TemperatureUnit.Collection).Concat(RateUnit.Collection)
			.Concat(HumidityUnit.Collection).Concat(ElectricUnit.Collection);

		/// <summary>An unknown id gives Unit.Empty.</summary>
		public static Unit GetUnitById(int id) => All.FirstOrDefault(o => o.Id == id) ?? Unit.Empty;

		/// <summary>
		/// Matches Name or CommunicationName, exactly first, then ignoring case; an unknown name gives null.
		/// </summary>
		public static Unit? GetUnitByName(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
			{
				var unit = All.FirstOrDefault(o => string.Equals(o.Name, name, comparison)
					|| (o is PressureUnit p && string.Equals(p.CommunicationName, name, comparison)));
				if (unit != null)
					return unit;
			}
			return null;
		}

		public static double Convert(double value, Unit from, Unit to) => Unit.Convert(value, from, to);

		/// <summary>
		/// Pressure values in units of PUnitType Gauge mean option.PressureType_NormalPressureUnit;
		/// values in an absolute-type unit are always absolute. Where source and destination differ, the
		/// atmosphere is added (gauge to absolute) or subtracted (absolute to gauge).
		/// </summary>
		public static double Convert(double value, PressureUnitConvertOption option)
		{
			if (option.SourceUnit is not PressureUnit src || option.DestUnit is not PressureUnit dst
				|| Unit.IsNullOrEmpty(src) || Unit.IsNullOrEmpty(dst))
				return Unit.Convert(value, option.SourceUnit, option.DestUnit);
			double kPa = PressureUnit.ConverttoKPa(value, src);
			bool srcAbs = IsAbsolute(src, option.PressureType_NormalPressureUnit);
			bool dstAbs = IsAbsolute(dst, option.PressureType_NormalPressureUnit);
			if (srcAbs != dstAbs)
				kPa += dstAbs ? option.Atmosphere_kPa : -option.Atmosphere_kPa;
			return PressureUnit.ConvertFromKPa(kPa, dst);
		}

		public static float Convert(float value, PressureUnitConvertOption option) => (float)Convert((double)value, option);

		private static bool IsAbsolute(PressureUnit unit, PressureType normalType)
			=> unit.PUnitType == PressureUnitType.Absolute || (unit.PUnitType == PressureUnitType.Gauge && normalType == PressureType.A);
	}
}
