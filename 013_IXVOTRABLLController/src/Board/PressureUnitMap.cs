using Obdalio.Core;

namespace IXVOTRA.BLL.Controller.Board
{
    /// <summary>
    /// Board unit codes (range reply of the liquid board) to system unit ids: the board numbers units as
    /// PressureUnit does; an unknown code reads as kPa.
    /// </summary>
    public static class PressureUnitMap
    {
        public static short GetSystemUnitId(byte boardUnitCode)
            => Units.GetUnitById(boardUnitCode) is PressureUnit pu && pu.Id != PressureUnit.Empty.Id ? pu.Id : PressureUnit.kPa.Id;
    }
}
