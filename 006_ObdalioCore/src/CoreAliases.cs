using Obdalio.Core;
using Obdalio.Core.Switch;

/// <summary>
/// Other spellings the code uses for Obdalio.Core enum members. They are static extension members, not enum
/// members, so that each value keeps one name: ToString() and Enum.Parse, by which these values are sent and
/// stored as text, stay one-to-one. One class per enum, as same-named static extension properties clash in one
/// class; global namespace, so that fully qualified uses find them too.
/// </summary>
public static class PressureTypeAliases
{
	extension(PressureType)
	{
		public static PressureType None => PressureType.Unknown;
		public static PressureType Null => PressureType.Unknown;
		public static PressureType Gauge => PressureType.G;
		public static PressureType GAUGE => PressureType.G;
		public static PressureType Guage => PressureType.G;
		public static PressureType Pg => PressureType.G;
		public static PressureType Absolute => PressureType.A;
		public static PressureType a => PressureType.A;
		public static PressureType Abs => PressureType.A;
		public static PressureType ABS => PressureType.A;
		public static PressureType Pabs => PressureType.A;
		// P: the nominal control pressure that needs no atmosphere added (017 ControllerConfigHelper).
		public static PressureType P => PressureType.A;
		// M/MEASURE: the pressure as measured, used as is where other types subtract the atmosphere (012 ACTestForm).
		public static PressureType M => PressureType.A;
		public static PressureType MEASURE => PressureType.A;
		public static PressureType DIFF => PressureType.D;
		// Compound: the symmetric (±) range of TPressureRange.CalculateOverrangeLimits.
		public static PressureType Compound => PressureType.D;
		public static PressureType Sealed => PressureType.S;
		public static PressureType Sealing => PressureType.S;
	}
}

public static class PressureUnitTypeAliases
{
	extension(PressureUnitType)
	{
		// All used as "absolute pressure type shown in this unit gets '.a'", the test made with Gauge elsewhere.
		public static PressureUnitType gauge => PressureUnitType.Gauge;
		public static PressureUnitType FSU => PressureUnitType.Gauge;
		public static PressureUnitType Mass => PressureUnitType.Gauge;
		public static PressureUnitType Time => PressureUnitType.Gauge;
		public static PressureUnitType SAbs => PressureUnitType.Gauge;
		public static PressureUnitType AbsoluteOrAmbient => PressureUnitType.Gauge;
		public static PressureUnitType Differential => PressureUnitType.Gauge;
		public static PressureUnitType ABS => PressureUnitType.Absolute;
	}
}

public static class CalibrationRoleAliases
{
	extension(CalibrationRole)
	{
		public static CalibrationRole Factory => CalibrationRole.Manufacturer;
		public static CalibrationRole Mfc => CalibrationRole.Manufacturer;
		public static CalibrationRole Customer => CalibrationRole.User;
		public static CalibrationRole NormalUser => CalibrationRole.User;
	}
}

public static class SwitchStatusAliases
{
	extension(SwitchStatus)
	{
		public static SwitchStatus ON => SwitchStatus.On;
		public static SwitchStatus TurnOn => SwitchStatus.On;
	}
}

public static class XResultExtensions
{
	extension(XResult)
	{
		public static bool IsSuccess(XResult result) => result == XResult.Success;
	}
}

public static class XResultInstanceExtensions
{
	public static bool IsSuccess(this XResult result) => result == XResult.Success;
}

/// <summary>
/// Ordering of versions by their numbers (XVersion.CompareTo), as 001 compares firmware versions.
/// </summary>
public static class XVersionOperators
{
	extension(XVersion)
	{
		public static bool operator >(XVersion a, XVersion b) => a is not null && a.CompareTo(b) > 0;
		public static bool operator <(XVersion a, XVersion b) => b > a;
	}
}
