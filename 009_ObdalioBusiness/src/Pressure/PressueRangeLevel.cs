/*
 * Range levels from 1 kPa up to 100000 kPa in steps of ten, with Unkown first at 0.
 */
namespace Obdalio.Business.Pressure;

public enum PressueRangeLevel
{
    Unkown,
    One_kPa,
    Ten_kPa,
    Hundred_kPa,
    OneThousand_kPa,
    TenThousand_KPa,
    HundredThousand_kPa,
}
