/*
 * Holds the fixed settings of one CRC variant and derives from its width the two masks that
 * CRCAlgorithm uses.
 */
namespace Obdalio.Check.CRC;
public class CRCAlgorithmParameter
{
    private string _Name;
    private readonly int _Width;
    private readonly ulong _Polynom;
    private readonly ulong _Init;
    private readonly ulong _Xorout;
    /// <summary>
    /// These are int flags; CRCAlgorithm treats any nonzero value as true.
    /// </summary>
    private readonly int _Refin;
    private readonly int _Refout;
    private readonly ulong _CrcMask;
    private readonly ulong _CrcHighbit;
    public string Name { get => _Name;  }
    public int Width { get => _Width; }
    public ulong Polynom { get => _Polynom; }
    public ulong Init { get => _Init; }
    public ulong Xorout { get => _Xorout; }
    public int ReflectIn { get => _Refin; }
    public int ReflectOut { get => _Refout; }
    public ulong CrcMask { get => _CrcMask; }
    public ulong CrcHighbit { get => _CrcHighbit; }

    public CRCAlgorithmParameter(string name, int width, ulong polynom, ulong init, ulong xorout, int refin, int refout)
    {
        _Name = name;
        _Width = width;
        _Polynom = polynom;
        _Init = init;
        _Refin = refin;
        _Refout = refout;
        _Xorout = xorout;    
        //CRC掩码，用于溢出该宽度部分的数据.
        _CrcMask = (((1UL << (width - 1)) - 1UL) << 1) | 1UL;
        //CRC最高位掩码，用于计算是否溢出高位（溢出时需要用多项式异或）
        _CrcHighbit = (1UL << (width - 1));
    }

    public override string ToString()
    {
        return Name;
    }
}
