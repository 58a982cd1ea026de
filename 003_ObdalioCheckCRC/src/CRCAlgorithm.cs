/*
 * Computes table-driven CRCs for one parameter set. The constructor builds a 256-entry table once.
 * CheckSum then folds one byte at a time through that table, shifting left for unreflected input
 * and right for reflected input. It finishes with an optional reflection, the final XOR and the
 * width mask.
 */
using System;
using System.Collections.Generic;

namespace Obdalio.Check.CRC;
public class CRCAlgorithm
{
    private CRCAlgorithmParameter Param { get; set; }
    private uint[] CrcTable { get; set; }
    public CRCAlgorithm(CRCAlgorithmParameter param)
    {
        Param = param;
        // Validation happens in InitializeTable, so a null or out-of-range parameter set makes the
        // constructor throw.
        CrcTable = InitializeTable(Param);
    }


    /// <summary>
    /// 根据算法参数生成CRC码表
    /// </summary>
    /// <param name="param">算法参数</param>
    private uint[] InitializeTable(CRCAlgorithmParameter param)
    {
        if (param == null)
        {
            throw new ArgumentNullException(nameof(param));
        }

        // The lower bound keeps the width - 8 shifts below non-negative, and the upper bound keeps
        // every entry within a uint.
        if (param.Width < 8 || param.Width > 32)
        {
            throw new ArgumentOutOfRangeException("CRC width must between 8-32!");
        }

        int i, j;
        uint remainder, value;
        int width = param.Width;
        ulong _polynom = param.Polynom;
        int _refin = param.ReflectIn;
        ulong _cmask = param.CrcMask;
        ulong _highbit = param.CrcHighbit;

        uint[] table = new uint[256];

        //Build CRC Table
        for (i = 0; i < table.Length; i++)
        {
            value = (uint)i;
            if (_refin != 0)
            {
                value = Reflect(value, 8);
            }

            // Places the byte at the top of a width-bit register. For example, width 16 turns 0x12
            // into 0x1200. Eight shift-and-XOR steps then divide it by the polynomial.
            value <<= width - 8;
            for (j = 0; j < 8; j++)
            {
                remainder = value & (uint)_highbit;
                value <<= 1;
                if (remainder != 0)
                    value ^= (uint)_polynom;
            }

            if (_refin != 0)
            {
                value = Reflect(value, width);
            }

            value &= (uint)_cmask;
            table[i] = value;
        }

        return table;
    }

    /// <summary>
    /// Reverses the low bitnum bits and drops any higher ones. For example, Reflect(0b110, 3) gives
    /// 0b011.
    /// </summary>
    public static uint Reflect(uint crc, int bitnum)
    {
        uint i, j = 1, crcout = 0;
        for (i = (uint)1 << (bitnum - 1); i != 0; i >>= 1)
        {
            if ((crc & i) != 0) crcout |= j;
            j <<= 1;
        }

        return crcout;
    }

    public uint CheckSum(IList<byte> buffer, int offset, int size)
    {
        if (buffer == null)
        {
            throw new ArgumentNullException(nameof(buffer));
        }

        int len = (buffer != null) ? buffer.Count : 0;
        // Processes min(Count, size) bytes starting at offset. With zero length, the result is
        // just Init after the final reflection, XOR and mask.
        if (len > size) len = size;

        int n;
        int ulOffset;
        int ulendPos;
        int width = Param.Width;
        ulong init = Param.Init;
        int refin = Param.ReflectIn;
        int refout = Param.ReflectOut;
        ulong xorout = Param.Xorout;
        ulong cmask = Param.CrcMask;
        ulong highbit = Param.CrcHighbit;

        uint crc = (uint)init;

        ulOffset = offset;
        //计算结束位置
        ulendPos = offset + len - 1;

        if (refin == 0)
            for (n = ulOffset; n <= ulendPos; n++)
                crc = (crc << 8) ^ CrcTable[buffer[n] ^ (int)((crc >> (width - 8)) & 0xFF)];
        else
            for (n = ulOffset; n <= ulendPos; n++)
                crc = (crc >> 8) ^ CrcTable[buffer[n] ^ (int)(crc & 0xFF)];

        // The reflected loop already yields a reflected register, so another reversal is needed
        // only when the two flags differ.
        if ((refout ^ refin) != 0)
        {
            crc = Reflect(crc, width);
        }

        crc ^= (uint)xorout;
        crc &= (uint)cmask;

        return (crc);
    }

    public uint CheckSum(byte[] data)
    {
        return (CheckSum(data, 0, data.Length));
    }
}
